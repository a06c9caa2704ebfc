// The host: it stands in for the Unity player. It starts the server stand-in, points the game's settings at it,
// loads the first scene through the host's scene table and runs the frame loop; typed commands do what a player's
// clicks and typing would. The tests start the game through this class too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// Each instance sets the engine up from scratch in its constructor and owns the server object
    /// it starts until Dispose. The command methods below all reach the game through reflection
    /// over the live objects the engine reports.
    /// </summary>
    public class Session : IDisposable
    {
        /// <summary>
        /// Created in the constructor and disposed in Dispose; its Url and BundleUrl are what
        /// PointAtServer writes into the game's settings.
        /// </summary>
        public readonly GameServer.Server Server;

        public Session(string scene = "splash", RuntimePlatform platform = RuntimePlatform.WindowsPlayer, string prefsFile = null, string dataFile = null)
        {
            // The engine is reset before any setting is written, so the platform, prefs path and
            // scene hooks set below apply to the state this session starts from.
            Engine.Reset();
            Application.platform = platform;
            WebPage.Serve(typeof(SplashSceneManager).Assembly);
            PlayerPrefs.FilePath = prefsFile;
            Server = new GameServer.Server(dataFile);
            Scenes.Install();
            // PointAtServer reads Server's addresses, so it has to follow the server's creation,
            // and it edits the loaded Persistent object before LoadScene builds the first scene.
            PointAtServer();
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            // As with the scene command, a load is followed by one step of the frame loop.
            Engine.Step();
        }

        // The addresses the game's content names are settings: they are pointed at the stand-in server.
        void PointAtServer()
        {
            // When the resource is missing or is not a GameObject, the as-cast gives null and both
            // lookups below are skipped; the true argument lets inactive children be found.
            var persistent = Resources.Load("Persistent") as GameObject;
            BundleLoader loader = persistent == null ? null : persistent.GetComponentInChildren<BundleLoader>(true);
            // The chained assignment gives all three bundle addresses the same value.
            if (loader != null) loader.liveURL = loader.testURL = loader.fbURL = Server.BundleUrl;
            ServerManager client = persistent == null ? null : persistent.GetComponentInChildren<ServerManager>(true);
            if (client != null) client.serverURL = Server.Url;
        }

        public void Dispose() { Server.Dispose(); }

        // Runs one typed command; false when the session should end.
        public bool Execute(string line)
        {
            // At most two words come back: the command and everything after it, so "call
            // Player.SetGold 50" yields "call" and "Player.SetGold 50".
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            // A blank line is no command and keeps the session running.
            if (words.Length == 0) return true;
            string rest = words.Length > 1 ? words[1].Trim() : "";
            // Any exception from a command is printed as an error line and the session goes on.
            try
            {
                switch (words[0])
                {
                    // Seconds are parsed with the invariant culture, so "0.5" reads the same
                    // whatever the machine's locale.
                    case "wait": Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "call": Call(rest); break;
                    case "set": Set(rest); break;
                    case "show": Console.WriteLine(Describe(Resolve(rest))); break;
                    case "screen": Console.Write(Screen()); break;
                    case "scene": UnityEngine.SceneManagement.SceneManager.LoadScene(rest); Engine.Step(); break;
                    case "key": Key(rest); break;
                    case "background": Background(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "quit": Application.Quit(); break;
                    default: Console.WriteLine("Commands: wait SECONDS | call TARGET.Method [args] | set TARGET.path VALUE | show TARGET.path | screen | scene NAME | key KEY [shift] | background SECONDS | quit"); break;
                }
            }
            catch (Exception e)
            {
                // Reflection wraps an exception thrown inside an invoked member in a
                // TargetInvocationException; the inner one's message is the one worth printing.
                Console.WriteLine("Error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message);
            }
            // The session ends when the engine reports a quit request, whichever command or game
            // code asked for it.
            return !Engine.QuitRequested;
        }

        // A key pressed for one frame and released in the next (a KeyCode name, or a digit for the number row), with
        // Shift held around it when "shift" follows.
        static void Key(string rest)
        {
            string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // A single digit maps to the number row, so "5" becomes Alpha5; other names are parsed
            // case-insensitively, so "escape" gives KeyCode.Escape.
            string name = words[0].Length == 1 && char.IsDigit(words[0][0]) ? "Alpha" + words[0] : words[0];
            Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), name, true), words.Length > 1 && words[1] == "shift");
        }

        // The application sent to the background (the engine's pause and focus messages), that much game time passing,
        // and brought back.
        static void Background(float seconds)
        {
            // The pause is set, game time runs, the pause is cleared, and one more frame is
            // stepped so the game handles the resume inside a frame.
            Engine.SetPaused(true);
            Engine.Run(seconds);
            Engine.SetPaused(false);
            Engine.Step();
        }

        // ---- targets ---------------------------------------------------------------------------------------------

        // TARGET is a component class (its live instance), a static class, or a GameObject path.
        static object Target(string name, out Type type)
        {
            // A class that is not a component gives a null target with its type set; Walk and Call
            // take that null as the cue to look only at static members.
            type = FindType(name);
            if (type != null && typeof(Component).IsAssignableFrom(type))
            {
                // The class's own singleton first (Player.instance is the local player), else its first live instance.
                object singleton = type.GetField("instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
                // The Unity bool test also rejects a destroyed component, so a stale instance
                // field falls through to the search below.
                if (singleton is Component c && c) return c;
                // Components on active objects come first; only when none matches are inactive
                // objects searched.
                object live = Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(type.IsInstanceOfType)
                    ?? Engine.AllObjects().SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(type.IsInstanceOfType);
                return live;
            }
            if (type != null) return null;
            // OrderBy on the negated flag puts active objects first, since false sorts before
            // true; either the full path or the bare object name matches.
            GameObject go = GameObject.Find(name) ?? Engine.AllObjects().OrderBy(g => !g.activeInHierarchy).FirstOrDefault(g => Path(g) == name || g.name == name);
            if (go == null) throw new Exception("no component class or object named " + name);
            type = typeof(GameObject);
            return go;
        }

        static Type FindType(string name)
        {
            // Only the game's and the stubs' assemblies are searched, each first for the bare name
            // and then under UnityEngine, so "Camera" is found as UnityEngine.Camera.
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Game" || a.GetName().Name == "Stubs")
                .Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).FirstOrDefault(t => t != null);
        }

        static string Path(GameObject go)
        {
            var names = new List<string>();
            // Names are inserted at the front while climbing, giving a root-first path such as
            // Canvas/Home/Title.
            for (Transform t = go.transform; t != null; t = t.parent) names.Insert(0, t.gameObject.name);
            return string.Join("/", names);
        }

        // Splits "Target.a.b" where the target itself may be a path with dots in no part but the last ones.
        static object Walk(string expr, out object owner, out MemberInfo member)
        {
            string[] parts = expr.Split('.');
            // The target grows one dotted part at a time while the longer prefix still names an
            // object: for "Panel.2.Text.text", with no class Panel and an object "Panel.2", split
            // stops at 2 and the target is "Panel.2"; a class name as the first part stops it at
            // once.
            int split = 1;
            while (split < parts.Length - 1 && FindType(parts[0]) == null && GameObject.Find(string.Join(".", parts.Take(split + 1))) != null) split++;
            Type type;
            object current = Target(string.Join(".", parts.Take(split)), out type);
            owner = null;
            member = null;
            foreach (string part in parts.Skip(split))
            {
                // On a GameObject a part naming a component class steps into that component; name
                // and activeSelf are kept as the GameObject's own members.
                if (current is GameObject go && !(part == "name" || part == "activeSelf"))
                {
                    Component c = go.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == part);
                    if (c != null) { current = c; type = c.GetType(); continue; }
                }
                // A number picks an element of a list, e.g. the second of two same-named list items.
                if (current is IList items && int.TryParse(part, out int index)) { current = items[index]; type = current?.GetType() ?? typeof(object); continue; }
                // The holder of the last member read is handed back, so Set can write to it; it is
                // null for a static member.
                owner = current;
                Type t = current?.GetType() ?? type;
                // Without an instance only static members can be found on the type.
                BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (current == null ? BindingFlags.Static : BindingFlags.Instance | BindingFlags.Static);
                member = (MemberInfo)t.GetField(part, flags) ?? t.GetProperty(part, flags);
                if (member == null) throw new Exception(current == null ? "no live " + t.Name + " with a static " + part : t.Name + " has no member " + part);
                current = member is FieldInfo f ? f.GetValue(current) : ((PropertyInfo)member).GetValue(current);
                // The declared type is kept so that a null value further along still has a type on
                // which statics can be looked up.
                type = member is FieldInfo ff ? ff.FieldType : ((PropertyInfo)member).PropertyType;
            }
            return current;
        }

        static object Resolve(string expr)
        {
            object owner;
            MemberInfo member;
            return Walk(expr, out owner, out member);
        }

        void Set(string rest)
        {
            // Everything after the first space is the value, spaces included: "set
            // Player.displayName Big Red" sets "Big Red".
            int space = rest.IndexOf(' ');
            string expr = space < 0 ? rest : rest.Substring(0, space);
            string value = space < 0 ? "" : rest.Substring(space + 1);
            object owner;
            MemberInfo member;
            // Walk also reads the member's current value; only the owner and member it reports are
            // used for the write.
            Walk(expr, out owner, out member);
            if (member is FieldInfo f) f.SetValue(owner, Convert(value, f.FieldType));
            else if (member is PropertyInfo p) p.SetValue(owner, Convert(value, p.PropertyType));
            else throw new Exception("nothing to set in " + expr);
        }

        void Call(string rest)
        {
            string[] words = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string expr = words[0];
            // Arguments are split by SplitArgs, so quoted text stays one argument.
            string[] args = words.Length > 1 ? SplitArgs(words[1]) : new string[0];
            // The method is named after the last dot: "Persistent.StartLoading" calls StartLoading
            // on the Persistent target.
            int dot = expr.LastIndexOf('.');
            string methodName = expr.Substring(dot + 1);
            object target = Resolve(expr.Substring(0, dot));
            // A static class resolves to null, so its type is found by name instead.
            Type type = target?.GetType() ?? FindType(expr.Substring(0, dot));
            if (target is GameObject go)
                target = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetMethods().Any(m => m.Name == methodName)) ?? (object)go;
            type = target?.GetType() ?? type;
            // Overloads qualify when they take at least as many parameters as were given and every
            // extra one has a default; the fewest parameters wins, so with one argument M(int) is
            // chosen over M(int, bool b = false).
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(m => m.Name == methodName && m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue))
                .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            if (method == null) throw new Exception(type.Name + " has no public method " + methodName + " taking " + args.Length + " arguments");
            if (!method.IsStatic && target == null) throw new Exception("no live " + type.Name);
            ParameterInfo[] ps = method.GetParameters();
            // Parameters past the given arguments take their declared defaults.
            object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            object result = Engine_Invoke(method.IsStatic ? null : target, method, values);
            // A returned IEnumerator is run as a coroutine on the target, as the engine would run
            // it; any other non-void result is printed.
            if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            else if (method.ReturnType != typeof(void)) Console.WriteLine(Describe(result));
        }

        static object Engine_Invoke(object target, MethodInfo m, object[] args)
        {
            // An exception inside the invoked method is logged through the engine and gives null,
            // so the command reports no error line and a non-void call prints "null".
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Engine.LogException(e.InnerException ?? e); return null; }
        }

        static string[] SplitArgs(string s)
        {
            var list = new List<string>();
            var current = new StringBuilder();
            bool quoted = false;
            foreach (char c in s)
            {
                // Quotes switch quoting on and off and are not kept: 5 "two words" x gives three
                // arguments, 5, two words and x.
                if (c == '"') { quoted = !quoted; continue; }
                if (c == ' ' && !quoted) { if (current.Length > 0) list.Add(current.ToString()); current.Clear(); continue; }
                current.Append(c);
            }
            // A quote left open at the end still adds what it holds, so a lone trailing quote
            // passes an empty string.
            if (current.Length > 0 || quoted) list.Add(current.ToString());
            return list.ToArray();
        }

        static object Convert(string value, Type t)
        {
            // Quotes are stripped here for set, whose value skips SplitArgs: set X.name "a b"
            // stores a b.
            if (t == typeof(string)) return value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\"") ? value.Substring(1, value.Length - 2) : value;
            if (t.IsEnum) return Enum.Parse(t, value, true);
            if (t == typeof(bool)) return bool.Parse(value);
            // Primitives convert with the invariant culture, so "2.5" becomes a float 2.5.
            if (t.IsPrimitive) return System.Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
            // A type with a public implicit conversion from a primitive or a string is built by
            // converting the text to that parameter type first and then applying the operator.
            MethodInfo implicitFrom = t.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && (m.GetParameters()[0].ParameterType.IsPrimitive || m.GetParameters()[0].ParameterType == typeof(string)));
            if (implicitFrom != null) return implicitFrom.Invoke(null, new[] { Convert(value, implicitFrom.GetParameters()[0].ParameterType) });
            // "null" is only recognised after the cases above, so for a string, enum or number
            // parameter it stays the text null or fails to parse.
            if (value == "null") return null;
            // A pointer event from the mouse button's name, e.g. OnPointerClick Right for a right click.
            if (t == typeof(PointerEventData))
                return new PointerEventData(EventSystem.current) { button = (PointerEventData.InputButton)Enum.Parse(typeof(PointerEventData.InputButton), value, true) };
            // An object parameter gets a float when the text parses as one, the text otherwise.
            if (t == typeof(object)) return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float number) ? number : (object)value;
            if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
            {
                Type found;
                object target;
                // Else a TARGET.member path, e.g. CardSpots.spots.0.cards.0 for the first card the collection shows.
                try { target = Target(value, out found); }
                catch (Exception) when (value.Contains('.')) { target = Resolve(value); }
                // A GameObject parameter takes the found component's object; a component parameter
                // takes the found object's component of that type, else the target as found.
                return t == typeof(GameObject) ? ((target as Component)?.gameObject ?? target) : (target as GameObject)?.GetComponent(t) ?? target;
            }
            throw new Exception("can't make a " + t.Name + " from '" + value + "'");
        }

        // ---- printing ------------------------------------------------------------------------------------------

        static string Describe(object value)
        {
            // The Unity bool test makes a destroyed object print as null too.
            if (value == null || (value is UnityEngine.Object o && !o)) return "null";
            if (value is TMPro.TMP_Text tmp) return tmp.text;
            if (value is UnityEngine.UI.Text text) return text.text;
            if (value is UnityEngine.UI.InputField input) return input.text;
            if (value is string s) return s;
            // Dictionaries are tested before other enumerables, and strings before both, because a
            // string is itself enumerable as characters.
            if (value is IDictionary dict) return "{" + string.Join(", ", dict.Keys.Cast<object>().Select(k => Describe(k) + ": " + Describe(dict[k]))) + "}";
            if (value is IEnumerable list) return "[" + string.Join(", ", list.Cast<object>().Select(Describe)) + "]";
            // Formattable values print with the invariant culture, so floats always show a dot.
            if (value is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        // What a renderer would draw: the active objects under the canvas, with their texts and values (the blank
        // objects the serializer's defaults made for unset references only where they hold a text).
        public static string Screen()
        {
            var sb = new StringBuilder();
            // Only active root objects named Canvas are drawn.
            foreach (GameObject root in Engine.Roots().Where(r => r.activeInHierarchy && r.name == "Canvas")) Draw(root, 0, sb);
            return sb.ToString();
        }

        static void Draw(GameObject go, int depth, StringBuilder sb)
        {
            // A placeholder object is drawn only when it or something below it holds a text or
            // input field.
            if (go.placeholder && !go.GetComponentsInChildren<Component>().Any(c => c is TMPro.TMP_Text || c is UnityEngine.UI.Text || c is UnityEngine.UI.InputField)) return;
            var details = new List<string>();
            foreach (Component c in go.GetComponents<Component>())
            {
                // One detail at most per component, in the order the components sit on the object.
                if (c is TMPro.TMP_Text t && !string.IsNullOrEmpty(t.text)) details.Add("\"" + t.text + "\"");
                else if (c is UnityEngine.UI.Text ut && !string.IsNullOrEmpty(ut.text)) details.Add("\"" + ut.text + "\"");
                else if (c is UnityEngine.UI.InputField f) details.Add("[input: \"" + f.text + "\"]");
                else if (c is UnityEngine.UI.Slider sl) details.Add("[slider " + sl.value.ToString(CultureInfo.InvariantCulture) + "/" + sl.maxValue.ToString(CultureInfo.InvariantCulture) + "]");
                else if (c is CanvasGroup cg && cg.alpha < 0.01f) details.Add("(transparent)");
            }
            // Two spaces of indent per level of depth.
            sb.Append(new string(' ', depth * 2)).Append(go.name);
            if (details.Count > 0) sb.Append(' ').Append(string.Join(" ", details));
            sb.AppendLine();
            // Children switched off themselves are left out with their whole subtree.
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Draw(child.gameObject, depth + 1, sb);
        }
    }
}
