// Stand-in for the Unity engine (not Unity itself): time, input, screen and camera, the
// application, logging, player preferences, JSON serialisation, resources and web requests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Don't treat the values in this stub as proof of how Unity behaves. Only the differences
        /// from Unity are noted here.
        /// </summary>
        public static float deltaTime { get { return Engine.FrameTime; } }
        public static float time { get; internal set; }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        static bool mouseDown;
        static KeyCode keyUp;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 can ever read as pressed here, whereas Unity reports presses for any mouse
        /// button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && keyUp == key; }

        /// <summary>The player's tap, held for one frame.</summary>
        public static void Tap(Vector3 screenPosition) { mousePosition = screenPosition; mouseDown = true; }

        /// <summary>The player's key release, held for one frame.</summary>
        public static void ReleaseKey(KeyCode key) { keyUp = key; }

        internal static void Clear() { mouseDown = false; keyUp = KeyCode.None; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 in this stub, whereas Unity reports the current screen or window
        /// size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

    /// <summary>An orthographic camera centred on its position, mapping the whole screen.</summary>
    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public float orthographicSize = 5;

        /// <summary>
        /// Takes whatever camera FindObjectOfType returns, with no check of the MainCamera tag that
        /// Unity's Camera.main requires.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

        float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

        /// <summary>
        /// Camera rotation is ignored and p.z comes back as the world z, whereas Unity treats the
        /// input z as a distance from the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * HalfWidth, c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, p.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / (2 * HalfWidth) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, p.z);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard error instead of Unity's console and log file. LogError only adds an
        /// "Error: " prefix.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        static bool quitSent;
        public static bool hasQuit { get; private set; }

        /// <summary>The folder named by GAME_DATA_PATH, else one under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "puzzle-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The Assets folder: src/ of the checkout the program runs from.</summary>
        public static string dataPath
        {
            get
            {
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, "src", "Resources"))) return Path.Combine(dir.FullName, "src");
                return Path.Combine(AppContext.BaseDirectory, "src");
            }
        }

        /// <summary>
        /// Only prints the address, whereas Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[open url] " + url); }

        /// <summary>
        /// The process keeps running: Quit only sets hasQuit and broadcasts OnApplicationQuit the
        /// first time, while Unity's Quit ends the player.
        /// </summary>
        public static void Quit()
        {
            if (!quitSent)
            {
                quitSent = true;
                Engine.Broadcast("OnApplicationQuit");
            }
            hasQuit = true;
        }

        public static void CancelQuit() { hasQuit = false; }

        internal static void Reset() { quitSent = hasQuit = false; }
    }

    /// <summary>Kept in prefs.json under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints = new(); public Dictionary<string, string> strings = new(); }
        static Store store;
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

        static Store Data
        {
            get
            {
                if (store == null)
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) : new Store();
                return store;
            }
        }

        internal static void Reload() { store = null; }

        static void Write() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, options)); }

        public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Data.ints[key] = value; Write(); }
        public static void SetString(string key, string value) { Data.strings[key] = value; Write(); }
        public static void DeleteAll() { store = new Store(); Write(); }
    }

    public static class Serialization
    {
        /// <summary>Unity's rule: public fields and [SerializeField] private ones, not static.</summary>
        public static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsLiteral && !f.IsInitOnly && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(IsSerialized).Where(f => !typeof(Delegate).IsAssignableFrom(f.FieldType));
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint = false)
        {
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                WriteObject(writer, obj);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            // Creates any type through its non-public constructor, components and
            // ScriptableObjects included, whereas Unity's FromJson rejects types derived from
            // MonoBehaviour or ScriptableObject.
            object obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object obj)
        {
            using (var doc = JsonDocument.Parse(json)) ReadObject(doc.RootElement, obj);
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (var f in Serialization.Fields(obj.GetType()))
            {
                if (!Writable(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static bool Writable(Type t)
        {
            Type e = Element(t);
            if (e != null) t = e;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t));
        }

        static Type Element(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(float)) { w.WriteNumberValue((float)v); return; }
            if (t == typeof(double)) { w.WriteNumberValue((double)v); return; }
            if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            Type e = Element(t);
            if (e != null)
            {
                w.WriteStartArray();
                if (v != null) foreach (var item in (IEnumerable)v) WriteValue(w, item, e);
                w.WriteEndArray();
                return;
            }
            WriteObject(w, v ?? Activator.CreateInstance(t, true));
        }

        static void ReadObject(JsonElement json, object obj)
        {
            if (json.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Serialization.Fields(obj.GetType()))
                if (json.TryGetProperty(f.Name, out var value)) f.SetValue(obj, ReadValue(value, f.FieldType, f.GetValue(obj)));
        }

        static object ReadValue(JsonElement v, Type t, object current)
        {
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString();
            // An asset's reference to another asset is written as its Resources path.
            if (typeof(Object).IsAssignableFrom(t)) return v.ValueKind == JsonValueKind.String ? Resources.Load(v.GetString()) : current;
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(v.GetDouble(), t);
            Type e = Element(t);
            if (e != null)
            {
                var items = v.EnumerateArray().Select(x => ReadValue(x, e, null)).ToList();
                if (t.IsArray)
                {
                    var arr = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in items) list.Add(item);
                return list;
            }
            object obj = current ?? Activator.CreateInstance(t, true);
            ReadObject(v, obj);
            return obj;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>Loads from every Resources folder under Application.dataPath.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Clear() { loaded.Clear(); }

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out var cached)) return cached;
            // On every uncached call this scans the disk and tries the extensions in the order
            // listed, caching the first hit, whereas Unity loads assets packed into the build.
            foreach (string dir in Directory.GetDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories))
                foreach (string ext in new[] { ".json", ".txt", ".png", ".wav", ".asset" })
                {
                    string file = Path.Combine(dir, path + ext);
                    if (File.Exists(file)) return loaded[path] = Read(file, ext);
                }
            return null;
        }

        static Object Read(string file, string ext)
        {
            switch (ext)
            {
                case ".png":
                    var texture = new Texture2D(1, 1);
                    texture.LoadImage(File.ReadAllBytes(file));
                    return texture;
                case ".wav":
                    byte[] wav = File.ReadAllBytes(file);
                    int channels = BitConverter.ToInt16(wav, 22), rate = BitConverter.ToInt32(wav, 24), bits = BitConverter.ToInt16(wav, 34);
                    return AudioClip.Create(Path.GetFileNameWithoutExtension(file), (wav.Length - 44) / (channels * bits / 8), channels, rate, false);
                case ".asset":
                    string json = File.ReadAllText(file);
                    string script;
                    using (var doc = JsonDocument.Parse(json)) script = doc.RootElement.GetProperty("m_Script").GetString();
                    Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script)).First(t => t != null);
                    var asset = ScriptableObject.CreateInstance(type);
                    JsonUtility.FromJsonOverwrite(json, asset);
                    return asset;
                default:
                    return new TextAsset(File.ReadAllText(file));
            }
        }
    }

    /// <summary>A real HTTP GET, finished when constructed; honours the http_proxy setting.</summary>
    public class WWW
    {
        public byte[] bytes { get; } = new byte[0];
        public string error { get; }
        public bool isDone { get { return true; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        /// <summary>
        /// The request runs to completion inside the constructor with a 10-second timeout, so
        /// isDone is always true. Unity's WWW downloads in the background.
        /// </summary>
        public WWW(string url)
        {
            var handler = new HttpClientHandler();
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            if (!string.IsNullOrEmpty(proxy)) handler.Proxy = new WebProxy(proxy);
            using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
            {
                try
                {
                    var response = client.GetAsync(url).GetAwaiter().GetResult();
                    if (response.IsSuccessStatusCode) bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    else error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            }
        }
    }
}
