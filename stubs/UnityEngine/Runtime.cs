// Stand-in for the Unity engine (not Unity itself): objects, components, the scene's lifecycle
// messages, frames, coroutines and invokes, as far as the game's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }

        /// <summary>
        /// Plain reference equality, unlike Unity, whose Equals also treats a destroyed object as
        /// equal to null.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object Instantiate(Object original)
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Cloner.CloneTree(source, map);
            Cloner.CopyFields(map);
            Engine.Activate(copy, false, true);
            return (Object)map[original];
        }

        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        /// <summary>
        /// Does nothing here, unlike Unity, which keeps the object alive when another scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>(false).FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (go is T t) found.Add(t);
                found.AddRange(go.components.OfType<T>());
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            transform = componentTypes.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
            foreach (Type t in componentTypes.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            if (!value && parentActive) Engine.Activate(this, true, false);
            active = value;
            if (value && parentActive) Engine.Activate(this, false, true);
        }

        public T GetComponent<T>() { return (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is Behaviour b && activeInHierarchy && !Engine.building) Engine.Wake(b);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == name);
        }

        /// <summary>
        /// A message that no component answers is silently skipped here, while Unity's default
        /// options log an error for it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
                Engine.Call(b, methodName, value == null ? null : new[] { value });
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 lossyScale
        {
            get { Vector3 p = parent == null ? Vector3.one : parent.lossyScale; return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z); }
        }

        public Vector3 position
        {
            get
            {
                if (parent == null) return localPosition;
                Vector3 s = parent.lossyScale;
                // Position ignores every rotation in the parent chain, unlike Unity, where a
                // parent's rotation also turns its children's offsets.
                return parent.position + new Vector3(localPosition.x * s.x, localPosition.y * s.y, localPosition.z * s.z);
            }
            set
            {
                if (parent == null) { localPosition = value; return; }
                Vector3 s = parent.lossyScale, d = value - parent.position;
                localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position, scale = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (!worldPositionStays) return;
            position = world;
            Vector3 p = newParent == null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(Div(scale.x, p.x), Div(scale.y, p.y), Div(scale.z, p.z));
        }

        /// <summary>
        /// Adds Euler angles component by component, unlike Unity's Rotate, which composes
        /// rotations, so turns about more than one axis can differ.
        /// </summary>
        public void Rotate(Vector3 eulers) { localRotation = Quaternion.Euler(localRotation.eulerAngles + eulers); }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Plain fields here: changing them moves nothing, whereas Unity's RectTransform derives
        /// its position from the anchors and anchoredPosition.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 anchorMin;
        public Vector2 anchorMax;
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken, started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Starts even on an inactive object, unlike Unity, which refuses and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Engine.coroutines.Add(c);
            Engine.Step(c);
            return c;
        }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
        }

        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }

        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// Only constructs the object; Unity also sends Awake and OnEnable to a new
        /// ScriptableObject.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal float resumeAt;
        internal int steppedFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// The runtime the player drives: scene load, fixed frames, messages, coroutines, invokes.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static bool building;
        public static int frameCount;
        public static readonly List<Exception> exceptions = new List<Exception>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal class PendingInvoke { public MonoBehaviour owner; public string method; public float at, repeat; }

        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed); } }

        /// <summary>Forgets every object and all timing, as a new process would start.</summary>
        public static void Reset()
        {
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects = new List<GameObject>();
            coroutines = new List<Coroutine>();
            invokes = new List<PendingInvoke>();
            destroyQueue = new List<Object>();
            exceptions.Clear();
            frameCount = 0;
            Time.time = 0;
            Input.Clear();
            Application.Reset();
            PlayerPrefs.Reload();
            Resources.Clear();
            AndroidDevice.Reset();
            Social.Active = null;
        }

        /// <summary>Takes an object out of the scene, as a prefab asset that Instantiate copies.</summary>
        public static T MakePrefab<T>(T obj) where T : Object
        {
            GameObject go = obj is Component c ? c.gameObject : (GameObject)(Object)obj;
            go.transform.SetParent(null, false);
            foreach (var g in Tree(go).ToList()) objects.Remove(g);
            return obj;
        }

        /// <summary>Builds the scene with no callbacks, then sends Awake and OnEnable.</summary>
        public static void LoadScene(Action build)
        {
            building = true;
            try { build(); } finally { building = false; }
            foreach (var go in objects.ToArray())
                if (go.activeInHierarchy) foreach (var b in go.components.OfType<Behaviour>().ToArray()) Wake(b);
        }

        public static void Frame()
        {
            // Time advances by exactly FrameTime each frame and FixedUpdate runs once per frame,
            // unlike Unity, which uses real elapsed time and runs FixedUpdate zero or more times
            // per frame on its own step.
            frameCount++;
            Time.time += FrameTime;
            foreach (var b in Behaviours())
                if (!b.started && b.enabled) { b.started = true; Call(b, "Start"); }
            foreach (var b in Behaviours()) if (b.started && b.enabled) Call(b, "FixedUpdate");
            Physics2D.Step(FrameTime);
            foreach (var b in Behaviours()) if (b.started && b.enabled) Call(b, "Update");
            foreach (var i in invokes.Where(i => i.at <= Time.time + 1e-4f).ToArray())
            {
                if (!invokes.Contains(i)) continue;
                if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
                if (i.owner) Call(i.owner, i.method); else invokes.Remove(i);
            }
            RunCoroutines(false);
            RunCoroutines(true);
            Input.Clear();
            foreach (var o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / FrameTime); n > 0 && !Application.hasQuit; n--) Frame();
        }

        public static void Broadcast(string message, object arg = null)
        {
            foreach (var b in Behaviours()) Call(b, message, arg == null ? null : new[] { arg });
        }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(g => !g.destroyed && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed && b.awoken).ToList();
        }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToArray())
                foreach (var g in Tree(child.gameObject)) yield return g;
        }

        internal static void Wake(Behaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        /// <summary>Sends OnDisable (and stops coroutines) or Awake/OnEnable through a subtree.</summary>
        internal static void Activate(GameObject root, bool disabling, bool enabling)
        {
            if (building) return;
            foreach (var go in Tree(root).ToList())
            {
                if (go != root && !go.activeSelf) continue;
                foreach (var b in go.components.OfType<Behaviour>().ToArray())
                {
                    if (disabling && b.awoken)
                    {
                        if (b.enabled) Call(b, "OnDisable");
                        coroutines.RemoveAll(c => c.owner == b);
                    }
                    if (enabling && go.activeInHierarchy) Wake(b);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            // No OnDestroy message is sent here on any path, unlike Unity, which sends OnDestroy
            // to the scripts it destroys.
            if (obj is Component comp && !(obj is Transform))
            {
                if (comp is Behaviour b && b.awoken && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                comp.destroyed = true;
                comp.gameObject.components.RemoveAll(c => ReferenceEquals(c, comp));
                return;
            }
            if (!(obj is GameObject) && !(obj is Transform)) { obj.destroyed = true; return; }
            // Destroying a Transform here removes its whole GameObject, whereas Unity refuses to
            // destroy a Transform and logs an error.
            GameObject go = obj is Transform t ? t.gameObject : (GameObject)obj;
            if (go.activeInHierarchy) Activate(go, true, false);
            foreach (var g in Tree(go).ToList())
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
                objects.Remove(g);
            }
            go.transform.parentTransform?.children.Remove(go.transform);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || !c.owner || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                if (c.steppedFrame == frameCount && !endOfFrame) continue;
                bool ready = c.waiting switch
                {
                    WaitForEndOfFrame _ => endOfFrame,
                    WaitForSeconds _ => !endOfFrame && Time.time + 1e-4f >= c.resumeAt,
                    Coroutine other => !endOfFrame && other.done,
                    _ => !endOfFrame,
                };
                if (ready) Step(c);
                if (c.done) coroutines.Remove(c);
            }
        }

        internal static void Step(Coroutine c)
        {
            c.steppedFrame = frameCount;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Log(e); c.done = true; return; }
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waiting = y;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
            c.done = true;
        }

        internal static void Call(object target, string method, object[] args = null)
        {
            MethodInfo m = Find(target.GetType(), method, args == null ? 0 : args.Length);
            if (m == null) return;
            object[] values = m.GetParameters().Select((p, i) => args != null && i < args.Length && args[i] != null ? args[i]
                : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
            try { m.Invoke(target, values.Length == 0 ? null : values); }
            catch (TargetInvocationException e) { Log(e.InnerException); }
        }

        static MethodInfo Find(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= Math.Max(argCount, 1));
            return methods[(type, name)] = m;
        }

        static void Log(Exception e)
        {
            exceptions.Add(e);
            Debug.LogError(e.ToString());
        }
    }

    /// <summary>Copies an object tree as Instantiate does, pointing inner references at the copies.</summary>
    static class Cloner
    {
        internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            // The copy keeps the source's name, unlike Unity, which appends (Clone) to the name of
            // the root copy.
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        internal static void CopyFields(Dictionary<object, object> map)
        {
            foreach (var pair in map.ToList())
                if (pair.Key is Component) CopyInto(pair.Key, pair.Value, map);
        }

        static void CopyInto(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.FieldType == typeof(GameObject) && f.Name.Contains("gameObject")) continue;
                    if (f.DeclaringType == typeof(Transform) && (f.Name == "parentTransform" || f.Name == "children")) continue;
                    bool engineType = f.DeclaringType.Assembly == typeof(Object).Assembly;
                    if (!engineType && !Serialization.IsSerialized(f)) continue;
                    if (f.DeclaringType == typeof(Behaviour) && f.Name != "isEnabled") continue;
                    f.SetValue(target, Remap(f.GetValue(source), map));
                }
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Remap(item, map));
                    return copy;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || !type.IsSerializable || value is Delegate) return value;
            object clone = type.IsValueType ? value : Activator.CreateInstance(type, true);
            CopyInto(value, clone, map);
            return clone;
        }
    }
}
