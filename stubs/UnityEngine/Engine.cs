// Stands in for Unity's engine core: the player loop (frames, clock, messages, schedules) for the host and other stand-ins.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Engine
    {
        public static float DeltaTime = 1f / 30f;

        internal static double time, unscaledTime;
        internal static int frameCount;
        internal static float timeScale = 1f;
        internal static bool inFrame, endPhase;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly List<Task> tracked = new List<Task>();
        static readonly HashSet<Task> slow = new HashSet<Task>();
        static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int pendingScene = -1;

        class Invocation { public MonoBehaviour target; public string method; public double at; public float repeat; }

        public static IEnumerable<GameObject> AllObjects => objects.Where(o => !o.destroyed_ && o.inScene).ToArray();

        public static void Frame()
        {
            WaitForTracked();
            frameCount++;
            // The clocks move by the fixed DeltaTime each frame, not by wall time as in Unity. At
            // the default 1/30 and timeScale 1, 30 frames advance time by one second.
            time += DeltaTime * timeScale;
            unscaledTime += DeltaTime;
            inFrame = true;
            try
            {
                foreach (var c in components.ToArray())
                    if (!c.started_ && c.on_ && !c.destroyed_)
                    {
                        c.started_ = true;
                        if (Send(c, "Start") is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
                    }
                foreach (var i in invokes.ToArray())
                {
                    if (i.target.destroyed_) { invokes.Remove(i); continue; }
                    if (time < i.at - 1e-6 || !invokes.Contains(i)) continue;
                    if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
                    var m = Method(i.target.GetType(), i.method, 0);
                    if (m == null) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
                    else Call(i.target, m, null);
                }
                // Coroutines step here, before Update, unlike Unity, where yield-null and
                // WaitForSeconds coroutines resume after Update.
                StepRoutines();
                foreach (var c in components.ToArray()) if (c.started_ && c.on_ && !c.destroyed_) Send(c, "Update");
                // FixedUpdate is sent once per frame, after Update, unlike Unity, which runs it on
                // a fixed timestep before Update, zero or more times per frame.
                foreach (var c in components.ToArray()) if (c.started_ && c.on_ && !c.destroyed_) Send(c, "FixedUpdate");
                for (int n = posted.Count; n > 0 && posted.TryDequeue(out Action a); n--)
                    try { a(); } catch (Exception ex) { Debug.LogException(ex); }
                endPhase = true;
                StepRoutines();
                endPhase = false;
                while (toDestroy.Count > 0)
                {
                    var o = toDestroy[0];
                    toDestroy.RemoveAt(0);
                    DestroyNow(o);
                }
                if (pendingScene >= 0) { int s = pendingScene; pendingScene = -1; BuildScene(s); }
            }
            finally { inFrame = endPhase = false; }
        }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Frame(); }

        public static void RunSeconds(float seconds)
        {
            double end = time + seconds;
            while (time < end - 1e-6) Frame();
        }

        public static void RunUntilIdle(int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && Pending(); i++) Frame();
        }

        public static void Post(Action a) => posted.Enqueue(a);

        public static void Track(Task t) { lock (tracked) tracked.Add(t); }

        public static void RegisterScene(int index, string name, Action build) => scenes[index] = new KeyValuePair<string, Action>(name, build);

        public static void Reset()
        {
            // OnDisable/OnDestroy may make new objects (a singleton's) while others go: destroy those too.
            while (objects.Find(o => o.transform.parent == null) is GameObject root) DestroyNow(root);
            objects.Clear(); components.Clear(); routines.Clear(); invokes.Clear(); toDestroy.Clear();
            while (posted.TryDequeue(out _)) { }
            lock (tracked) { tracked.Clear(); slow.Clear(); }
            time = unscaledTime = 0; frameCount = 0; timeScale = 1f; DeltaTime = 1f / 30f;
            pendingScene = -1;
            Resources.cache.Clear();
            PlayerPrefs.Clear();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        public static void Shutdown() => PlayerPrefs.Save();

        public static void SendApplicationPause(bool paused)
        {
            foreach (var c in components.ToArray()) if (c.awoken_ && !c.destroyed_) Send(c, "OnApplicationPause", paused);
        }

        static bool Pending()
        {
            lock (tracked) if (tracked.Any(t => !t.IsCompleted)) return true;
            return !posted.IsEmpty || invokes.Count > 0 || toDestroy.Count > 0 || pendingScene >= 0
                || routines.Any(r => !r.done) || components.Any(c => !c.started_ && c.on_ && !c.destroyed_);
        }

        // Outside I/O in flight: wait (bounded) for it before the clock moves, so engine timers don't race the wall clock.
        static void WaitForTracked()
        {
            Task[] live;
            lock (tracked)
            {
                tracked.RemoveAll(t => t.IsCompleted);
                live = tracked.Where(t => !slow.Contains(t)).ToArray();
            }
            if (live.Length == 0 || !posted.IsEmpty) return;
            if (Task.WaitAny(live, 5000) < 0) lock (tracked) foreach (var t in live) slow.Add(t);
        }

        static void StepRoutines()
        {
            foreach (var r in routines.ToArray())
            {
                if (r.done) continue;
                if (r.owner.destroyed_) { r.done = true; continue; }
                if (r.Ready()) r.Step();
            }
            routines.RemoveAll(r => r.done);
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay, float repeat) =>
            invokes.Add(new Invocation { target = target, method = method, at = time + delay, repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour target, string method) =>
            invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));

        internal static bool IsInvoking(MonoBehaviour target, string method) =>
            invokes.Any(i => i.target == (object)target && (method == null || i.method == method));

        // Messages: found by name on any access level, declared on the class or a base class.
        internal static MethodInfo Method(Type t, string name, int args)
        {
            lock (methods)
            {
                if (methods.TryGetValue((t, name + args), out var found)) return found;
                MethodInfo m = null;
                for (Type b = t; b != null && m == null; b = b.BaseType)
                    m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
                return methods[(t, name + args)] = m;
            }
        }

        internal static object Send(Component c, string message, params object[] args)
        {
            var m = Method(c.GetType(), message, args.Length);
            return m == null ? null : Call(c, m, args.Length == 0 ? null : args);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            catch (Exception ex) { Debug.LogException(ex); }
            return null;
        }

        internal static void Destroy(Object o)
        {
            if (o is null || o.destroyed_ || toDestroy.Contains(o)) return;
            toDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed_) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) GameObject.Deactivate(go);
                var all = go.GetComponentsInChildren<Component>(true);
                foreach (var c in all) if (c.awoken_ && !c.destroyed_) Send(c, "OnDestroy");
                foreach (var c in all) Forget(c);
                foreach (var t in go.GetComponentsInChildren<Transform>(true)) { t.gameObject.destroyed_ = true; objects.Remove(t.gameObject); }
                go.transform.Unlink();
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c.on_) { c.on_ = false; Send(c, "OnDisable"); }
                if (c.awoken_) Send(c, "OnDestroy");
                Forget(c);
                c.gameObject.components.Remove(c);
            }
            else if (!(o is Transform)) o.destroyed_ = true;
        }

        static void Forget(Component c)
        {
            c.destroyed_ = true;
            c.on_ = false;
            components.Remove(c);
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); CancelInvoke(mb, null); }
        }

        internal static void LoadScene(int index)
        {
            if (!scenes.ContainsKey(index)) { Debug.LogError("Scene " + index + " couldn't be loaded: not registered."); return; }
            if (inFrame) pendingScene = index; else BuildScene(index);
        }

        // Unload every scene object (not DontDestroyOnLoad ones), then build the scene.
        static void BuildScene(int index)
        {
            foreach (var o in objects.ToArray())
                if (!o.destroyed_ && o.inScene && o.transform.parent == null && !o.dontDestroy) DestroyNow(o);
            scenes[index].Value();
        }

        internal static int SceneIndex(string name) => scenes.Where(s => s.Value.Key == name).Select(s => s.Key).DefaultIfEmpty(-1).First();
    }
}
