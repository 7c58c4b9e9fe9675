// Stand-in for the engine's player loop (UnityEngine): messages sent by name through reflection, the
// frame order (Start, Update, coroutines, tweens, LateUpdate, end-of-frame coroutines),
// coroutines and their yield instructions, Time and Application. Engine is the stand-in's own API:
// the player and the tests drive the frames with Engine.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static bool inStep;
        internal static readonly List<Behaviour> updaters = new List<Behaviour>(), lateUpdaters = new List<Behaviour>(), starters = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static Behaviour[] s_buf = new Behaviour[64];
        static Coroutine[] s_cbuf = new Coroutine[16];

        /// <summary>One frame: Time advances; pending Starts; Updates; coroutines waiting on null,
        /// WaitForSeconds or WaitForSecondsRealtime; tweens; LateUpdates; coroutines waiting on
        /// WaitForEndOfFrame; touches cleared; a scene load asked for.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            if (inStep) throw new InvalidOperationException("Engine.Step called inside a frame");
            inStep = true;
            try
            {
                Time.Advance(deltaTime);
                Resources.CompleteRequests();
                RunStarts();
                RunList(updaters, false);
                RunCoroutines(false);
                DG.Tweening.DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
                RunList(lateUpdaters, true);
                RunCoroutines(true);
                Input.s_touches = Array.Empty<Touch>();
            }
            finally { inStep = false; }
            SceneManagement.SceneManager.LoadPending();
        }

        /// <summary>Destroys every GameObject (kept ones too; ScriptableObjects stay, as loaded assets do),
        /// stops coroutines, kills tweens, clears touches and resets Time to 0. Registered scenes stay.</summary>
        public static void Reset()
        {
            inStep = false;
            SceneManagement.SceneManager.s_pending = null;
            GameObject.DestroyScene(true);
            updaters.Clear();
            lateUpdaters.Clear();
            starters.Clear();
            coroutines.Clear();
            DG.Tweening.DOTween.Clear();
            Time.Reset();
            Input.s_touches = Array.Empty<Touch>();
            Resources.s_requests.Clear();
            PlayerPrefs.Forget();
        }

        /// <summary>OnApplicationPause(paused), then OnApplicationFocus(!paused), to every active and
        /// enabled behaviour.</summary>
        public static void SendApplicationPause(bool paused)
        {
            var live = new List<Behaviour>();
            foreach (GameObject go in GameObject.AllLive())
                foreach (Component c in go.components)
                    if (c is Behaviour b && b.live) live.Add(b);
            foreach (Behaviour b in live)
                if (b.live) Send(b, b.M.pause, paused);
            foreach (Behaviour b in live)
                if (b.live) Send(b, b.M.focus, !paused);
        }

        internal static void Register(Behaviour b)
        {
            Messages m = b.M;
            if (m.update != null) updaters.Add(b);
            if (m.lateUpdate != null) lateUpdaters.Add(b);
            if (!b.started && !b.queued && (m.start ?? m.update ?? m.lateUpdate) != null) { b.queued = true; starters.Add(b); }
        }

        internal static void Unregister(Behaviour b)
        {
            if (b.M.update != null) RemoveRef(updaters, b);
            if (b.M.lateUpdate != null) RemoveRef(lateUpdaters, b);
        }

        /// <summary>Removes by reference (a destroyed Object equals every other destroyed one).</summary>
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            for (int i = list.Count - 1; i >= 0; i--)
                if (ReferenceEquals(list[i], item)) { list.RemoveAt(i); return; }
        }

        /// <summary>Calls a message; an exception is logged and the frame goes on, as in the engine.</summary>
        internal static void Send(object target, MethodInfo method, params object[] args)
        {
            if (method == null) return;
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException ?? e); }
        }

        static void RunStarts()
        {
            while (starters.Count > 0)
            {
                Behaviour[] batch = starters.ToArray();
                starters.Clear();
                foreach (Behaviour b in batch)
                {
                    b.queued = false;
                    if (!b.live || b.started) continue;
                    b.started = true;
                    Send(b, b.M.start);
                }
            }
        }

        static void RunList(List<Behaviour> list, bool late)
        {
            int n = list.Count;
            if (s_buf.Length < n) s_buf = new Behaviour[n * 2];
            list.CopyTo(s_buf);
            for (int i = 0; i < n; i++)
            {
                Behaviour b = s_buf[i];
                s_buf[i] = null;
                if (b.live && b.started) Send(b, late ? b.M.lateUpdate : b.M.update);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            int n = coroutines.Count;
            if (s_cbuf.Length < n) s_cbuf = new Coroutine[n * 2];
            coroutines.CopyTo(s_cbuf);
            for (int i = 0; i < n; i++)
            {
                Coroutine c = s_cbuf[i];
                s_cbuf[i] = null;
                if (!c.done && (endOfFrame ? c.wait is WaitForEndOfFrame : c.Ready())) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Runs the coroutine to its next yield.</summary>
        internal static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); c.Finish(); return; }
            if (c.done) return;
            if (more) c.Wait(c.routine.Current);
            else c.Finish();
        }
    }

    /// <summary>The messages a class answers, looked up once per type: the most derived declaration,
    /// public or private.</summary>
    internal sealed class Messages
    {
        internal MethodInfo awake, onEnable, onDisable, start, update, lateUpdate, onDestroy, pause, focus;
        static readonly Dictionary<Type, Messages> s_cache = new Dictionary<Type, Messages>();

        internal static Messages Of(Type t)
        {
            if (!s_cache.TryGetValue(t, out Messages m))
                s_cache[t] = m = new Messages
                {
                    awake = Find(t, "Awake"), onEnable = Find(t, "OnEnable"), onDisable = Find(t, "OnDisable"),
                    start = Find(t, "Start"), update = Find(t, "Update"), lateUpdate = Find(t, "LateUpdate"),
                    onDestroy = Find(t, "OnDestroy"), pause = Find(t, "OnApplicationPause", typeof(bool)),
                    focus = Find(t, "OnApplicationFocus", typeof(bool)),
                };
            return m;
        }

        static MethodInfo Find(Type t, string name, params Type[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; t != null && !Serial.IsBase(t); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, args, null);
                if (m != null) return m;
            }
            return null;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;

        internal Coroutine() { }

        internal void Wait(object instruction)
        {
            wait = instruction;
            frame = Time.frameCount;
            until = instruction is WaitForSeconds w ? Time.s_time + w.seconds
                : instruction is WaitForSecondsRealtime r ? Time.s_unscaled + r.waitTime : 0;
        }

        /// <summary>Resumable in this frame's coroutine pass (never in the frame it yielded).</summary>
        internal bool Ready()
        {
            if (frame >= Time.frameCount || wait is WaitForEndOfFrame) return false;
            if (owner.destroyed || !owner._go.activeInHierarchy) { Finish(); return false; }
            return wait switch
            {
                WaitForSeconds _ => Time.s_time >= until,
                WaitForSecondsRealtime _ => Time.s_unscaled >= until,
                _ => true,
            };
        }

        internal void Finish()
        {
            done = true;
            owner?.routines?.Remove(this);
        }
    }

    /// <summary>Waits in scaled time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Waits in unscaled time.</summary>
    public class WaitForSecondsRealtime
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed class WaitForEndOfFrame { }

    /// <summary>Frame time as Engine.Step advances it (no wall clock).</summary>
    public static class Time
    {
        internal static double s_time, s_unscaled;

        public static float time => (float)s_time;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt;
            s_time += deltaTime;
            s_unscaled += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            s_time = s_unscaled = 0;
            deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>No device here to ask.</summary>
        public static SystemLanguage systemLanguage => SystemLanguage.Unknown;
    }
}
