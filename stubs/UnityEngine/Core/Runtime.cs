// The engine stand-in's own loop: lifecycle, coroutines, destroys, scene loads, Instantiate cloning and placeholder fill.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal sealed class SceneData
        {
            public string Name;
            public int BuildIndex;
            public bool Loaded;
            public int Handle;
        }

        static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        internal static readonly SceneData DontDestroy = new SceneData { Name = "DontDestroyOnLoad", BuildIndex = -1, Loaded = true, Handle = -1 };
        internal static SceneData Active;
        internal static readonly List<SceneSpec> Specs = new List<SceneSpec>();
        internal static SceneSpec PendingLoad;
        internal static int Building;
        static int s_Handles;
        internal static readonly List<Component> PendingFill = new List<Component>();
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        static List<MonoBehaviour> s_Sorted;
        static int s_Seq;
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, double due)> Destroys = new List<(Object, double)>();
        internal static readonly List<(GameObject go, double due, int token)> OneShots = new List<(GameObject, double, int)>();
        internal static readonly Dictionary<string, int> Orders = new Dictionary<string, int>();
        static readonly Dictionary<Type, int> s_OrderCache = new Dictionary<Type, int>();
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        internal static void Clear()
        {
            foreach (var g in Objects) { g.m_Destroyed = true; foreach (var c in g.m_Components) c.m_Destroyed = true; }
            foreach (var p in Prefabs.Values) p.m_Destroyed = true;
            Objects.Clear(); Behaviours.Clear(); s_Sorted = null; Coroutines.Clear(); Destroys.Clear(); OneShots.Clear();
            PendingFill.Clear(); Prefabs.Clear(); Specs.Clear(); s_OrderCache.Clear();
            Active = null; PendingLoad = null; Building = 0;
        }

        // ---------------- objects and scenes ----------------

        internal static SceneData SceneForNewObject()
        {
            if (Active == null) Active = new SceneData { Name = "Untitled", BuildIndex = -1, Loaded = true, Handle = ++s_Handles };
            return Active;
        }

        internal static void Register(GameObject go) => Objects.Add(go);

        internal static GameObject NewPrefab(string key, string name)
        {
            var go = new GameObject(name, (SceneData)null);
            Prefabs[key] = go;
            return go;
        }

        internal static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (var c in go.m_Transform.m_Children.ToArray())
                foreach (var g in Tree(c.m_GameObject)) yield return g;
        }

        internal static IEnumerable<GameObject> Roots(SceneData s) => Objects.Where(g => g.m_Scene == s && g.m_Transform.m_Parent == null && !g.m_Destroyed);

        static void SetScene(GameObject go, SceneData s) { foreach (var g in Tree(go)) g.m_Scene = s; }

        static void Link(Transform t, Transform p)
        {
            t.m_Parent?.m_Children.Remove(t);
            t.m_Parent = p;
            p?.m_Children.Add(t);
        }

        internal static void SetParent(Transform t, Transform p, bool stays)
        {
            if (p == t.m_Parent) return;
            if (p != null && p.IsChildOf(t)) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
            var wp = t.position; var wr = t.rotation; var ws = t.lossyScale;
            Link(t, p);
            if (p != null) SetScene(t.m_GameObject, p.m_GameObject.m_Scene);
            if (stays)
            {
                t.position = wp; t.rotation = wr;
                var ps = p != null ? p.lossyScale : Vector3.one;
                t.m_LocalScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
            }
            Refresh(t.m_GameObject);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go == null || go.m_Scene == null) return;
            if (go.m_Transform.m_Parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            SetScene(go, DontDestroy);
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var g in Objects.ToArray())
            {
                if (g.m_Scene == null || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static GameObject FindByPath(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var g in Objects.ToArray())
            {
                if (g.m_Scene == null || !g.activeInHierarchy || g.m_Name != parts[0] || g.m_Transform.m_Parent != null && name.StartsWith("/")) continue;
                var t = parts.Length == 1 ? g.m_Transform : g.m_Transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }

        // ---------------- components ----------------

        internal static Component AttachComponent(GameObject go, Type type)
        {
            var prev = Component.s_Attaching;
            Component.s_Attaching = go;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { Component.s_Attaching = prev; }
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb) { mb.m_Seq = ++s_Seq; Behaviours.Add(mb); s_Sorted = null; }
            return c;
        }

        static Component AddInternal(GameObject go, Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.m_Transform;
            return AttachComponent(go, type);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.m_Destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError($"AddComponent: cannot add {type}");
                return null;
            }
            var c = AddInternal(go, type);
            if (c == go.m_Transform) return c;
            if (Building > 0) { PendingFill.Add(c); return c; }
            if (go.m_Scene != null)
            {
                c.m_Filled = true;  // added by code at run time: its fields stay null, as in Unity
                Refresh(go);
                if (c is MonoBehaviour mb && go.m_LiveActive) AwakeAndEnable(mb);
            }
            return c;
        }

        // ---------------- lifecycle ----------------

        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Message(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                     .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == (name.StartsWith("OnApplicationP") ? 1 : 0));
            return s_Methods[(type, name)] = m;
        }

        internal static void Call(MonoBehaviour mb, string name, object arg = null)
        {
            var m = Message(mb.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                // Any message that returns an IEnumerator is run as a coroutine here, Awake and
                // Update included, unlike Unity, where Awake and Update cannot be coroutines.
                if (r is IEnumerator e && !mb.IsDead && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        static int OrderOf(Type t)
        {
            if (s_OrderCache.TryGetValue(t, out var o)) return o;
            if (!Orders.TryGetValue(t.FullName ?? t.Name, out o) && !Orders.TryGetValue(t.Name, out o)) o = 0;
            return s_OrderCache[t] = o;
        }

        internal static void OrdersChanged() { s_OrderCache.Clear(); s_Sorted = null; }

        static List<MonoBehaviour> Sorted()
        {
            if (s_Sorted == null)
            {
                Behaviours.RemoveAll(b => b.IsDead);
                s_Sorted = Behaviours.OrderBy(b => OrderOf(b.GetType())).ThenBy(b => b.m_Seq).ToList();
            }
            return s_Sorted;
        }

        static bool Runnable(MonoBehaviour mb) => !mb.IsDead && mb.m_Enabled && mb.m_GameObject.m_LiveActive;

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.IsDead || !mb.m_GameObject.m_LiveActive) return;
            if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, "Awake"); }
            if (mb.m_Enabled && !mb.m_EnabledCalled && !mb.IsDead && mb.m_GameObject.m_LiveActive)
            {
                mb.m_EnabledCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || Building > 0 || mb.IsDead || !mb.m_GameObject.m_LiveActive) return;
            if (mb.m_Enabled) AwakeAndEnable(mb);
            else if (mb.m_EnabledCalled) { mb.m_EnabledCalled = false; Call(mb, "OnDisable"); }
        }

        static void Walk(GameObject g, bool parentLive, List<GameObject> act, List<GameObject> deact)
        {
            bool should = parentLive && g.m_ActiveSelf && g.m_Scene != null && g.m_Scene.Loaded && !g.m_Destroyed;
            if (should && !g.m_LiveActive) act.Add(g);
            if (!should && g.m_LiveActive) deact.Add(g);
            foreach (var c in g.m_Transform.m_Children.ToArray()) Walk(c.m_GameObject, should, act, deact);
        }

        /// <summary>Brings the lifecycle of go's subtree in line with its active state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (Building > 0) return;
            var act = new List<GameObject>(); var deact = new List<GameObject>();
            var p = go.m_Transform.m_Parent;
            Walk(go, p == null || p.m_GameObject.m_LiveActive, act, deact);
            Apply(act, deact, false);
        }

        static void Apply(List<GameObject> act, List<GameObject> deact, bool sort)
        {
            if (deact.Count > 0)
            {
                foreach (var g in deact) { g.m_LiveActive = false; g.m_OneShotToken++; }
                foreach (var g in deact)
                    foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                        if (mb.m_EnabledCalled) { mb.m_EnabledCalled = false; Call(mb, "OnDisable"); }
                var set = new HashSet<GameObject>(deact);
                KillCoroutines(c => set.Contains(c.m_Owner.m_GameObject));
            }
            if (act.Count == 0) return;
            foreach (var g in act) g.m_LiveActive = true;
            IEnumerable<MonoBehaviour> mbs = act.SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToList();
            if (sort) mbs = mbs.OrderBy(b => OrderOf(b.GetType())).ThenBy(b => b.m_Seq).ToList();
            foreach (var mb in mbs) AwakeAndEnable(mb);
            foreach (var g in act)
                if (g.m_OneShot > 0 && g.m_LiveActive) OneShots.Add((g, Time.s_Time + g.m_OneShot, g.m_OneShotToken));
        }

        internal static void OneShot(GameObject go, float seconds)
        {
            go.m_OneShot = seconds;
            go.m_OneShotToken++;
            if (go.m_LiveActive) OneShots.Add((go, Time.s_Time + seconds, go.m_OneShotToken));
        }

        internal static void Broadcast(string message, object arg = null)
        {
            foreach (var mb in Sorted().ToArray()) if (Runnable(mb)) Call(mb, message, arg);
        }

        // ---------------- destroy ----------------

        internal static void DestroyLater(Object obj, float t) => Destroys.Add((obj, Time.s_Time + t));

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform _: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
                case Component c: DestroyComponent(c); break;
                default: obj.m_Destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            var tree = Tree(go).ToList();
            Apply(new List<GameObject>(), tree.Where(g => g.m_LiveActive).ToList(), false);
            foreach (var g in tree)
                foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                    if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");
            foreach (var g in tree) { g.m_Destroyed = true; foreach (var c in g.m_Components) c.m_Destroyed = true; }
            Link(go.m_Transform, null);
            Objects.RemoveAll(g => g.m_Destroyed);
            s_Sorted = null;
            KillCoroutines(c => c.m_Owner.IsDead);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.m_EnabledCalled) { mb.m_EnabledCalled = false; Call(mb, "OnDisable"); }
                if (mb.m_Awoken) Call(mb, "OnDestroy");
                c.m_Destroyed = true;
                KillCoroutines(x => x.m_Owner == mb);
                s_Sorted = null;
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }

        static void ProcessDestroys()
        {
            foreach (var d in Destroys.ToArray())
            {
                if (d.due > Time.s_Time + 1e-6) continue;
                Destroys.Remove(d);
                if (d.obj) DestroyNow(d.obj);
            }
        }

        // ---------------- coroutines ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.IsDead || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = mb, m_Routine = routine };
            c.m_Stack.Push(routine);
            Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour mb, Coroutine co, IEnumerator routine)
        {
            if (co != null) { Finish(co); return; }
            KillCoroutines(c => c.m_Owner == mb && (routine == null || c.m_Routine == routine));
        }

        static void KillCoroutines(Func<Coroutine, bool> which)
        {
            var dead = Coroutines.Where(which).ToList();
            foreach (var c in dead) c.m_Done = true;
            foreach (var c in dead) { c.m_Done = false; Finish(c); }
        }

        static void Finish(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            c.m_Stack.Clear();
            Coroutines.Remove(c);
            foreach (var w in c.m_Waiters.ToArray())
                if (!w.m_Done && w.m_WaitingOn == c) { w.m_WaitingOn = null; w.m_Wait = Coroutine.Wait.None; Step(w); }
            c.m_Waiters.Clear();
        }

        static void Step(Coroutine c)
        {
            if (c.m_Done || c.m_Running) return;
            if (c.m_Owner.IsDead || !c.m_Owner.m_GameObject.activeInHierarchy) { Finish(c); return; }
            c.m_Running = true;
            c.m_Wait = Coroutine.Wait.None;
            try
            {
                while (true)
                {
                    var top = c.m_Stack.Peek();
                    bool more;
                    try { more = top.MoveNext(); }
                    catch (Exception e) { Debug.LogException(e); c.m_Running = false; Finish(c); return; }
                    if (c.m_Done) return;
                    if (!more)
                    {
                        c.m_Stack.Pop();
                        if (c.m_Stack.Count == 0) { c.m_Running = false; Finish(c); return; }
                        continue;
                    }
                    switch (top.Current)
                    {
                        case IEnumerator e: c.m_Stack.Push(e); continue;
                        case Coroutine co:
                            if (co.m_Done) continue;
                            c.m_Wait = Coroutine.Wait.Coroutine; c.m_WaitingOn = co; co.m_Waiters.Add(c);
                            return;
                        case WaitForSeconds w: c.m_Wait = Coroutine.Wait.Seconds; c.m_Until = (float)(Time.s_Time + w.m_Seconds); return;
                        case WaitForEndOfFrame _: c.m_Wait = Coroutine.Wait.EndOfFrame; return;
                        default: c.m_Wait = Coroutine.Wait.NextFrame; return;
                    }
                }
            }
            finally { c.m_Running = false; c.m_YieldFrame = Time.s_FrameCount; }
        }

        static void ResumePass(bool endOfFrame)
        {
            foreach (var c in Coroutines.ToArray())
            {
                if (c.m_Done || c.m_Running) continue;
                bool go = c.m_Wait switch
                {
                    Coroutine.Wait.NextFrame => !endOfFrame && c.m_YieldFrame < Time.s_FrameCount,
                    Coroutine.Wait.Seconds => !endOfFrame && c.m_YieldFrame < Time.s_FrameCount && Time.s_Time + 1e-5 >= c.m_Until,
                    Coroutine.Wait.EndOfFrame => endOfFrame,
                    _ => false,
                };
                if (go) Step(c);
            }
        }

        // ---------------- frames and scenes ----------------

        internal static bool Busy =>
            Engine.RequestsInFlight > 0 || Coroutines.Count > 0 || Destroys.Count > 0 || PendingLoad != null
            || OneShots.Any(o => o.token == o.go.m_OneShotToken && !o.go.m_Destroyed)
            || Behaviours.Any(b => Runnable(b) && b.m_Awoken && !b.m_Started);

        internal static void Frame()
        {
            if (Engine.RequestsInFlight > 0) System.Threading.Thread.Sleep(16);  // game time keeps pace with real time while a request is in flight
            Time.Advance();
            Input.BeginFrame();
            for (int pass = 0; pass < 8; pass++)
            {
                var starting = Sorted().Where(b => Runnable(b) && b.m_Awoken && !b.m_Started).ToList();
                if (starting.Count == 0) break;
                foreach (var mb in starting)
                    if (Runnable(mb) && !mb.m_Started) { mb.m_Started = true; Call(mb, "Start"); }
            }
            foreach (var mb in Sorted().ToArray()) if (mb.m_Started && Runnable(mb)) Call(mb, "Update");
            ResumePass(false);
            foreach (var o in OneShots.ToArray())
            {
                if (o.token != o.go.m_OneShotToken || o.go.m_Destroyed) { OneShots.Remove(o); continue; }
                if (Time.s_Time + 1e-5 < o.due) continue;
                OneShots.Remove(o);
                o.go.SetActive(false);
            }
            foreach (var mb in Sorted().ToArray()) if (mb.m_Started && Runnable(mb)) Call(mb, "LateUpdate");
            ResumePass(true);
            ProcessDestroys();
            if (PendingLoad != null) { var s = PendingLoad; PendingLoad = null; LoadNow(s); }
        }

        internal static void LoadNow(SceneSpec spec)
        {
            foreach (var g in Objects.Where(g => g.m_Scene != null && g.m_Scene != DontDestroy && g.m_Transform.m_Parent == null).ToList())
                DestroyGameObject(g);
            if (Active != null) Active.Loaded = false;
            Active = new SceneData { Name = spec.Name, BuildIndex = spec.BuildIndex, Loaded = true, Handle = ++s_Handles };
            Building++;
            try { spec.Build?.Invoke(); }
            finally { Building--; }
            var fill = PendingFill.ToList();
            PendingFill.Clear();
            foreach (var c in fill) if (!c.IsDead) Fill(c, 0);
            var act = new List<GameObject>(); var deact = new List<GameObject>();
            foreach (var r in Roots(DontDestroy).Concat(Roots(Active)).ToList()) Walk(r, true, act, deact);
            Apply(act, deact, true);
        }

        internal static void RequestLoad(SceneSpec spec) => PendingLoad = spec;

        // ---------------- Instantiate ----------------

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if ((object)original == null || original.IsDead) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo == null)
            {
                var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
                var map0 = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
                CopyFields(original, copy, map0);
                copy.m_InstanceID = Object.NextId();
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            // The source tree is filled before cloning, so its placeholders become children of the
            // original and each clone gets its own remapped copies of them.
            foreach (var g in Tree(srcGo)) foreach (var c in g.m_Components) if (!c.m_Filled && !c.IsDead) Fill(c, 0);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CloneGo(srcGo, null, map, pairs);
            foreach (var (s, d) in pairs) CopyFields(s, d, map);
            root.m_Name = srcGo.m_Name + "(Clone)";
            if (parent != null)
            {
                Vector3 wp = srcGo.m_Transform.position; Quaternion wr = srcGo.m_Transform.rotation;
                Link(root.m_Transform, parent);
                if (worldStays && pos == null) { root.m_Transform.position = wp; root.m_Transform.rotation = wr; }
            }
            else if (pos == null) { root.m_Transform.position = srcGo.m_Transform.position; root.m_Transform.rotation = srcGo.m_Transform.rotation; }
            if (pos != null) { root.m_Transform.position = pos.Value; root.m_Transform.rotation = rot.Value; }
            SetScene(root, parent != null ? parent.m_GameObject.m_Scene : SceneForNewObject());
            if (Building > 0) PendingFill.AddRange(pairs.Select(p => p.Item2).Where(c => !c.m_Filled));
            Refresh(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneGo(GameObject s, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(s.m_Name, (SceneData)null) { tag = s.tag, layer = s.layer };
            g.m_ActiveSelf = s.m_ActiveSelf; g.m_OneShot = s.m_OneShot;
            map[s] = g; map[s.m_Transform] = g.m_Transform;
            pairs.Add((s.m_Transform, g.m_Transform));
            if (parent != null) Link(g.m_Transform, parent);
            foreach (var c in s.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                var n = AttachComponent(g, c.GetType());
                n.m_Filled = c.m_Filled;
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in s.m_Transform.m_Children.ToArray()) CloneGo(ch.m_GameObject, g.m_Transform, map, pairs);
            return g;
        }

        static readonly HashSet<Type> s_NoCopy = new HashSet<Type> { typeof(Object), typeof(Component), typeof(MonoBehaviour) };

        /// <summary>
        /// Copies every instance field, private and non-serialized ones included, walking up the
        /// base types; Unity's Instantiate copies only serialized data and leaves other fields at
        /// their defaults. Transform's parent and child links are skipped because CloneGo has
        /// already rebuilt the hierarchy.
        /// </summary>
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (s_NoCopy.Contains(t)) continue;
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (t == typeof(Transform) && (f.Name == nameof(Transform.m_Parent) || f.Name == nameof(Transform.m_Children))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (t.IsValueType || v is string || v is Type) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            if (v is Delegate d) return Rebind(d, map);
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                map[v] = na;
                var et = t.GetElementType();
                if (et.IsPrimitive || et.IsEnum || et == typeof(string)) return na;
                var idx = new int[a.Rank];
                for (int flat = 0; flat < a.Length; flat++)
                {
                    int rem = flat;
                    for (int r = a.Rank - 1; r >= 0; r--) { int len = a.GetLength(r); idx[r] = rem % len; rem /= len; }
                    na.SetValue(CopyValue(a.GetValue(idx), map), idx);
                }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var x in (IList)v) nl.Add(CopyValue(x, map));
                return nl;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in (IDictionary)v) nd[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                return nd;
            }
            if (IsSerializableClass(t))
            {
                var n = RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }

        static bool IsSerializableClass(Type t)
        {
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (t.IsDefined(typeof(SerializableAttribute), false)) return true;
            for (var b = t; b != null; b = b.BaseType) if (b.Assembly == EngineAssembly && b.Name.StartsWith("UnityEvent")) return true;
            return false;
        }

        /// <summary>
        /// Each entry in the invocation list whose target was cloned is rebuilt on the clone, and a
        /// compiler-generated closure is copied first so its captured references are remapped; in
        /// Unity a plain delegate field is not serialized and comes out null on the clone.
        /// </summary>
        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var x in d.GetInvocationList())
            {
                var nx = x;
                // a lambda stands for an Inspector call with an argument: its captured objects are retargeted too
                if (x.Target != null && !map.ContainsKey(x.Target) && x.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
                {
                    var closure = RuntimeHelpers.GetUninitializedObject(x.Target.GetType());
                    map[x.Target] = closure;
                    CopyFields(x.Target, closure, map);
                }
                if (x.Target != null && map.TryGetValue(x.Target, out var nt)) nx = Delegate.CreateDelegate(x.GetType(), nt, x.Method);
                result = Delegate.Combine(result, nx);
            }
            return result;
        }

        // ---------------- placeholders ----------------

        static bool IsObjectType(Type t) => typeof(Object).IsAssignableFrom(t);

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t.Assembly != EngineAssembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly && !f.IsLiteral
                        && !f.IsDefined(typeof(HideInInspector), true))
                        yield return f;
        }

        /// <summary>Gives each null serialized UnityEngine.Object field of a game script a blank placeholder.</summary>
        internal static void Fill(Component c, int depth)
        {
            // Unity leaves an unassigned serialized Object reference null; here such fields, and
            // null entries of one-dimensional arrays and Lists of Objects, receive placeholders
            // from Make. m_Filled ensures each component is filled only once, even when it is
            // reached again through Instantiate or a scene build.
            if (c.m_Filled) return;
            c.m_Filled = true;
            if (c.GetType().Assembly == EngineAssembly) return;
            foreach (var f in SerializedFields(c.GetType()))
            {
                var ft = f.FieldType;
                var v = f.GetValue(c);
                if (ft == typeof(string)) { if (v == null) f.SetValue(c, ""); continue; }
                if (IsObjectType(ft))
                {
                    if (v == null) { var p = Make(ft, f.Name, c.m_GameObject, depth); if (p != null) f.SetValue(c, p); }
                }
                else if (ft.IsArray && ft.GetArrayRank() == 1 && IsObjectType(ft.GetElementType()) && v is Array a)
                {
                    for (int i = 0; i < a.Length; i++)
                        if (a.GetValue(i) == null) a.SetValue(Make(ft.GetElementType(), f.Name + "[" + i + "]", c.m_GameObject, depth), i);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsObjectType(ft.GetGenericArguments()[0]) && v is IList l)
                {
                    for (int i = 0; i < l.Count; i++)
                        if (l[i] == null) l[i] = Make(ft.GetGenericArguments()[0], f.Name + "[" + i + "]", c.m_GameObject, depth);
                }
            }
        }

        static GameObject NewChild(GameObject owner, string name)
        {
            var g = new GameObject(name, owner.m_Scene);
            Link(g.m_Transform, owner.m_Transform);
            g.m_Transform.m_LocalPosition = Vector3.zero;
            return g;
        }

        static object Make(Type ft, string name, GameObject owner, int depth)
        {
            try
            {
                // Unity creates none of these objects: a GameObject, Transform or component
                // placeholder is a new child of the owner placed at its local origin, so the owner
                // gains one child per filled field or element.
                if (ft == typeof(GameObject)) return NewChild(owner, name);
                if (ft == typeof(Transform) || ft == typeof(RectTransform)) return NewChild(owner, name).m_Transform;
                if (typeof(Component).IsAssignableFrom(ft))
                {
                    if (ft.IsAbstract) return null;
                    var c = AddInternal(NewChild(owner, name), ft);
                    if (Engine.StartsClosed != null && Engine.StartsClosed(c)) c.m_GameObject.SetActive(false);
                    // Nesting stops after three levels: Fill(c, 0) makes c1 and fills it at depth
                    // 1, c1's placeholder c2 is filled at depth 2, and c2's placeholder c3 is not
                    // filled because 3 < 3 fails, so c3's fields stay null. The loop that follows
                    // marks every component on the new child as filled so that later passes leave
                    // them alone.
                    if (depth + 1 < 3) Fill(c, depth + 1);
                    foreach (var x in c.m_GameObject.m_Components) x.m_Filled = true;
                    return c;
                }
                if (ft.IsAbstract || ft == typeof(Object)) return null;
                // Assets such as materials or ScriptableObjects are made blank and given the field
                // name, e.g. "icons[2]" for an element of a list or array, where Unity would leave
                // the reference null.
                var o = typeof(ScriptableObject).IsAssignableFrom(ft) ? ScriptableObject.CreateInstance(ft) : (Object)Activator.CreateInstance(ft, true);
                o.m_Name = name;
                return o;
            }
            catch (Exception e) { Debug.LogWarning($"placeholder {ft.Name} {name}: {e.Message}"); return null; }
        }
    }
}
