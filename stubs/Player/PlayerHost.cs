// Stands in for the Unity player's host side: boots the scene list and carries out a player's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Player
{
    /// <summary>One running game: Start boots it, Run carries out one command line and returns what it printed.
    /// One at a time per process (the engine is static): dispose it to let the next start.</summary>
    public sealed class PlayerHost : IDisposable
    {
        /// <summary>Game time a command may take to settle (frames run until nothing waits, at most this).</summary>
        public const float SettleSeconds = 5f;

        static readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);
        readonly StringBuilder output = new StringBuilder();
        bool disposed;

        /// <summary>True after `quit` or Application.Quit.</summary>
        public bool Stopped { get; private set; }

        PlayerHost() { }

        /// <summary>A fresh engine with the scene list, the game's server address and data folder, booted from build index 0
        /// and run until idle. Waits while another host is running in this process. referrer: the install referrer type the phone's
        /// com.obveza.referrer.ReferrerReceiver answers until removeReferrerType (none when null).</summary>
        public static PlayerHost Start(string server = "http://127.0.0.1:5080/", string dataDir = "playerdata", string referrer = null)
        {
            if (!Gate.Wait(TimeSpan.FromMinutes(5)))
                throw new TimeoutException("another PlayerHost is still running (dispose it)");
            var host = new PlayerHost();
            try
            {
                if (!server.EndsWith("/")) server += "/";
                var uri = new Uri(server);
                Engine.Reset();
                FreshStatics(typeof(MainManager).Assembly);
                Engine.DataFolder = System.IO.Path.GetFullPath(dataDir);
                System.IO.Directory.CreateDirectory(Engine.DataFolder);
                Engine.HostMap["203.0.113.10"] = uri.Host + ":" + uri.Port;
                if (referrer != null) Engine.JavaClasses["com.obveza.referrer.ReferrerReceiver"] = (method, args) => method == "removeReferrerType" ? referrer = null : referrer;
                Engine.UrlOpened += host.OnUrlOpened;
                JALNEDOR.Url.Server = server;
                Engine.SetScenes(Scenes.SceneList.All);
                Engine.StartsClosed = c => c is DialogOpenClose;
                host.Guard(() =>
                {
                    Engine.Start(typeof(MainManager).Assembly);
                    Idle();
                });
                return host;
            }
            catch
            {
                host.Dispose();
                throw;
            }
        }

        /// <summary>A start of the app is a new process on a phone: the game's static fields start over
        /// (set to their defaults, then each static constructor runs again), so one test process can start it many times.</summary>
        static void FreshStatics(System.Reflection.Assembly game)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
            var types = game.GetTypes().Where(t => !t.ContainsGenericParameters).ToList();
            foreach (var t in types)
                foreach (var f in t.GetFields(flags).Where(f => !f.IsLiteral && !f.IsInitOnly))
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            // a static constructor invoked through reflection does not run again once it has run: call it from IL
            foreach (var t in types.Where(t => t.TypeInitializer != null))
            {
                var rerun = new System.Reflection.Emit.DynamicMethod("cctor", null, System.Type.EmptyTypes, t.Module, true);
                var il = rerun.GetILGenerator();
                il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
                il.Emit(System.Reflection.Emit.OpCodes.Ret);
                rerun.Invoke(null, null);
            }
        }

        /// <summary>What the game printed since the last call (addresses opened, errors).</summary>
        public string TakeOutput()
        {
            string s = output.ToString();
            output.Clear();
            return s;
        }

        /// <summary>Carries out one command line and returns what it printed.</summary>
        public string Run(string commandLine)
        {
            string line = (commandLine ?? "").Trim();
            if (line.Length == 0 || Stopped) return TakeOutput();
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp);
            string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            Guard(() =>
            {
                if (cmd != "show") Lift();
                switch (cmd)
                {
                    case "show": output.Append(Show()); return;
                    case "quit": Stopped = true; return;
                    case "wait":
                        if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) throw new PlayerError("wait SECONDS");
                        Engine.Wait(seconds);
                        break;
                    case "tap": Taps(rest); Settle(); break;
                    case "hold":
                    {
                        // a long press: the pointer stays down that long (1 s when not given) before it is lifted
                        var a = rest.StartsWith("\"") || rest.Contains(' ') ? SplitFirst(rest) : new[] { rest, "" };
                        float held = 1f;
                        if (a[1].Length > 0 && !float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out held)) throw new PlayerError("hold PATH [SECONDS]");
                        var go = Find(a[0]);
                        if (!Blocked(go)) Tap(go, held);
                        Settle();
                        break;
                    }
                    case "call": Call(rest); Settle(); break;
                    case "type": { var a = SplitFirst(rest); Type(Find(a[0]), a[1]); Settle(); break; }
                    case "drag": { var a = SplitFirst(rest); Drag(Find(a[0]), Find(Unquote(a[1]))); Settle(); break; }
                    case "key":
                        if (!Enum.TryParse(rest, true, out KeyCode key) || int.TryParse(rest, out _)) throw new PlayerError("no such key: " + rest);
                        Engine.PressKey(key);
                        Settle();
                        break;
                    case "scene": LoadScene(Unquote(rest)); Settle(); break;
                    default: throw new PlayerError("unknown command: " + cmd);
                }
            });
            if (Engine.QuitRequested && !Stopped)
            {
                output.Append("(the game quit)\n");
                Stopped = true;
            }
            return TakeOutput();
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Engine.UrlOpened -= OnUrlOpened;
            Gate.Release();
        }

        void OnUrlOpened(string url) => output.Append("open URL: ").Append(url).Append('\n');

        /// <summary>Runs a step; its failure, and each different exception the game threw meanwhile (that the engine caught and logged),
        /// become "error: ..." lines.</summary>
        void Guard(Action step)
        {
            int before = Engine.Exceptions.Count;
            try { step(); }
            catch (Exception e)
            {
                output.Append("error: ").Append(e is PlayerError ? e.Message : Describe(e)).Append('\n');
            }
            var thrown = Engine.Exceptions.Skip(before).Select(Describe).Distinct().ToList();
            foreach (var m in thrown.Take(3)) output.Append("error: ").Append(m).Append('\n');
            if (thrown.Count > 3) output.Append("error: ").Append(thrown.Count - 3).Append(" more different exceptions (see the log)\n");
        }

        static string Describe(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string where = e.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "";
            where = System.Text.RegularExpressions.Regex.Replace(where, @" in .*[/\\]([^/\\]+):line (\d+)$", " $1:$2");
            return (e.GetType().Name + ": " + e.Message + (where.Length > 0 ? " (" + where + ")" : "")).Replace('\n', ' ').Replace('\r', ' ');
        }

        /// <summary>Frames after a command: two at least (a touch lasts two), then until nothing waits.</summary>
        static void Settle()
        {
            Engine.Frame();
            Engine.Frame();
            Idle();
        }

        /// <summary>Frames until nothing waits, then half a second more (fades driven by Update finish), again if that started something.</summary>
        static void Idle()
        {
            Engine.RunUntilIdle(SettleSeconds);
            Engine.Wait(0.5f);
            if (Engine.Busy) Engine.RunUntilIdle(SettleSeconds);
        }

        sealed class PlayerError : Exception
        {
            public PlayerError(string message) : base(message) { }
        }

        // ---- paths ----

        /// <summary>The active object at PATH ("Root/Child/Row[2]"), from any loaded scene's root.</summary>
        public GameObject Find(string path)
        {
            var segs = path.Split('/').Where(s => s.Length > 0).ToArray();
            if (segs.Length == 0) throw new PlayerError("empty path");
            IEnumerable<GameObject> level = Engine.RootObjects();
            GameObject cur = null;
            for (int i = 0; i < segs.Length; i++)
            {
                string name = segs[i];
                int index = 0;
                int b = name.LastIndexOf('[');
                if (b > 0 && name.EndsWith("]") && int.TryParse(name.Substring(b + 1, name.Length - b - 2), out int n))
                {
                    index = n;
                    name = name.Substring(0, b);
                }
                var match = level.Where(g => g != null && g.activeInHierarchy && g.name == name).Skip(index).FirstOrDefault();
                if (match == null)
                    throw new PlayerError("no such object: " + path + " (no active '" + segs[i] + "'" + (cur == null ? " at the root" : " under " + string.Join("/", segs.Take(i))) + ")");
                cur = match;
                level = Children(cur);
            }
            return cur;
        }

        static IEnumerable<GameObject> Children(GameObject go)
        {
            var t = go.transform;
            for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i).gameObject;
        }

        static string Unquote(string s)
        {
            s = s.Trim();
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        /// <summary>Splits "PATH REST" where PATH may be "quoted with spaces".</summary>
        static string[] SplitFirst(string s)
        {
            s = s.Trim();
            int end;
            if (s.StartsWith("\""))
            {
                end = s.IndexOf('"', 1);
                if (end < 0) throw new PlayerError("unclosed quote");
                return new[] { s.Substring(1, end - 1), s.Substring(end + 1).Trim() };
            }
            end = s.IndexOf(' ');
            if (end < 0) throw new PlayerError("two arguments expected");
            return new[] { s.Substring(0, end), s.Substring(end + 1).Trim() };
        }

        // ---- show ----

        /// <summary>The active objects of the loaded scenes as a tree, two spaces a level, each with what it shows.</summary>
        public string Show()
        {
            var sb = new StringBuilder();
            foreach (var root in Engine.RootObjects())
                if (root != null && root.activeInHierarchy) ShowTree(sb, root, 0);
            return sb.ToString();
        }

        static void ShowTree(StringBuilder sb, GameObject go, int depth)
        {
            sb.Append(' ', depth * 2).Append(go.name).Append(Shows(go)).Append('\n');
            foreach (var child in Children(go))
                if (child.activeSelf && !IdleSound(child)) ShowTree(sb, child, depth + 1);
        }

        /// <summary>A leaf object that only carries a sound source playing nothing (as SoundManager's SE sources): nothing to show.</summary>
        static bool IdleSound(GameObject go) => go.transform.childCount == 0 && go.GetComponent<AudioSource>() is AudioSource a && !a.isPlaying
            && go.GetComponents<Component>().All(c => c is Transform || c is AudioSource);

        static string Shows(GameObject go)
        {
            var sb = new StringBuilder();
            foreach (var c in go.GetComponents<Component>())
            {
                if (c == null || (c is Behaviour b && !b.enabled)) continue;
                switch (c)
                {
                    case Text t: sb.Append(" \"").Append(Short(t.text)).Append('"'); break;
                    case Image i when i.sprite != null: sb.Append(" [").Append(i.sprite.name).Append(']'); break;
                    case SpriteRenderer r when r.sprite != null && r.enabled: sb.Append(" [").Append(r.sprite.name).Append(Tint(r.color)).Append(']'); break;
                    case Button btn: sb.Append(btn.interactable ? " (button)" : " (button disabled)"); break;
                    case Toggle tg: sb.Append(tg.isOn ? " (on)" : " (off)"); break;
                    case InputField f: sb.Append(" (input \"").Append(Short(f.text)).Append("\")"); break;
                    case Camera cam when cam.rect.x != 0 || cam.rect.y != 0 || cam.rect.width != 1 || cam.rect.height != 1:
                        sb.Append(" (viewport ").Append(cam.rect.ToString().Trim('(', ')')).Append(')');
                        break;
                    case AudioSource a when a.isPlaying:
                        sb.Append(" (plays ").Append(a.clip.name).Append(a.mute ? ", muted" : "")
                          .Append(a.volume != 1f ? ", volume " + a.volume.ToString(CultureInfo.InvariantCulture) : "").Append(')');
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>A sprite's tint as a word (none when white), as the player sees the board's colours.</summary>
        static string Tint(Color c) =>
            c.r > .9f && c.g > .9f && c.b > .9f ? "" : c.b > c.r && c.b > c.g ? ", blue" : c.r > c.g + .3f ? ", red" : c.g > c.r + .3f ? ", green" : c.r > .6f && c.g > .6f ? ", yellow" : ", gray";

        static string Short(string s)
        {
            s = (s ?? "").Replace("\r", "").Replace("\n", "\\n");
            return s.Length > 80 ? s.Substring(0, 77) + "..." : s;
        }

        // ---- tap, type, drag ----

        static PointerEventData Pointer(GameObject at)
        {
            var p = at.transform.position;
            var data = new PointerEventData(EventSystem.current) { position = new Vector2(p.x, p.y), pressPosition = new Vector2(p.x, p.y) };
            data.pointerCurrentRaycast = new RaycastResult { gameObject = at };
            return data;
        }

        /// <summary>The object itself or its nearest parent that has a component of interface T (as the event system looks up a handler).</summary>
        static GameObject Handler<T>(GameObject go) where T : class
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponents<Component>().Any(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)))
                    return t.gameObject;
            return null;
        }

        static bool TakesTaps(GameObject go) => go.GetComponents<Component>().Any(c =>
            (c is Button || c is IPointerClickHandler || c is IPointerDownHandler || c is IPointerUpHandler)
            && (!(c is Behaviour b) || b.isActiveAndEnabled));

        static GameObject TapHandler(GameObject go)
        {
            var t = go.transform;
            while (t != null && !TakesTaps(t.gameObject)) t = t.parent;
            return t?.gameObject;
        }

        /// <summary>The object that takes taps whose last press `tap PATH N` keeps down until the next command.</summary>
        GameObject pressed;

        /// <summary>tap PATH [N]: N taps in quick succession (2: a double tap); the finger stays down on the last one
        /// (on the screen until the next touch, on an object that takes taps until the next command), as a double tap and hold.</summary>
        void Taps(string rest)
        {
            int times = 1, sp = rest.LastIndexOf(' ');
            if (sp > 0 && int.TryParse(rest.Substring(sp + 1), out int n) && n > 1 && n < 10) (times, rest) = (n, rest.Substring(0, sp));
            var target = Find(Unquote(rest));
            Engine.Touch(null);  // a finger left down lifts first
            if (Blocked(target)) return;
            for (int i = 1; i < times; i++)
            {
                Tap(target);
                Engine.Frame();
                Engine.Frame();
            }
            if (times == 1) Tap(target);
            else
            {
                pressed = TapHandler(target);
                if (pressed != null) ExecuteEvents.Execute(pressed, Pointer(pressed), ExecuteEvents.pointerDownHandler);
                Engine.Touch(target, true);
            }
        }

        /// <summary>Lifts the finger kept down on an object that takes taps: its pointer up and click.</summary>
        void Lift()
        {
            if (pressed == null) return;
            Engine.Touch(null);
            ExecuteEvents.Execute(pressed, Pointer(pressed), ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(pressed, Pointer(pressed), ExecuteEvents.pointerClickHandler);
            pressed = null;
        }

        /// <summary>A tap on the object or its nearest parent that takes taps: its pointer down/up/click handlers and its Button's
        /// onClick (once); with none up the tree, a screen touch on the object.</summary>
        void Tap(GameObject target, float held = 0f)
        {
            var handler = target.transform;
            while (handler != null && !TakesTaps(handler.gameObject)) handler = handler.parent;
            if (handler == null)
            {
                Engine.Touch(target);
                return;
            }
            var go = handler.gameObject;
            var button = go.GetComponent<Button>();
            var data = Pointer(go);
            data.pointerPress = go;
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
            if (held > 0f) Engine.Wait(held);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
            // a Button that is itself a click handler invokes onClick there (as Unity's does); else it is invoked here
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
            if (button != null && !button.interactable)
                output.Append("(button disabled)\n");
            else if (button != null && !(button is IPointerClickHandler))
                button.onClick.Invoke();
        }

        /// <summary>True, and says so, when a cover takes the touch on go (as Unity's top-most raycast target): an active Graphic, a raycast
        /// target stretched over its parent (anchors 0,0 to 1,1), drawn after go (a later sibling of go or of one of its ancestors).</summary>
        bool Blocked(GameObject go)
        {
            for (var t = go.transform; t.parent != null; t = t.parent)
                for (int i = t.GetSiblingIndex() + 1; i < t.parent.childCount; i++)
                    if (t.parent.GetChild(i).GetComponent<Graphic>() is Graphic g && g.isActiveAndEnabled && g.raycastTarget
                        && g.transform is RectTransform r && r.anchorMin == Vector2.zero && r.anchorMax == Vector2.one)
                    {
                        output.Append("(blocked by ").Append(g.name).Append(")\n");
                        return true;
                    }
            return false;
        }

        static void Type(GameObject target, string text)
        {
            var field = target.GetComponent<InputField>();
            if (field == null) throw new PlayerError("no InputField on " + target.name);
            field.text = Unquote(text);
            field.onEndEdit.Invoke(field.text);
        }

        /// <summary>A drag from source onto target through their drag/drop handlers; with none, a screen drag from one to the other.</summary>
        void Drag(GameObject source, GameObject target)
        {
            if (Blocked(source)) return;
            var dragger = Handler<IBeginDragHandler>(source) ?? Handler<IDragHandler>(source) ?? Handler<IEndDragHandler>(source);
            var dropper = Handler<IDropHandler>(target);
            if (dragger == null && dropper == null)
            {
                // the finger pressed on source (its pointer down), held while moving onto target, lifted there (its pointer up)
                var press = TapHandler(source);
                if (press != null) ExecuteEvents.Execute(press, Pointer(press), ExecuteEvents.pointerDownHandler);
                Engine.Drag(source, target);
                for (int i = 0; i < 3; i++) Engine.Frame();
                if (press != null) ExecuteEvents.Execute(press, Pointer(press), ExecuteEvents.pointerUpHandler);
                return;
            }
            var data = Pointer(source);
            if (dragger != null)
            {
                data.pointerDrag = dragger;
                data.pointerPress = source;
                ExecuteEvents.Execute(source, data, ExecuteEvents.pointerDownHandler);
                ExecuteEvents.Execute(dragger, data, ExecuteEvents.beginDragHandler);
                var to = target.transform.position;
                data.position = new Vector2(to.x, to.y);
                data.pointerCurrentRaycast = new RaycastResult { gameObject = target };
                ExecuteEvents.Execute(dragger, data, ExecuteEvents.dragHandler);
                ExecuteEvents.Execute(source, data, ExecuteEvents.pointerUpHandler);
            }
            else
            {
                var to = target.transform.position;
                data.position = new Vector2(to.x, to.y);
                data.pointerCurrentRaycast = new RaycastResult { gameObject = target };
            }
            if (dropper != null) ExecuteEvents.Execute(dropper, data, ExecuteEvents.dropHandler);
            if (dragger != null)
            {
                ExecuteEvents.Execute(dragger, data, ExecuteEvents.endDragHandler);
            }
        }

        // ---- call, scene ----

        /// <summary>TYPE.METHOD [ARGS]: that public method of the first live component of that type (or a static one).</summary>
        void Call(string rest)
        {
            var words = Words(rest);
            if (words.Count == 0) throw new PlayerError("call TYPE.METHOD [ARGS]");
            string target = words[0];
            int dot = target.LastIndexOf('.');
            if (dot <= 0) throw new PlayerError("call TYPE.METHOD [ARGS]");
            string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
            var args = words.Skip(1).ToArray();
            var type = FindType(typeName) ?? throw new PlayerError("no such type: " + typeName);
            object instance = LiveComponent(type);
            var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .Where(m => m.Name == methodName && !m.IsGenericMethodDefinition).ToList();
            if (methods.Count == 0) throw new PlayerError("no public method " + typeName + "." + methodName);
            foreach (var m in methods.OrderBy(m => m.GetParameters().Length))
            {
                if (!m.IsStatic && instance == null) continue;
                var values = Convert(m.GetParameters(), args);
                if (values == null) continue;
                object result = m.Invoke(m.IsStatic ? null : instance, values);
                if (m.ReturnType != typeof(void) && result != null) output.Append("returned: ").Append(result).Append('\n');
                return;
            }
            throw new PlayerError(instance == null && methods.All(m => !m.IsStatic)
                ? "no live " + typeName
                : "no " + typeName + "." + methodName + " takes (" + string.Join(", ", args) + ")");
        }

        static object[] Convert(ParameterInfo[] ps, string[] args)
        {
            if (args.Length > ps.Length || args.Length < ps.Count(p => !p.IsOptional)) return null;
            var values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                if (i >= args.Length) { values[i] = ps[i].DefaultValue; continue; }
                var t = ps[i].ParameterType;
                string a = args[i];
                try
                {
                    if (t == typeof(string)) values[i] = a;
                    else if (t.IsEnum) values[i] = Enum.Parse(t, a, true);
                    else if (t == typeof(bool)) values[i] = bool.Parse(a);
                    else if (t == typeof(int) || t == typeof(long) || t == typeof(float) || t == typeof(double))
                        values[i] = System.Convert.ChangeType(a, t, CultureInfo.InvariantCulture);
                    else return null;
                }
                catch (FormatException) { return null; }
                catch (ArgumentException) { return null; }
                catch (OverflowException) { return null; }
            }
            return values;
        }

        /// <summary>A type by full or short name: the game's first, then the engine's, then any other loaded assembly's.</summary>
        static System.Type FindType(string name)
        {
            var first = new[] { typeof(MainManager).Assembly, typeof(GameObject).Assembly };
            var assemblies = first.Concat(AppDomain.CurrentDomain.GetAssemblies().Except(first)
                .Where(a => !a.IsDynamic && !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft")));
            foreach (var asm in assemblies)
            {
                System.Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var found = types.FirstOrDefault(t => t.FullName == name || t.FullName.Replace('+', '.') == name)
                    ?? types.FirstOrDefault(t => t.Name == name);
                if (found != null) return found;
            }
            return null;
        }

        static object LiveComponent(System.Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type)) return null;
            foreach (var root in Engine.RootObjects())
            {
                var found = FindIn(root, type);
                if (found != null) return found;
            }
            return null;
        }

        static Component FindIn(GameObject go, System.Type type)
        {
            if (go == null || !go.activeInHierarchy) return null;
            var c = go.GetComponents<Component>().FirstOrDefault(x => x != null && type.IsInstanceOfType(x) && (!(x is Behaviour b) || b.enabled));
            if (c != null) return c;
            foreach (var child in Children(go))
            {
                var f = FindIn(child, type);
                if (f != null) return f;
            }
            return null;
        }

        /// <summary>Words split on spaces; "double quotes" keep spaces.</summary>
        static List<string> Words(string s)
        {
            var list = new List<string>();
            var cur = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in s)
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (ch == ' ' && !quoted)
                {
                    if (any) list.Add(cur.ToString());
                    cur.Clear();
                    any = false;
                }
                else { cur.Append(ch); any = true; }
            }
            if (any) list.Add(cur.ToString());
            return list;
        }

        static void LoadScene(string name)
        {
            var spec = Scenes.SceneList.All.FirstOrDefault(s => s.Name == name || s.BuildIndex.ToString() == name)
                ?? throw new PlayerError("no such scene: " + name + " (scenes: " + string.Join(", ", Scenes.SceneList.All.Select(s => s.Name)) + ")");
            SceneManager.LoadScene(spec.Name);
        }
    }
}
