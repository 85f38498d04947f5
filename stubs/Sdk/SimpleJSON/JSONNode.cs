// Stand-in for the part of the SimpleJSON library that src/SimpleJSON lacks: the node base class,
// value nodes, the lazy placeholder and the parser that builds JSONClass and JSONArray.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3
	}

	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }

		public virtual JSONNode this[string aKey] { get { return null; } set { } }

		public virtual string Value { get { return ""; } set { } }

		public virtual int Count { get { return 0; } }

		public virtual void Add(string aKey, JSONNode aItem) { }

		public virtual JSONNode Remove(string aKey) { return null; }

		public virtual JSONNode Remove(int aIndex) { return null; }

		public virtual JSONNode Remove(JSONNode aNode) { return aNode; }

		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

		public virtual string ToString(string aPrefix) { return ToString(); }

		public virtual void Serialize(System.IO.BinaryWriter aWriter) { }

		public virtual int AsInt
		{
			get
			{
				double v;
				// The text is read as a double and truncated, so "3.7" gives 3 here, where
				// SimpleJSON's int.TryParse gives 0.
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? (int)v : 0;
			}
		}

		public virtual bool AsBool
		{
			get
			{
				bool v;
				// Other text falls back to AsInt, so "0" or "abc" gives false here, where
				// SimpleJSON gives true for any non-empty text.
				return bool.TryParse(Value, out v) ? v : AsInt != 0;
			}
		}

		public static implicit operator string(JSONNode d)
		{
			return d == null ? null : d.Value;
		}

		public static string Escape(string aText)
		{
			var result = new StringBuilder();
			foreach (char c in aText)
			{
				switch (c)
				{
					case '\\': result.Append("\\\\"); break;
					case '\"': result.Append("\\\""); break;
					case '\n': result.Append("\\n"); break;
					case '\r': result.Append("\\r"); break;
					case '\t': result.Append("\\t"); break;
					case '\b': result.Append("\\b"); break;
					case '\f': result.Append("\\f"); break;
					default: result.Append(c); break;
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Reads objects, arrays, strings with escapes, numbers, true, false and null; a value that
		/// is not JSON gives null.
		/// </summary>
		public static JSONNode Parse(string aJSON)
		{
			int i = 0;
			try
			{
				JSONNode node = ParseValue(aJSON, ref i);
				SkipSpace(aJSON, ref i);
				return i == aJSON.Length ? node : null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		static void SkipSpace(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}

		static JSONNode ParseValue(string s, ref int i)
		{
			SkipSpace(s, ref i);
			char c = s[i];
			if (c == '{')
			{
				var obj = new JSONClass();
				i++;
				SkipSpace(s, ref i);
				if (s[i] == '}') { i++; return obj; }
				while (true)
				{
					SkipSpace(s, ref i);
					string key = ParseString(s, ref i);
					SkipSpace(s, ref i);
					if (s[i++] != ':') throw new FormatException();
					obj.Add(key, ParseValue(s, ref i));
					SkipSpace(s, ref i);
					if (s[i] == ',') { i++; continue; }
					if (s[i++] != '}') throw new FormatException();
					return obj;
				}
			}
			if (c == '[')
			{
				var arr = new JSONArray();
				i++;
				SkipSpace(s, ref i);
				if (s[i] == ']') { i++; return arr; }
				while (true)
				{
					arr.Add("", ParseValue(s, ref i));
					SkipSpace(s, ref i);
					if (s[i] == ',') { i++; continue; }
					if (s[i++] != ']') throw new FormatException();
					return arr;
				}
			}
			if (c == '"') return new JSONData(ParseString(s, ref i));
			int start = i;
			while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '+' || s[i] == '.')) i++;
			string word = s.Substring(start, i - start);
			double number;
			if (word == "true" || word == "false" || word == "null"
				|| double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				return new JSONData(word == "null" ? null : word);
			throw new FormatException();
		}

		static string ParseString(string s, ref int i)
		{
			if (s[i++] != '"') throw new FormatException();
			var result = new StringBuilder();
			while (s[i] != '"')
			{
				char c = s[i++];
				if (c != '\\') { result.Append(c); continue; }
				c = s[i++];
				switch (c)
				{
					case 'n': result.Append('\n'); break;
					case 'r': result.Append('\r'); break;
					case 't': result.Append('\t'); break;
					case 'b': result.Append('\b'); break;
					case 'f': result.Append('\f'); break;
					case 'u': result.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
					default: result.Append(c); break;
				}
			}
			i++;
			return result.ToString();
		}
	}

	/// <summary>
	/// A string, number, boolean or null value, kept as its text.
	/// </summary>
	public class JSONData : JSONNode
	{
		private string m_Data;

		public JSONData(string aData)
		{
			m_Data = aData;
		}

		public override string Value { get { return m_Data; } set { m_Data = value; } }

		public override string ToString()
		{
			return "\"" + Escape(m_Data ?? "") + "\"";
		}

		public override void Serialize(System.IO.BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Value);
			aWriter.Write(m_Data ?? "");
		}
	}

	/// <summary>
	/// Stands for a missing entry of the node it was read from: reads under it give empty values.
	/// </summary>
	public class JSONLazyCreator : JSONNode
	{
		/// <summary>
		/// Both constructors drop their arguments, so assigning under a lazy node adds nothing to
		/// its source node, unlike SimpleJSON, where the assignment creates the missing entry. A
		/// lazy node also does not equal null here, as it does there.
		/// </summary>
		public JSONLazyCreator(JSONNode aNode)
		{
		}

		public JSONLazyCreator(JSONNode aNode, string aKey)
		{
		}

		public override JSONNode this[int aIndex] { get { return new JSONLazyCreator(this); } }

		public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this, aKey); } }

		public override string Value { get { return null; } }

		public override string ToString()
		{
			return "";
		}
	}
}
