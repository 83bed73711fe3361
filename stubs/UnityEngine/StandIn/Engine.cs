// The engine stand-in's host side: what the Player (the stand-in of the Unity player) and the tests
// call to load scenes and run frames. Unity's own player does this natively; this is not Unity API.
using System;
using System.Collections.Generic;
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

        /// <summary>Addresses opened through Application.OpenURL, in order (the Player prints each).</summary>
        public static event Action<string> UrlOpened;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>A fresh engine: no objects, scenes, time, PlayerPrefs cache or static engine state left.</summary>
        public static void Reset() => throw new NotImplementedException();

        public static void SetScenes(IEnumerable<SceneSpec> scenes) => throw new NotImplementedException();

        /// <summary>Loads build index 0, then calls each [RuntimeInitializeOnLoadMethod] method of these assemblies (as Unity does, after the first scene loads), then runs one frame.</summary>
        public static void Start(params Assembly[] scripts) => throw new NotImplementedException();

        /// <summary>One frame: game time += Time.deltaTime; Awake/OnEnable/Start of new objects, Update, coroutines, LateUpdate, destroys, pending scene loads.</summary>
        public static void Frame() => throw new NotImplementedException();

        /// <summary>True while something waits: a WWW in flight, or a coroutine waiting on game time.</summary>
        public static bool Busy => throw new NotImplementedException();

        /// <summary>Frames until nothing waits or maxSeconds of game time have passed.</summary>
        public static void RunUntilIdle(float maxSeconds = 10f) => throw new NotImplementedException();

        /// <summary>Frames for that much game time.</summary>
        public static void Wait(float seconds) => throw new NotImplementedException();

        /// <summary>Root objects of every loaded scene, DontDestroyOnLoad ones first.</summary>
        public static IEnumerable<GameObject> RootObjects() => throw new NotImplementedException();

        /// <summary>A key pressed for the next frame (Input.GetKeyDown/GetKey).</summary>
        public static void PressKey(KeyCode key) => throw new NotImplementedException();

        /// <summary>A touch on this object for the next frame: Input.GetMouseButtonDown(0), then GetMouseButtonUp(0) on the frame after;
        /// Input.mousePosition and touches point at it; Physics.Raycast / Physics2D.Raycast from any camera hit its collider (or the object itself).</summary>
        public static void Touch(GameObject target) => throw new NotImplementedException();

        internal static void OnUrlOpened(string url) => UrlOpened?.Invoke(url);
    }
}
