// Stand-in for UnityEngine's player loop and Time (engine core, see README): the host drives frames through EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Time advances only when the host calls EngineLoop.Frame or Run, by FrameStep unscaled
    /// seconds per frame, where Unity's player loop follows the real clock. Each frame runs pending
    /// Start calls, then as many fixed steps as the accumulated scaled time covers, then Update,
    /// coroutine resumes, Invoke callbacks, LateUpdate, OnGUI, end-of-frame coroutines and due
    /// destroys. Message methods are found by reflection on the script's own classes and cached per
    /// type and name.
    /// </summary>
    public static class Time
    {
        internal static double s_Time, s_Unscaled, s_LevelStart, s_FixedTime;
        public static float time => (float)s_Time;
        public static double timeAsDouble => s_Time;
        public static float unscaledTime => (float)s_Unscaled;
        public static double unscaledTimeAsDouble => s_Unscaled;
        /// <summary>
        /// realtimeSinceStartup here is the frame-driven unscaled clock, not real elapsed time as
        /// in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static double realtimeSinceStartupAsDouble => s_Unscaled;
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelStart);
        public static float fixedTime => (float)s_FixedTime;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Unity smooths this over recent frames; here it simply equals deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        /// <summary>
        /// maximumDeltaTime is stored but never applied: Frame neither clamps deltaTime nor caps
        /// the number of fixed steps by it, as Unity does.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; internal set; }
        public static bool inFixedTimeStep { get; internal set; }
        /// <summary>
        /// captureFramerate is stored but never read, whereas Unity advances time by one over its
        /// value each frame when it is set.
        /// </summary>
        public static int captureFramerate { get; set; }
        internal static void Reset()
        {
            s_Time = s_Unscaled = s_LevelStart = s_FixedTime = 0;
            deltaTime = unscaledDeltaTime = 0; timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0; inFixedTimeStep = false;
        }
    }

    public static partial class Physics
    {
        static partial void StepWorld(float dt);
        internal static void RunStep(float dt) => StepWorld(dt);
    }

    public static class EngineLoop
    {
        /// <summary>Unscaled seconds per frame.</summary>
        public static float FrameStep = 0.02f;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Active = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, double time)> s_PendingDestroy = new List<(Object, double)>();
        static readonly List<GameObject> s_PendingRefresh = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
        static int s_Suspend;
        static bool s_InFrame;
        static double s_FixedAcc;
        internal static bool InFrame => s_InFrame;

        class InvokeEntry { public MonoBehaviour owner; public string name; public double time; public float repeat; }

        // ---------- host API ----------
        public static void Reset()
        {
            foreach (var go in s_Objects.ToArray())
            {
                foreach (var c in go.m_Components) c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            s_Objects.Clear(); s_Active.Clear(); s_StartQueue.Clear(); s_Coroutines.Clear(); s_Invokes.Clear();
            s_PendingDestroy.Clear(); s_PendingRefresh.Clear(); s_Suspend = 0; s_InFrame = false; s_FixedAcc = 0;
            Time.Reset(); Input.ClearAll(); PlayerPrefs.ClearCache(); SceneManager.Reset();
        }

        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            go.m_IsAsset = true;
            go.m_SceneHandle = 0;
            return go;
        }

        public static void Run(float seconds)
        {
            double end = Time.s_Unscaled + seconds;
            while (Time.s_Unscaled < end - 1e-7) Frame();
        }

        public static void SendToAll(string message, object arg = null)
        {
            foreach (var mb in s_Active.ToArray()) if (mb.m_On && !mb.m_Destroyed) Call(mb, message, arg, true);
        }

        public static void Frame()
        {
            if (s_InFrame) return;
            s_InFrame = true;
            try
            {
                float dt = FrameStep;
                Time.frameCount++;
                Time.unscaledDeltaTime = dt;
                Time.deltaTime = dt * Time.timeScale;
                Time.s_Unscaled += dt;
                Time.s_Time += Time.deltaTime;

                RunStarts();
                s_FixedAcc += Time.deltaTime;
                float fdt = Time.fixedDeltaTime;
                float frameDelta = Time.deltaTime;
                while (fdt > 0 && s_FixedAcc >= fdt - 1e-6)
                {
                    s_FixedAcc -= fdt;
                    Time.inFixedTimeStep = true;
                    Time.deltaTime = fdt;
                    Time.s_FixedTime += fdt;
                    CallAll("FixedUpdate");
                    Physics.RunStep(fdt);
                    ResumeCoroutines(co => co.m_Wait == Coroutine.Wait.Fixed);
                    Time.inFixedTimeStep = false;
                    Time.deltaTime = frameDelta;
                    RunStarts();
                }
                RunStarts();
                CallAll("Update");
                ResumeCoroutines(ReadyNormal);
                RunInvokes();
                CallAll("LateUpdate");
                // OnGUI is called once per frame with no event here, where Unity calls it for each
                // GUI event, at least for layout and repaint.
                CallAll("OnGUI");
                ResumeCoroutines(co => co.m_Wait == Coroutine.Wait.EndOfFrame);
                RunDestroys();
                SceneManager.ProcessPending();
                Input.EndFrame();
            }
            finally { s_InFrame = false; }
        }

        // ---------- registry ----------
        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
            go.m_SceneHandle = SceneManager.CurrentHandle();
        }
        internal static IEnumerable<GameObject> LiveObjects() => s_Objects.Where(g => !g.m_Destroyed && !g.IsAsset).ToArray();
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in LiveObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_Components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---------- lifecycle ----------
        internal static void Suspend() => s_Suspend++;
        internal static void Resume()
        {
            if (--s_Suspend > 0) return;
            while (s_PendingRefresh.Count > 0)
            {
                var list = s_PendingRefresh.ToArray();
                s_PendingRefresh.Clear();
                foreach (var go in list) Refresh(go);
            }
        }
        internal static void Refresh(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) RefreshOne(mb);
                else if (c is IPlayOnAwake p) Physics.WentLive(p, go.activeInHierarchy && (!(c is Behaviour b) || b.enabled));
            foreach (var ch in go.m_Transform.m_Children.ToArray()) Refresh(ch.gameObject);
        }
        internal static void RefreshOne(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            var go = mb.gameObject;
            bool act = go.activeInHierarchy;
            if (s_Suspend > 0 && act && (!mb.m_Awoken || (mb.m_Enabled && !mb.m_On))) { s_PendingRefresh.Add(go); return; }
            if (act && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake", null, false);
                if (mb.m_Destroyed) return;
                act = go.activeInHierarchy;
            }
            bool on = act && mb.m_Enabled;
            if (on && !mb.m_On)
            {
                mb.m_On = true;
                s_Active.Add(mb);
                if (!mb.m_Started) s_StartQueue.Add(mb);
                Call(mb, "OnEnable", null, false);
            }
            else if (!on && mb.m_On)
            {
                mb.m_On = false;
                s_Active.Remove(mb);
                Call(mb, "OnDisable", null, false);
            }
            if (!go.activeInHierarchy) StopCoroutines(mb, c => true);
        }

        static void RunStarts()
        {
            for (int guard = 0; s_StartQueue.Count > 0 && guard < 100; guard++)
            {
                var batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (var mb in batch)
                    if (!mb.m_Destroyed && mb.m_On && !mb.m_Started) { mb.m_Started = true; Call(mb, "Start", null, false); }
            }
        }

        static void CallAll(string message)
        {
            foreach (var mb in s_Active.ToArray())
                if (mb.m_On && mb.m_Started && !mb.m_Destroyed) Call(mb, message, null, false);
        }

        // ---------- messages ----------
        static readonly HashSet<Type> s_StopTypes = new HashSet<Type> { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(ScriptableObject), typeof(object) };
        static MethodInfo[] Lookup(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var ms)) return ms;
            ms = Array.Empty<MethodInfo>();
            for (var t = type; t != null && !s_StopTypes.Contains(t); t = t.BaseType)
            {
                var found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToArray();
                if (found.Length > 0) { ms = found; break; }
            }
            s_Methods[(type, name)] = ms;
            return ms;
        }
        /// <summary>Calls a message method by name; returns whether the target has one.</summary>
        internal static bool Call(Object target, string name, object arg, bool withArg)
        {
            var ms = Lookup(target.GetType(), name);
            if (ms.Length == 0) return false;
            CallResult(target, ms, arg, withArg);
            return true;
        }
        internal static object CallResult(MonoBehaviour target, string name, object arg) => Invoke(target, Lookup(target.GetType(), name), arg, arg != null);
        static void CallResult(Object target, MethodInfo[] ms, object arg, bool withArg)
        {
            // a message method written as a coroutine (IEnumerator Start, OnTriggerEnter...) runs as one
            if (Invoke(target, ms, arg, withArg) is IEnumerator en && target is MonoBehaviour mb && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                StartCoroutine(mb, en, null);
        }
        static object Invoke(Object target, MethodInfo[] ms, object arg, bool withArg)
        {
            if (ms.Length == 0) return null;
            MethodInfo m = null;
            if (withArg) m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)));
            m ??= ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms[0];
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                args = new[] { arg != null && pt.IsInstanceOfType(arg) ? arg : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_Name = name };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var co in s_Coroutines) if (co.m_Owner == (object)owner && !co.m_Done && match(co)) co.m_Done = true;
        }
        static bool ReadyNormal(Coroutine co)
        {
            if (co.m_StepFrame == Time.frameCount) return false;
            switch (co.m_Wait)
            {
                case Coroutine.Wait.Frame: return true;
                case Coroutine.Wait.Time: return Time.s_Time + 1e-6 >= co.m_Until;
                case Coroutine.Wait.Coroutine: return ((Coroutine)co.m_WaitOn).m_Done;
                case Coroutine.Wait.Async: return ((AsyncOperation)co.m_WaitOn).isDone;
                case Coroutine.Wait.Custom: return !((CustomYieldInstruction)co.m_WaitOn).keepWaiting;
                default: return false;
            }
        }
        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed) { co.m_Done = true; continue; }
                if (ready(co)) Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }
        static void Step(Coroutine co)
        {
            co.m_StepFrame = Time.frameCount;
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
                    continue;
                }
                switch (top.Current)
                {
                    case null: co.m_Wait = Coroutine.Wait.Frame; return;
                    case WaitForSeconds w: co.m_Wait = Coroutine.Wait.Time; co.m_Until = Time.s_Time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: co.m_Wait = Coroutine.Wait.EndOfFrame; return;
                    case WaitForFixedUpdate _: co.m_Wait = Coroutine.Wait.Fixed; return;
                    case Coroutine c:
                        if (c.m_Done) continue;
                        co.m_Wait = Coroutine.Wait.Coroutine; co.m_WaitOn = c; return;
                    case AsyncOperation a: co.m_Wait = Coroutine.Wait.Async; co.m_WaitOn = a; return;
                    case CustomYieldInstruction cy: co.m_Wait = Coroutine.Wait.Custom; co.m_WaitOn = cy; return;
                    case IEnumerator e: co.m_Stack.Push(e); continue;
                    default: co.m_Wait = Coroutine.Wait.Frame; return;
                }
            }
        }

        // ---------- Invoke ----------
        internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float repeat)
            => s_Invokes.Add(new InvokeEntry { owner = owner, name = name, time = Time.s_Time + delay, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string name) => s_Invokes.RemoveAll(e => e.owner == (object)owner && (name == null || e.name == name));
        internal static bool IsInvoking(MonoBehaviour owner, string name) => s_Invokes.Any(e => e.owner == (object)owner && (name == null || e.name == name));
        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e)) continue;
                if (e.owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (e.time > Time.s_Time + 1e-6) continue;
                if (e.repeat > 0) e.time += e.repeat; else s_Invokes.Remove(e);
                if (!Call(e.owner, e.name, null, false))
                    Debug.LogError($"Trying to Invoke method: {e.owner.GetType().Name}.{e.name} couldn't be called.");
            }
        }

        // ---------- destruction ----------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            // Outside a frame a zero delay destroys at once; Unity, and this code inside a frame,
            // defer the destroy to the end of the frame.
            if (!s_InFrame && t <= 0) DestroyNow(obj);
            else s_PendingDestroy.Add((obj, Time.s_Time + t));
        }
        static void RunDestroys()
        {
            var due = s_PendingDestroy.Where(p => p.time <= Time.s_Time + 1e-6).ToArray();
            s_PendingDestroy.RemoveAll(p => p.time <= Time.s_Time + 1e-6);
            foreach (var p in due) DestroyNow(p.obj);
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t:
                    if (t.gameObject != null && t.gameObject.m_Transform == t) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                    t.m_Destroyed = true; break;
                case Component c: DestroyComponent(c); break;
                case ScriptableObject so:
                    Call(so, "OnDisable", null, false); Call(so, "OnDestroy", null, false); so.m_Destroyed = true; break;
                default: obj.m_Destroyed = true; break;
            }
        }
        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                foreach (var g in Subtree(ch.gameObject)) yield return g;
        }
        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed || go.m_Dying) return;
            go.m_Dying = true;
            Refresh(go);
            var all = Subtree(go).ToArray();
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy", null, false);
            foreach (var g in all)
            {
                foreach (var c in g.m_Components) { c.m_Destroyed = true; if (c is MonoBehaviour mb) Forget(mb); }
                g.m_Destroyed = true;
            }
            var p = go.m_Transform.m_Parent;
            if (p != null) p.m_Children.Remove(go.m_Transform);
            s_Objects.RemoveAll(g => g.m_Destroyed);
        }
        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_On) { mb.m_On = false; s_Active.Remove(mb); Call(mb, "OnDisable", null, false); }
                if (mb.m_Awoken) Call(mb, "OnDestroy", null, false);
                Forget(mb);
            }
            c.gameObject?.m_Components.Remove(c);
            c.m_Destroyed = true;
        }
        static void Forget(MonoBehaviour mb)
        {
            mb.m_On = false;
            s_Active.Remove(mb);
            s_StartQueue.Remove(mb);
            StopCoroutines(mb, c => true);
            s_Invokes.RemoveAll(e => e.owner == (object)mb);
        }
    }
}
