// Stand-in for Unity's static services: Time, Input, Screen, Application, SystemInfo, PlayerPrefs, Debug, Random, Resources, Physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Each Advance adds this fixed step, so game time moves 1/60 s per frame whatever the real
        /// elapsed time; Unity measures each real frame instead.
        /// </summary>
        internal const double Step = 1.0 / 60.0;
        internal static double s_Time, s_Unscaled;
        internal static int s_FrameCount;
        static float s_Delta, s_UnscaledDelta;
        public static float time => (float)s_Time;
        public static float deltaTime => s_Delta;
        public static float unscaledTime => (float)s_Unscaled;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        /// <summary>
        /// Here this equals unscaled game time, advanced by the fixed step; Unity's
        /// realtimeSinceStartup follows the wall clock.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => s_FrameCount;

        internal static void Advance()
        {
            s_FrameCount++;
            s_UnscaledDelta = (float)Step;
            s_Delta = (float)(Step * timeScale);
            s_Time += Step * timeScale;
            s_Unscaled += Step;
        }
        internal static void Reset() { s_Time = s_Unscaled = 0; s_FrameCount = 0; s_Delta = s_UnscaledDelta = 0; timeScale = 1f; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static class Input
    {
        static GameObject s_Pending, s_PendingTo, s_Target, s_To;
        static bool s_PendingHold, s_Hold;
        static TouchPhase? s_Phase;
        static Vector3 s_Mouse;
        static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => s_Mouse;
        /// <summary>
        /// There is at most one touch here, the simulated one; Unity counts every finger on the
        /// screen.
        /// </summary>
        public static int touchCount => s_Phase != null ? 1 : 0;
        public static Touch GetTouch(int index)
        {
            if (s_Phase == null || index != 0) throw new ArgumentException("Index out of bounds.");
            return new Touch { fingerId = 0, position = s_Mouse, phase = s_Phase.Value, tapCount = 1 };
        }
        /// <summary>
        /// Only button 0 can be pressed, and only through the simulated touch; other buttons always
        /// give false.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Phase == TouchPhase.Began;
        public static bool GetMouseButton(int button) => button == 0 && s_Phase != null && s_Phase != TouchPhase.Ended;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Phase == TouchPhase.Ended;
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        /// <summary>
        /// Same as GetKeyDown: a key stays in s_Down for one frame only, so this is false on later
        /// frames, while Unity's GetKey stays true as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);

        /// <summary>The object the current touch is on (Physics.Raycast hits it).</summary>
        internal static GameObject Target => s_Phase != null ? s_Target : null;

        /// <summary>The next touch: down on target, moved onto to (when given), lifted; a held one lifts when the next touch comes.</summary>
        internal static void Touch(GameObject target, GameObject to = null, bool hold = false)
        {
            s_Pending = target; s_PendingTo = to; s_PendingHold = hold; s_Hold = false;
        }
        internal static void Press(KeyCode key) => s_PendingKeys.Add(key);

        internal static void BeginFrame()
        {
            s_Up.Clear(); s_Up.UnionWith(s_Down); s_Down.Clear();
            s_Down.UnionWith(s_PendingKeys); s_PendingKeys.Clear();
            if (s_Phase == TouchPhase.Began && s_To != null) { s_Phase = TouchPhase.Moved; Aim(s_To); s_To = null; }
            else if (s_Phase == TouchPhase.Ended) { s_Phase = null; s_Target = null; }
            else if (s_Phase != null) s_Phase = s_Hold ? TouchPhase.Stationary : TouchPhase.Ended;
            if (s_Phase == null && s_Pending != null)
            {
                Aim(s_Pending); s_To = s_PendingTo; s_Hold = s_PendingHold;
                s_Pending = s_PendingTo = null; s_Phase = TouchPhase.Began;
            }
        }

        static void Aim(GameObject target)
        {
            s_Target = target;
            var cam = Camera.main;
            var p = s_Target ? s_Target.transform.position : Vector3.zero;
            s_Mouse = cam != null ? cam.WorldToScreenPoint(p) : p;
            s_Mouse.z = 0;
        }

        internal static void Reset()
        {
            s_Pending = s_PendingTo = s_Target = s_To = null; s_PendingHold = s_Hold = false; s_Phase = null; s_Mouse = Vector3.zero;
            s_PendingKeys.Clear(); s_Down.Clear(); s_Up.Clear(); multiTouchEnabled = true;
        }
    }

    public static class Screen
    {
        internal static int s_Width = 1080, s_Height = 1920;
        public static int width => s_Width;
        public static int height => s_Height;
        /// <summary>
        /// Fixed value; Unity reports the device's screen density.
        /// </summary>
        public static float dpi => 420f;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
        Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
        Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18,
    }

    public static class Application
    {
        public static string version => "1.2.0";  // at least BattleLogManager.AllowanceAppVer (1.1.9), as the shipped app is
        public static string productName => "SengokuShogi";
        public static string companyName => "obveza";
        public static string identifier => "com.obveza.sengokushogi";
        public static string persistentDataPath => Engine.Data;
        /// <summary>Android: the game's own build target; its Java-bridge calls fail here and the code catches them.</summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;
        public static SystemLanguage systemLanguage => SystemLanguage.Japanese;
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) => Engine.OnUrlOpened(url);
        /// <summary>
        /// Only sets Engine.QuitRequested and broadcasts OnApplicationQuit; Unity's player shuts
        /// down.
        /// </summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
            Runtime.Broadcast("OnApplicationQuit");
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel => "StandIn Phone";
        public static string operatingSystem => "Android OS 9 / API-28 (StandIn)";
        /// <summary>
        /// Derived from a hash of the data path, so runs sharing that folder get the same value;
        /// Unity takes it from the device.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                using var md5 = System.Security.Cryptography.MD5.Create();
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(Engine.Data)))).ToString("N");
            }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Cache;
        static string FilePath => Path.Combine(Engine.Data, "PlayerPrefs.txt");

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (s_Cache != null) return s_Cache;
                s_Cache = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath, Encoding.UTF8))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        var k = Unescape(p[1]);
                        var v = Unescape(p[2]);
                        s_Cache[k] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                    }
                return s_Cache;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
                char c = s[++i];
                b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return b.ToString();
        }

        public static void Save()
        {
            if (s_Cache == null) return;
            Directory.CreateDirectory(Engine.Data);
            var lines = s_Cache.Select(kv =>
                (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t" +
                Escape(kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString()));
            File.WriteAllLines(FilePath, lines, new UTF8Encoding(false));
        }
        /// <summary>
        /// Every Set rewrites the whole file at once, while Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        static void Set(string key, object value) { Prefs[key] = value; Save(); }

        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        internal static void Reset() => s_Cache = null;
    }

    public static class Debug
    {
        static void Write(string kind, object message) => Console.Error.WriteLine(kind + (message is null ? "Null" : message.ToString()));
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception exception)
        {
            Engine.Exceptions.Add(exception);
            Write("Exception: ", exception);
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        /// <summary>
        /// Draws nothing; Unity draws the ray in the Editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
    }

    public static class Random
    {
        static System.Random s_Rng = new System.Random();
        public static void InitState(int seed) => s_Rng = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : s_Rng.Next(min, max);
        public static float Range(float min, float max) => min + (float)s_Rng.NextDouble() * (max - min);
        public static float value => (float)s_Rng.NextDouble();
    }

    /// <summary>A text asset: Resources/&lt;path&gt;.txt beside the game.</summary>
    public sealed class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(GameObject));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                var last = path.Substring(path.LastIndexOf('/') + 1);
                if (Runtime.Prefabs.TryGetValue(path, out var p) && p) return p;
                if (Runtime.Prefabs.TryGetValue(last, out p) && p) return p;
                // Where Unity gives null for a path with no asset, this hands the request to
                // Runtime.NewPrefab.
                return Runtime.NewPrefab(path, last);
            }
            if (typeof(Component).IsAssignableFrom(type)) return ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            if (s_Cache.TryGetValue((path, type), out var o) && o) return o;
            return s_Cache[(path, type)] = Create(path, type);
        }

        static Object Create(string path, Type type)
        {
            var name = path.Substring(path.LastIndexOf('/') + 1);
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (type.IsAbstract) return null;
            if (type == typeof(TextAsset))
            {
                var text = Path.Combine(dir, path + ".txt");
                return File.Exists(text) ? new TextAsset { name = name, text = File.ReadAllText(text) } : null;
            }
            // A ScriptableObject is created even when no JSON file exists, and any other
            // non-abstract type gets a blank instance; Unity returns null when no asset is at the
            // path.
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                var file = Path.Combine(dir, path + ".json");
                if (File.Exists(file)) AssetJson.Overwrite(File.ReadAllText(file), so);
                AssetJson.NoNulls(so);
                return so;
            }
            var obj = (Object)Activator.CreateInstance(type, true);
            obj.name = name;
            return obj;
        }

        internal static void Reset() => s_Cache.Clear();
    }

    /// <summary>Fills a ScriptableObject from a JSON asset: plain fields through JsonUtility, and UnityEngine.Object fields
    /// (one name, or an array/list of names, or {"name": ...} objects) as blank assets of those names.</summary>
    internal static class AssetJson
    {
        internal static void Overwrite(string json, object target)
        {
            try { JsonUtility.FromJsonOverwrite(json, target); }
            catch (Exception e) { Debug.LogWarning("JsonUtility.FromJsonOverwrite: " + e.Message); }
            using var doc = System.Text.Json.JsonDocument.Parse(json);
            for (var t = target.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!doc.RootElement.TryGetProperty(f.Name, out var v)) continue;
                    var ft = f.FieldType;
                    if (typeof(Object).IsAssignableFrom(ft)) f.SetValue(target, Blank(ft, v));
                    else if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()) && v.ValueKind == System.Text.Json.JsonValueKind.Array)
                    {
                        var items = v.EnumerateArray().Select(e => Blank(ft.GetElementType(), e)).ToArray();
                        var a = Array.CreateInstance(ft.GetElementType(), items.Length);
                        for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                        f.SetValue(target, a);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0]) && v.ValueKind == System.Text.Json.JsonValueKind.Array)
                    {
                        var l = (System.Collections.IList)Activator.CreateInstance(ft);
                        foreach (var e in v.EnumerateArray()) l.Add(Blank(ft.GetGenericArguments()[0], e));
                        f.SetValue(target, l);
                    }
                }
        }

        /// <summary>As Unity's serializer leaves an asset: serialized strings, arrays and lists never null.</summary>
        internal static void NoNulls(object target)
        {
            for (var t = target.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsNotSerialized || f.IsInitOnly || f.GetValue(target) != null) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                }
        }

        static Object Blank(Type t, System.Text.Json.JsonElement e)
        {
            string name = e.ValueKind == System.Text.Json.JsonValueKind.String ? e.GetString()
                : e.ValueKind == System.Text.Json.JsonValueKind.Object && e.TryGetProperty("name", out var n) ? n.GetString() : null;
            if (name == null || t.IsAbstract || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)) return null;
            var o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        /// <summary>Hits the object of the current Engine.Touch: its Collider, or a blank collider standing for it.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            // The ray's direction, maxDistance and layerMask are ignored, and only an active touch
            // target decides the hit; Unity casts the ray against colliders.
            hitInfo = default;
            var target = Input.Target;
            if (!target || !target.activeInHierarchy) return false;
            var col = target.GetComponent<Collider>() ?? Collider.Blank(target);
            var p = target.transform.position;
            hitInfo = new RaycastHit { collider = col, point = p, distance = Vector3.Distance(ray.origin, p) };
            return true;
        }
    }
}
