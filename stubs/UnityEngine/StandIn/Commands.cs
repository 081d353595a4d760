// Stand-in for the Unity engine: the typed commands (a line each) that stand for the player's finger, the
// device's sensors and the app's life: wait, tap (NAME, or NAME#N for the Nth of that name), hold NAME SECONDS,
// touch, drag (from a point or from an object NAME), type (an input field's text, a dropdown's option, a slider's value), show, pause, resume, quit,
// location, gyro, android (KEY VALUE: what an AndroidJava member answers), message OBJECT METHOD [ARG] (what the
// phone's side sends with UnitySendMessage); other stand-ins add theirs with Register. Output goes to standard output (or Output).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static class Commands
    {
        static readonly Dictionary<string, Action<string[]>> s_Commands = new Dictionary<string, Action<string[]>>();
        static readonly Dictionary<Type, PropertyInfo> s_TextProperty = new Dictionary<Type, PropertyInfo>();
        public static TextWriter Output { get; set; }
        // Set by the start: the open HUDs, printed by `show` after the scene.
        public static Func<IEnumerable<string>> OpenHuds { get; set; }
        static TextWriter Out { get { return Output ?? Console.Out; } }

        static Commands()
        {
            Input.Ensure();
            Register("wait", a => Player.RunSeconds(F(a, 0)));
            Register("tap", a => Tap(string.Join(" ", a), 0f));
            Register("hold", a => Tap(string.Join(" ", a.Take(a.Length - 1)), F(a, a.Length - 1)));
            Register("message", a => Message(a[0], a[1], a.Length > 2 ? string.Join(" ", a.Skip(2)) : null));
            Register("touch", a => Stroke(new Vector2(F(a, 0), F(a, 1)), new Vector2(F(a, 0), F(a, 1)), 0f));
            Register("drag", a => Drag(a));
            Register("type", a => Type(a[0], string.Join(" ", a.Skip(1))));
            Register("show", a => Show());
            Register("pause", a => Player.Pause(true));
            Register("resume", a => Player.Pause(false));
            Register("quit", a => Player.Quit());
            Register("location", a => LocationService.SetFix(F(a, 0), F(a, 1)));
            Register("gyro", a => Input.gyro.attitude = new Quaternion(F(a, 0), F(a, 1), F(a, 2), F(a, 3)));
            Register("android", a => AndroidJava.Set(a[0], Value(string.Join(" ", a.Skip(1)))));
        }

        // A device answer as typed: true/false, a whole number, a number, else text.
        static object Value(string v)
        {
            bool b; int i; float f;
            if (bool.TryParse(v, out b)) return b;
            if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
            if (float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
            return v;
        }

        public static void Register(string name, Action<string[]> run) { s_Commands[name] = run; }

        // Runs one line; false (with an error line printed) when it is unknown or fails.
        public static bool Execute(string line)
        {
            var words = Split(line);
            if (words.Count == 0 || words[0].StartsWith("#")) return true;
            Action<string[]> run;
            if (!s_Commands.TryGetValue(words[0], out run)) return Error("unknown command " + words[0]);
            try { s_Failed = false; run(words.Skip(1).ToArray()); return !s_Failed; }
            catch (Exception e) when ((e is IndexOutOfRangeException || e is FormatException) && Own(e)) { return Error("bad arguments: " + line.Trim()); }
            catch (Exception e) { Debug.LogException(e); return Error(words[0] + ": " + e.Message); }
        }

        // Thrown while the command read its words, not by the game.
        static bool Own(Exception e)
        {
            return new System.Diagnostics.StackTrace(e).GetFrames().All(f => f.GetMethod().DeclaringType.FullName.StartsWith("System") || f.GetMethod().DeclaringType.FullName.StartsWith(typeof(Commands).FullName));
        }

        // Set when a command finds nothing to act on.
        static bool s_Failed;
        static bool Error(string message) { Out.WriteLine("error: " + message); s_Failed = true; return false; }
        static float F(string[] a, int i) { return float.Parse(a[i], CultureInfo.InvariantCulture); }

        // Words split at spaces; "double quotes" keep spaces in one word.
        static List<string> Split(string line)
        {
            var words = new List<string>();
            var w = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line ?? "")
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted) { if (any) words.Add(w.ToString()); w.Clear(); any = false; }
                else { w.Append(c); any = true; }
            }
            if (any) words.Add(w.ToString());
            return words;
        }

        // Press, a frame, (moves over the seconds given, a frame each,) release, a frame.
        static void Stroke(Vector2 from, Vector2 to, float seconds)
        {
            Input.Press(0, from);
            Player.RunFrame();
            int n = seconds > 0f ? Mathf.Max(1, Mathf.RoundToInt(seconds / Player.FrameStep)) : 0;
            for (int i = 1; i <= n; i++) { Input.MoveTo(0, Vector2.Lerp(from, to, (float)i / n)); Player.RunFrame(); }
            Input.Release(0);
            Player.RunFrame();
        }

        // A press on the object, released after the seconds given.
        static void Tap(string name, float seconds)
        {
            var go = Target(name);
            if (go == null) return;
            PointerInput.s_Forced[0] = go;
            try { Stroke(ScreenPoint(go), ScreenPoint(go), seconds); }
            finally { PointerInput.s_Forced.Remove(0); }
        }

        // drag X1 Y1 X2 Y2 SECONDS, or drag NAME X2 Y2 SECONDS from the point where the object is seen.
        static void Drag(string[] a)
        {
            float x;
            if (float.TryParse(a[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)) { Stroke(new Vector2(x, F(a, 1)), new Vector2(F(a, 2), F(a, 3)), F(a, 4)); return; }
            var go = Target(string.Join(" ", a.Take(a.Length - 3)));
            if (go != null) Stroke(ScreenPoint(go), new Vector2(F(a, a.Length - 3), F(a, a.Length - 2)), F(a, a.Length - 1));
        }

        // The object a finger acts on; none (reported) when it is not on screen.
        static GameObject Target(string name)
        {
            var go = Find(name);
            if (go == null) Error("no active object " + name);
            return go;
        }

        static void Message(string name, string method, string arg)
        {
            var go = GameObject.Find(name);
            if (go == null) { Error("no active object " + name); return; }
            go.SendMessage(method, arg);
        }

        // A UI element's rect centre on screen; else the centre of the object's collider (or its position) seen by the main camera.
        static Vector2 ScreenPoint(GameObject go)
        {
            Canvas.SyncRoots();
            var rt = go.transform as RectTransform;
            var canvas = go.GetComponentInParent<Canvas>();
            if (rt != null && canvas != null) return RectTransformUtility.WorldToScreenPoint(canvas.rootCanvas.EventCamera, rt.WorldCenter);
            var cam = Camera.main;
            if (cam == null) return new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            var c3 = go.GetComponentInChildren<Collider>();
            var c2 = go.GetComponentInChildren<Collider2D>();
            return cam.WorldToScreenPoint(c3 != null ? c3.bounds.center : c2 != null ? c2.bounds.center : go.transform.position);
        }

        static void Type(string name, string text)
        {
            var go = Find(name);
            var drop = go == null ? null : go.GetComponentsInChildren<Dropdown>().FirstOrDefault();
            var slider = go == null ? null : go.GetComponentsInChildren<Slider>().FirstOrDefault();
            var field = go == null || drop != null || slider != null ? null : go.GetComponentInChildren<InputField>();
            if (slider != null) slider.value = float.Parse(text, CultureInfo.InvariantCulture);
            else if (field != null) { field.text = text; field.onEndEdit.Invoke(text); }
            else if (drop != null)
            {
                int i = drop.options.FindIndex(o => o.text == text);
                drop.value = i >= 0 ? i : int.Parse(text, CultureInfo.InvariantCulture);
            }
            else Error("no input field " + name);
        }

        static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) parts.Insert(0, t.name);
            return string.Join("/", parts);
        }

        // By name or path (a path may start anywhere); interactive objects first, then the newest. NAME#N is the Nth
        // (from 1) of the objects of that name in the order `show` lists them.
        internal static GameObject Find(string name)
        {
            name = name.TrimStart('/');
            int hash = name.LastIndexOf('#'), n;
            Func<GameObject, bool> match = g => g.name == name || PathOf(g) == name || PathOf(g).EndsWith("/" + name);
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n))
            {
                name = name.Substring(0, hash);
                return OnScreen().Select(t => t.gameObject).Where(match).Skip(n - 1).FirstOrDefault();
            }
            return GameObject.s_All.Where(g => !g.m_Destroyed && g.activeInHierarchy && match(g))
                .Reverse().OrderBy(g => Kind(g) == null ? 1 : 0).FirstOrDefault();
        }

        static IEnumerable<Transform> OnScreen()
        {
            return GameObject.s_All.Where(g => !g.m_Destroyed && g.transform.parent == null && g.activeInHierarchy).ToList()
                .SelectMany(root => root.transform.SelfAndDescendants(false));
        }

        static bool On(Component c) { return !c.m_Destroyed && (!(c is Behaviour) || ((Behaviour)c).enabled); }

        // What a finger can do with the object: its control (with its state) or the component taking pointer events.
        static string Kind(GameObject go)
        {
            var s = go.GetComponents<Selectable>().FirstOrDefault(On);
            if (s != null)
            {
                string state = s is Toggle ? (((Toggle)s).isOn ? " on" : " off")
                    : s is Slider ? " " + ((Slider)s).value.ToString("0.##", CultureInfo.InvariantCulture)
                    : s is Dropdown ? " " + ((Dropdown)s).value : "";
                return s.GetType().Name + state + (s.IsInteractable() ? "" : " disabled");
            }
            var h = go.GetComponents<IEventSystemHandler>().OfType<Component>().FirstOrDefault(On);
            return h == null ? null : h.GetType().Name;
        }

        static IEnumerable<string> Texts(GameObject go)
        {
            foreach (var c in go.GetComponents<Component>().Where(On))
            {
                PropertyInfo p;
                var type = c.GetType();
                if (!s_TextProperty.TryGetValue(type, out p))
                    s_TextProperty[type] = p = type.GetProperties().FirstOrDefault(x => x.Name == "text" && x.PropertyType == typeof(string) && x.GetIndexParameters().Length == 0);
                var text = p == null ? null : p.GetValue(c, null) as string;
                if (!string.IsNullOrEmpty(text)) yield return "\"" + text.Replace("\n", "\\n") + "\"";
            }
        }

        // The scene, the open HUDs, then each active object with texts or a control, by path.
        static void Show()
        {
            Out.WriteLine("scene: " + Player.ActiveSceneName);
            if (OpenHuds != null) foreach (var h in OpenHuds()) Out.WriteLine("hud: " + h);
            foreach (var t in OnScreen())
            {
                string kind = Kind(t.gameObject), texts = string.Join(" ", Texts(t.gameObject));
                if (kind != null || texts.Length > 0)
                    Out.WriteLine(PathOf(t.gameObject) + (kind == null ? "" : " [" + kind + "]") + (texts.Length == 0 ? "" : " " + texts));
            }
        }
    }
}
