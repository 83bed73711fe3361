// The engine stand-in's host side: what the Player (the stand-in of the Unity player) and the tests
// call to load scenes and run frames. Unity's own player does this natively; this is not Unity API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    /// <summary>One scene of the Player's scene list: its name, build index, and what builds its root objects.</summary>
    public sealed class SceneSpec
    {
        public string Name;
        public int BuildIndex;
        /// <summary>Creates the scene's root objects (new GameObject(...), AddComponent, wiring); runs while the scene is being loaded.</summary>
        public Action Build;
    }

    public static class Engine
    {
        /// <summary>Folder that keeps PlayerPrefs and Application.persistentDataPath between starts.</summary>
        public static string DataFolder;

        /// <summary>host (as the code names it, e.g. "203.0.113.10") -> host:port on this machine, used by WWW.</summary>
        public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>();

        /// <summary>Java class name -> its static methods (name, args -> result), for a test's phone that has that Java class (Reset clears them).</summary>
        public static readonly Dictionary<string, Func<string, object[], object>> JavaClasses = new Dictionary<string, Func<string, object[], object>>();

        /// <summary>Addresses opened through Application.OpenURL, in order (the Player prints each).</summary>
        public static event Action<string> UrlOpened;

        /// <summary>Which placeholder components start switched off (the Player: a dialog starts closed).</summary>
        public static Func<Component, bool> StartsClosed;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Called by Reset, so that other static engine state (WWW, caches) clears too.</summary>
        public static event Action Resetting;

        /// <summary>Exceptions the engine caught and logged (thrown by Awake/Start/Update/..., coroutines), as Unity logs them.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>HTTP requests in flight (WWW); while above 0 each frame sleeps a little real time.</summary>
        internal static int RequestsInFlight;

        static string s_TempData;
        internal static string Data
        {
            get
            {
                if (!string.IsNullOrEmpty(DataFolder)) { Directory.CreateDirectory(DataFolder); return DataFolder; }
                s_TempData ??= Directory.CreateTempSubdirectory("unity-standin-").FullName;
                return s_TempData;
            }
        }

        /// <summary>A fresh engine: no objects, scenes, time, PlayerPrefs cache or static engine state left (execution-order hints stay).</summary>
        public static void Reset()
        {
            Runtime.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            HostMap.Clear();
            JavaClasses.Clear();
            ScreenSize(1080, 1920);
            QuitRequested = false;
            Exceptions.Clear();
            RequestsInFlight = 0;
            Resetting?.Invoke();
        }

        /// <summary>The phone's screen in pixels (1080x1920 after Reset); a Camera made after this takes its aspect.</summary>
        public static void ScreenSize(int width, int height) { Screen.s_Width = width; Screen.s_Height = height; }

        public static void SetScenes(IEnumerable<SceneSpec> scenes)
        {
            Runtime.Specs.Clear();
            Runtime.Specs.AddRange(scenes);
        }

        /// <summary>Script execution order (Unity's Project Settings): lower runs first in Awake/OnEnable at a scene load, Start, Update and LateUpdate.
        /// typeName is a class's full or short name.</summary>
        public static void ExecutionOrder(string typeName, int order)
        {
            Runtime.Orders[typeName] = order;
            Runtime.OrdersChanged();
        }

        /// <summary>Loads build index 0, then calls each [RuntimeInitializeOnLoadMethod] method of these assemblies (as Unity does, after the first scene loads), then runs one frame.</summary>
        public static void Start(params Assembly[] scripts)
        {
            var methods = scripts.SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(x => x.a != null && x.m.GetParameters().Length == 0).ToList();
            void Run(RuntimeInitializeLoadType when)
            {
                foreach (var (m, a) in methods.Where(x => x.a.loadType == when))
                {
                    try { m.Invoke(null, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
            }
            Run(RuntimeInitializeLoadType.BeforeSceneLoad);
            var first = Runtime.Specs.FirstOrDefault(s => s.BuildIndex == 0) ?? throw new InvalidOperationException("no scene with build index 0");
            Runtime.LoadNow(first);
            Run(RuntimeInitializeLoadType.AfterSceneLoad);
            Frame();
        }

        /// <summary>One frame: game time += Time.deltaTime; Start of new objects, Update, coroutines, one-shot animations, LateUpdate,
        /// end-of-frame coroutines, destroys, a pending scene load (old scene destroyed, Build, Awake/OnEnable).</summary>
        public static void Frame() => Runtime.Frame();

        /// <summary>True while something waits: a WWW in flight, a live coroutine, a one-shot animation, a pending Start, destroy or scene load.</summary>
        public static bool Busy => Runtime.Busy;

        /// <summary>At least one frame, then frames until nothing waits or maxSeconds (unscaled) have passed.</summary>
        public static void RunUntilIdle(float maxSeconds = 10f)
        {
            int frames = (int)Math.Ceiling(maxSeconds * 60);
            do { Frame(); } while (--frames > 0 && Busy);
        }

        /// <summary>Frames for that much time (unscaled: 60 frames a second).</summary>
        public static void Wait(float seconds)
        {
            for (int n = (int)Math.Round(seconds * 60); n > 0; n--) Frame();
        }

        /// <summary>Root objects of every loaded scene, DontDestroyOnLoad ones first.</summary>
        public static IEnumerable<GameObject> RootObjects() =>
            Runtime.Roots(Runtime.DontDestroy).Concat(Runtime.Active != null ? Runtime.Roots(Runtime.Active) : Enumerable.Empty<GameObject>()).ToList();

        /// <summary>A key pressed for the next frame (Input.GetKeyDown/GetKey), released on the frame after (GetKeyUp).</summary>
        public static void PressKey(KeyCode key) => Input.Press(key);

        /// <summary>A touch on this object for the next frame: Input.GetMouseButtonDown(0), then GetMouseButtonUp(0) on the frame after;
        /// Input.mousePosition and touches point at it; Physics.Raycast from any camera hits its collider (or the object itself).
        /// hold: the finger stays down (GetMouseButton(0)) until the next Touch or Drag; a null target only lifts a finger left down.</summary>
        public static void Touch(GameObject target, bool hold = false) => Input.Touch(target, null, hold);

        /// <summary>A finger pressed on from (GetMouseButtonDown), moved onto to while held (GetMouseButton) and lifted there (GetMouseButtonUp): three frames.</summary>
        public static void Drag(GameObject from, GameObject to) => Input.Touch(from, to);

        /// <summary>A GameObject that lives in no scene, as a prefab asset: no lifecycle, not among RootObjects;
        /// Instantiate makes live copies; Resources.Load finds it by this name (a path, or its last segment).</summary>
        public static GameObject Prefab(string name) => Runtime.NewPrefab(name, name.Substring(name.LastIndexOf('/') + 1));

        /// <summary>Whenever this object (or a clone of it) becomes active, it switches itself off after that much game time, as a short blank clip would.</summary>
        public static void OneShot(GameObject go, float seconds = 0.3f) => Runtime.OneShot(go, seconds);

        internal static void OnUrlOpened(string url) => UrlOpened?.Invoke(url);
    }
}
