// Stand-in for the Unity player loop (the Unity engine is not here): the live objects, the lifecycle messages
// (Awake, OnEnable, Start, Update, OnGUI, OnDisable, OnDestroy, OnLevelWasLoaded), the frame loop with a fixed simulated
// step, coroutines, SendMessage by name, deferred Destroy and scene loading. Messages that throw are logged and the
// frame goes on. The host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameStep = 1f / 30f;
        public static bool QuitRequested;
        // The host's scene table: the scene names in build order, and what builds a scene's roots.
        public static List<string> SceneNames = new List<string>();
        public static Action<string> SceneBuilder;

        internal static bool buildingPrefab;
        static int building;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
        // Stand-ins that move in the frame loop (tweens, MEC) add themselves here once; they run after the coroutines.
        internal static readonly List<Action> frameHooks = new List<Action>();
        static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();
        static string pendingScene;
        internal static string activeScene = "";
        internal static float time, deltaTime, unscaledTime, timeScale = 1f;
        internal static int frameCount;

        public static void Reset()
        {
            foreach (GameObject go in Roots()) DestroyNow(go, true);
            objects.Clear(); behaviours.Clear(); running.Clear(); destroyQueue.Clear(); timedDestroys.Clear(); later.Clear();
            pendingScene = null; activeScene = ""; QuitRequested = false; building = 0; buildingPrefab = false;
            time = deltaTime = unscaledTime = 0f; timeScale = 1f; frameCount = 0;
            ResetHooks?.Invoke();
        }

        // Other stand-ins clear their own static state here.
        internal static event Action ResetHooks;

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
        }

        public static List<GameObject> Roots() { return objects.Where(g => !g.destroyed && g.transform.parentTransform == null).ToList(); }

        public static IEnumerable<GameObject> AllObjects() { return objects.Where(g => !g.destroyed).ToList(); }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToList())
                foreach (GameObject go in Hierarchy(child.gameObject)) yield return go;
        }

        internal static List<T> FindObjects<T>(bool includeInactive)
        {
            var found = new List<T>();
            foreach (GameObject go in objects.ToList())
            {
                if (go.destroyed || !(includeInactive || go.activeInHierarchy)) continue;
                if (go is T g) found.Add(g);
                else found.AddRange(go.GetComponents<T>());
            }
            return found;
        }

        // ---- lifecycle -------------------------------------------------------------------------------------------

        internal static void Reconcile(GameObject root)
        {
            if (building > 0 || root == null || !root.inScene) return;
            foreach (GameObject go in Hierarchy(root).ToList())
                foreach (Component c in go.components.ToList())
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.gameObject == go) ReconcileOne(mb);
        }

        static bool IsLive(GameObject go) { return go.inScene && !go.destroyed && go.activeInHierarchy; }

        static void ReconcileOne(MonoBehaviour mb)
        {
            GameObject go = mb.gameObject;
            if (IsLive(go) && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            bool live = IsLive(go);
            bool on = live && mb.enabled && mb.awoken && !mb.destroyed;
            if (on && !mb.enabledState)
            {
                mb.enabledState = true;
                Call(mb, "OnEnable");
            }
            else if (!on && mb.enabledState)
            {
                mb.enabledState = false;
                Call(mb, "OnDisable");
            }
            if (!live) mb.StopAllCoroutines();
        }

        internal static void MoveIntoScene(GameObject root, bool inScene)
        {
            foreach (GameObject go in Hierarchy(root))
            {
                if (go.inScene == inScene) continue;
                go.inScene = inScene;
                if (!inScene) continue;
                Register(go);
                foreach (Component c in go.components) Register(c);
            }
        }

        // Builds scene roots: nothing wakes until the whole build stands and its serialized fields are filled.
        public static void BuildScene(Action build)
        {
            int first = objects.Count;
            building++;
            List<GameObject> made;
            try
            {
                build();
                made = objects.Skip(first).ToList();
                foreach (GameObject go in made) Serializer.FillDefaults(go);
            }
            finally { building--; }
            if (building == 0)
                foreach (GameObject root in made.Where(g => g.transform.parentTransform == null).ToList()) Reconcile(root);
        }

        // ---- messages ------------------------------------------------------------------------------------------

        internal static MethodInfo FindMessage(Type type, string name, int preferredArgs = 0)
        {
            string key = type.FullName + ":" + name + ":" + preferredArgs;
            MethodInfo found;
            if (messageCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethod).ToList();
                found = candidates.FirstOrDefault(m => m.GetParameters().Length == preferredArgs) ?? candidates.FirstOrDefault();
            }
            messageCache[key] = found;
            return found;
        }

        internal static void Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMessage(mb.GetType(), message);
            if (m != null && m.GetParameters().Length == 0) Invoke(mb, m, null);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (Exception e) { LogException(e); }
            return null;
        }

        internal static void SendMessage(GameObject go, string method, object value, bool hasValue, SendMessageOptions options)
        {
            bool found = false;
            if (go.activeInHierarchy)
                foreach (Component c in go.components.ToList())
                {
                    if (!(c is MonoBehaviour) || c.destroyed) continue;
                    MethodInfo m = FindMessage(c.GetType(), method, hasValue ? 1 : 0);
                    if (m == null) continue;
                    found = true;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length > 1 || (ps.Length == 1 && !hasValue))
                    {
                        Debug.LogError("Failed to call function " + method + " of class " + c.GetType().Name + ": the parameters don't match");
                        continue;
                    }
                    Invoke(c, m, ps.Length == 0 ? null : new[] { value });
                }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        // How a platform stand-in answers the game: the named method of every live component whose class has that
        // name, as the real SDKs answer through SendMessage. True when one was found.
        internal static bool Notify(string className, string method, params object[] args)
        {
            bool found = false;
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (mb.destroyed || mb.GetType().Name != className) continue;
                MethodInfo m = FindMessage(mb.GetType(), method, args.Length);
                if (m == null) continue;
                found = true;
                Invoke(mb, m, m.GetParameters().Length == 0 ? null : args);
            }
            return found;
        }

        // Runs an action in the next frame's hook phase: answers that arrive asynchronously.
        internal static void NextFrame(Action action) { later.Add(action); }

        static readonly List<Action> later = new List<Action>();

        /// <summary>
        /// Unity's Debug.LogException logs the exception itself; this stub prints it through
        /// Debug.LogError as its type, its message and at most four stack lines, leaving out lines
        /// that contain "System." or "InvokeStub_".
        /// </summary>
        public static void LogException(Exception e)
        {
            var frames = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.Contains("System.") && !l.Contains("InvokeStub_")).Take(4);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n  " + string.Join("\n  ", frames));
        }

        // ---- coroutines ----------------------------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            owner.coroutines.Add(c);
            running.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (!more || c.done) { c.Stop(); return; }
            object y = c.routine.Current;
            c.yieldFrame = frameCount;
            c.wait = y;
            if (y is WaitForSeconds ws) c.resumeTime = time + ws.seconds;
            else if (y is IEnumerator nested) c.wait = StartCoroutine(c.owner, nested);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return time >= c.resumeTime;
            if (w is WWW www) return www.isDone;
            if (w is Coroutine other) return other.done;
            return c.yieldFrame < frameCount;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToList())
            {
                if (c.done) continue;
                if (c.owner == null || !IsLive(c.owner.gameObject)) { c.Stop(); continue; }
                if (Ready(c, endOfFrame)) Advance(c);
            }
            running.RemoveAll(c => c.done);
        }

        // ---- destruction ---------------------------------------------------------------------------------------

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj == null) return;
            if (delay > 0f) { timedDestroys.Add(new KeyValuePair<Object, float>(obj, time + delay)); return; }
            if (obj.destroyQueued) return;
            obj.destroyQueued = true;
            destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj) { DestroyNow(obj, false); }

        static void DestroyNow(Object obj, bool quiet)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (!go.inScene && !quiet) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
                List<GameObject> all = Hierarchy(go).ToList();
                foreach (GameObject g in all)
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) Disable(mb, quiet);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToList()) Finish(c, quiet);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                if (c is MonoBehaviour mb) Disable(mb, quiet);
                Finish(c, quiet);
                c.gameObject?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Disable(MonoBehaviour mb, bool quiet)
        {
            if (mb.enabledState)
            {
                mb.enabledState = false;
                if (!quiet) Call(mb, "OnDisable");
            }
            mb.StopAllCoroutines();
        }

        static void Finish(Component c, bool quiet)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && !quiet) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        static void ProcessDestroys()
        {
            foreach (var t in timedDestroys.Where(t => t.Value <= time).ToList())
            {
                timedDestroys.Remove(t);
                QueueDestroy(t.Key, 0f);
            }
            List<Object> queue = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (Object o in queue) DestroyNow(o);
        }

        // ---- frames and scenes ---------------------------------------------------------------------------------

        internal static void RequestScene(string name)
        {
            if (!SceneNames.Contains(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingScene = name;
        }

        static void PerformSceneLoad()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject root in Roots())
                if (!root.dontDestroyOnLoad) DestroyNow(root);
            List<GameObject> survivors = Roots();
            activeScene = name;
            Debug.Log("Loading scene " + name);
            BuildScene(() => SceneBuilder?.Invoke(name));
            int index = SceneNames.IndexOf(name);
            foreach (GameObject root in survivors)
                foreach (GameObject go in Hierarchy(root).ToList())
                    foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                    {
                        if (!mb.enabledState) continue;
                        MethodInfo m = FindMessage(mb.GetType(), "OnLevelWasLoaded", 1);
                        if (m != null) Invoke(mb, m, m.GetParameters().Length == 1 ? new object[] { index } : null);
                    }
        }

        // The player leaving and coming back to the game: OnApplicationPause and OnApplicationFocus to every live behaviour.
        public static void SetPaused(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.Where(b => b.enabledState).ToList())
                foreach (string message in new[] { "OnApplicationPause", "OnApplicationFocus" })
                {
                    MethodInfo m = FindMessage(mb.GetType(), message, 1);
                    if (m != null && m.GetParameters().Length == 1) Invoke(mb, m, new object[] { message == "OnApplicationPause" ? paused : !paused });
                }
        }

        /// <summary>
        /// Each Step calls only Start, Update and OnGUI on behaviours; unlike Unity, this stub
        /// never calls FixedUpdate or LateUpdate. It calls OnGUI once per frame, where Unity may
        /// call it several times for its layout and repaint events.
        /// </summary>
        public static void Step()
        {
            if (pendingScene != null) PerformSceneLoad();
            frameCount++;
            // Every frame lasts exactly FrameStep of game time here, scaled by timeScale, while
            // Unity measures the real length of each frame.
            deltaTime = FrameStep * timeScale;
            time += deltaTime;
            unscaledTime += FrameStep;
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.destroyed && mb.enabledState && !mb.started)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.destroyed && mb.enabledState && mb.started) Call(mb, "Update");
            WWW.WaitForPending();
            ResumeCoroutines(false);
            List<Action> due = later.ToList();
            later.Clear();
            foreach (Action hook in frameHooks.Concat(due).ToList())
            {
                try { hook(); }
                catch (Exception e) { LogException(e); }
            }
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.destroyed && mb.enabledState && mb.started) Call(mb, "OnGUI");
            ResumeCoroutines(true);
            ProcessDestroys();
        }

        // Runs frames until that much unscaled game time has passed (or the game quits).
        public static void Run(float seconds)
        {
            // Frames advance only when the host calls Step or Run, not on a real clock as in
            // Unity. The half-step slack keeps float rounding from adding an extra frame: from
            // zero, Run(1f) at 1/30 s steps stops after 30 frames, since about 0.967 is still
            // below the end of about 0.983 and 1.0 is not.
            float end = unscaledTime + seconds - FrameStep / 2f;
            do Step(); while (unscaledTime < end && !QuitRequested);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object wait;
        internal float resumeTime;
        internal int yieldFrame;

        internal void Stop()
        {
            done = true;
            owner?.coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static class Time
    {
        public static float time { get { return Engine.time; } }
        public static float deltaTime { get { return Engine.deltaTime; } }
        /// <summary>
        /// In this stub, realtimeSinceStartup is simulated time that grows by FrameStep on each
        /// Step whatever timeScale is, while Unity's follows the real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return Engine.unscaledTime; } }
        public static int frameCount { get { return Engine.frameCount; } }
        public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
    }
}
