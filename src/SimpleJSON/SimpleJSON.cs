/*
 * Provides the object node of a small JSON tree. JSONClass keeps its members in a string-keyed
 * dictionary and implements JSONNode's lookup, positional access, removal, enumeration, text
 * output and binary serialisation. JSON.Parse forwards straight to JSONNode.Parse.
 */
namespace SimpleJSON {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

	public class JSONClass : JSONNode, IEnumerable {
		private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();
        public JSONClass() {}
		#region common interface

		public override JSONNode this[string aKey] {
			// A missing key adds no entry; it returns a JSONLazyCreator tied to this object and
			// key.
			get {
				if (m_Dict.ContainsKey(aKey))
					return m_Dict[aKey];
				else
					return new JSONLazyCreator (this, aKey);
			}
			set {
				if (m_Dict.ContainsKey(aKey))
					m_Dict[aKey] = value;
				else
					m_Dict.Add(aKey, value);
			}
		}

		public override JSONNode this[int aIndex] { 
			// Positions follow the dictionary's enumeration order, found by walking it with
			// ElementAt; out-of-range reads give null and writes are ignored.
			get {
				if (aIndex<0 || aIndex >= m_Dict.Count)
					return null;
				return m_Dict.ElementAt(aIndex).Value;
			}
			set {
				if (aIndex<0 || aIndex >= m_Dict.Count)
					return;
				string key = m_Dict.ElementAt(aIndex).Key;
				m_Dict[key] = value;
			}
		}

		public override int Count {
			get { return m_Dict.Count; }
		}
		
		public override void Add(string aKey, JSONNode aItem){
			// A null or empty key is replaced by a fresh GUID string, so such items are added and
			// never overwrite.
			if (!string.IsNullOrEmpty(aKey)) {
				if (m_Dict.ContainsKey(aKey))
					m_Dict[aKey] = aItem;
				else
					m_Dict.Add(aKey, aItem);
			} else
				m_Dict.Add(Guid.NewGuid().ToString(), aItem);
		}

		public override JSONNode Remove(string aKey) {
			if (!m_Dict.ContainsKey(aKey))
				return null;
			JSONNode tmp = m_Dict[aKey];
			m_Dict.Remove(aKey);
			return tmp;
		}
		
		public override JSONNode Remove(int aIndex) {
			if (aIndex < 0 || aIndex >= m_Dict.Count)
				return null;
			var item = m_Dict.ElementAt(aIndex);
			m_Dict.Remove(item.Key);
			return item.Value;
		}
		
		public override JSONNode Remove(JSONNode aNode) {
			try {
				// First throws when no value matches, and the catch turns that into a null return.
				var item = m_Dict.Where(k => k.Value == aNode).First();
				m_Dict.Remove(item.Key);
				return aNode;
			} catch {
				return null;
			}
		}

		public override IEnumerable<JSONNode> Childs {
			get {
				foreach(var N in m_Dict) {
					yield return N.Value;
				}
			}
		}
		
		public IEnumerator GetEnumerator() { 
			foreach (var N in m_Dict) 
				yield return N; 
		}

		public override string ToString () {
			string tmp = "{";
			foreach (var N in m_Dict) {
				// tmp is only "{" before the first entry, so the comma goes before every later
				// one: {"a":1, "b":2}.
				if (tmp.Length > 2)
					tmp += ", ";
				tmp += "\"" + JSONNode.Escape(N.Key) + "\":" + N.Value.ToString();
			}
			tmp += "}";
			return tmp;
		}

		public override string ToString (string aPrefix) {
			string tmp = "{ ";
			foreach (var N in m_Dict) {
				if (tmp.Length > 3)
					tmp += ", ";
				tmp += "\n" + aPrefix + "   ";
				tmp += "\"" + JSONNode.Escape(N.Key) + "\" : " + N.Value.ToString(aPrefix + "   ");
			}
			tmp += "\n" + aPrefix + "}";
			return tmp;
		}

        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            // Layout: tag byte, Int32 count, then for each member its length-prefixed key and the
            // child's recursive serialisation.
            aWriter.Write((byte)JSONBinaryTag.Class);
            aWriter.Write(m_Dict.Count);
            foreach (string K in m_Dict.Keys)
            {
                aWriter.Write(K);
                m_Dict[K].Serialize(aWriter);
            }
        }


        #endregion common interface
	}



	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}	
}
