// Stand-in for the Unity player's frame loop: it sends the MonoBehaviour messages, runs
// coroutines and their waits, and carries out deferred Destroy calls. The player program
// (stubs/Player) and the tests drive it with RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal double m_WaitUntil;
        internal bool m_Done;
        internal Coroutine(MonoBehaviour owner, IEnumerator root) { m_Owner = owner; m_Root = root; m_Stack.Push(root); }
        internal void Stop() { m_Done = true; m_Owner?.m_Coroutines.Remove(this); }
    }

    public static class PlayerLoop
    {
        internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly HashSet<Component> s_Awoken = new HashSet<Component>();
        static readonly HashSet<Component> s_Started = new HashSet<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double at)> s_PendingDestroy = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly object s_Lock = new object();

        static readonly System.Collections.Concurrent.ConcurrentQueue<Action> s_MainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();

        /// <summary>Runs the action on the main thread at the start of the next frame.</summary>
        internal static void Post(Action action) => s_MainThread.Enqueue(action);

        static readonly Queue<Action> s_Events = new Queue<Action>();
        /// <summary>Runs the action in the next frame, as the event system's Update sends the pointer events of the
        /// frame's input: before the other Updates, and what they create or enable gets its Start and Update in the frame after.</summary>
        public static void PostEvent(Action action) => s_Events.Enqueue(action);

        /// <summary>Set by Application.Quit; the player stops after the current frame.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static IEnumerable<GameObject> AllGameObjects() { lock (s_Lock) return s_Objects.ToArray(); }
        internal static void Register(GameObject go) { lock (s_Lock) s_Objects.Add(go); }
        internal static void Unregister(GameObject go) { lock (s_Lock) s_Objects.Remove(go); }

        internal static MethodInfo Find(Type type, string name)
        {
            lock (s_Methods)
            {
                if (!s_Methods.TryGetValue((type, name), out var m))
                {
                    for (var t = type; t != null && m == null; t = t.BaseType)
                        m = t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                    s_Methods[(type, name)] = m;
                }
                return m;
            }
        }

        /// <summary>Sends a message; an exception is logged as Unity does, and the frame goes on.</summary>
        internal static object Invoke(object target, string message, object arg)
        {
            var m = Find(target.GetType(), message);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                var result = m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
                if (result is IEnumerator e && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                    StartCoroutine(mb, e);
                return result;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            return null;
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is Behaviour b) lock (s_Lock) s_Behaviours.Add(b);
            if (c.gameObject.activeInHierarchy) Awaken(c);
        }

        static void Awaken(Component c)
        {
            if (s_Awoken.Add(c)) Invoke(c, "Awake", null);
            if (c is Behaviour b && b.m_Enabled && !c.m_Destroyed && c.gameObject.activeInHierarchy) Invoke(c, "OnEnable", null);
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            foreach (var c in Hierarchy(go).ToArray())
            {
                if (c.m_Destroyed) continue;
                if (active) Awaken(c);
                else
                {
                    if (c is Behaviour b && b.m_Enabled && s_Awoken.Contains(c)) Invoke(c, "OnDisable", null);
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
        }

        static IEnumerable<Component> Hierarchy(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) yield return c;
            foreach (Transform child in go.transform)
                if (child.gameObject.m_ActiveSelf)
                    foreach (var c in Hierarchy(child.gameObject)) yield return c;
        }

        internal static void OnEnabledChanged(Behaviour b, bool enabled)
        {
            if (!b.gameObject.activeInHierarchy) return;
            if (enabled) Awaken(b);
            else Invoke(b, "OnDisable", null);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            lock (s_Lock) s_PendingDestroy.Add((obj, Time.realtimeSinceStartup + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    // as Unity does, the whole tree is disabled before any of it is destroyed
                    if (go.activeInHierarchy) OnActiveChanged(go, false);
                    DestroyTree(go);
                    break;
                // Destroying a Transform does nothing here without any message, while Unity logs
                // an error that it is not allowed.
                case Transform _:
                    break;
                case Component comp:
                    DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                    comp.gameObject.m_Components.Remove(comp);
                    break;
                default:
                    // Other objects, such as ScriptableObjects, get only OnDestroy here, while
                    // Unity sends OnDisable before it.
                    Invoke(obj, "OnDestroy", null);
                    obj.OnDestroyed();
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Transform child in go.transform) DestroyTree(child.gameObject);
            foreach (var c in go.m_Components.ToArray()) DestroyComponent(c, false);
            go.transform.m_Parent?.m_Children.Remove(go.transform);
            go.OnDestroyed();
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.m_Destroyed) return;
            if (active && c is Behaviour b && b.m_Enabled && s_Awoken.Contains(c)) Invoke(c, "OnDisable", null);
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (s_Awoken.Remove(c)) Invoke(c, "OnDestroy", null);
            s_Started.Remove(c);
            lock (s_Lock) if (c is Behaviour beh) s_Behaviours.Remove(beh);
            c.OnDestroyed();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            owner.m_Coroutines.Add(co);
            Step(co);
            if (!co.m_Done) lock (s_Lock) s_Coroutines.Add(co);
            return co;
        }

        /// <summary>Runs a coroutine until it yields a wait that is not over, or ends.</summary>
        static void Step(Coroutine co)
        {
            while (!co.m_Done && co.m_Stack.Count > 0)
            {
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.Stop(); return; }
                if (!moved) { co.m_Stack.Pop(); continue; }
                var y = top.Current;
                switch (y)
                {
                    case CustomYieldInstruction custom:
                        if (!custom.keepWaiting) continue;
                        co.m_Wait = custom; return;
                    case IEnumerator nested:
                        co.m_Stack.Push(nested); continue;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        co.m_Wait = other; return;
                    case AsyncOperation ao:
                        if (ao.isDone) continue;
                        co.m_Wait = ao; return;
                    case WaitForSeconds wfs:
                        // The wait is measured with realtimeSinceStartup, so the time scale is
                        // ignored, unlike Unity's WaitForSeconds, which counts scaled time.
                        co.m_Wait = wfs; co.m_WaitUntil = Time.realtimeSinceStartup + wfs.m_Seconds; return;
                    default:
                        co.m_Wait = y; return;
                }
            }
            co.Stop();
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.m_Wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case CustomYieldInstruction c: return !endOfFrame && !c.keepWaiting;
                case Coroutine other: return !endOfFrame && other.m_Done;
                case AsyncOperation ao: return !endOfFrame && ao.isDone;
                case WaitForSeconds _: return !endOfFrame && Time.realtimeSinceStartup >= co.m_WaitUntil;
                default: return !endOfFrame;
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            Coroutine[] list;
            lock (s_Lock) list = s_Coroutines.ToArray();
            foreach (var co in list)
            {
                if (co.m_Done || co.m_Owner.m_Destroyed || !Ready(co, endOfFrame)) continue;
                co.m_Wait = null;
                Step(co);
            }
            lock (s_Lock) s_Coroutines.RemoveAll(c => c.m_Done || c.m_Owner.m_Destroyed);
        }

        static Behaviour[] LiveBehaviours()
        {
            lock (s_Lock) return s_Behaviours.Where(b => !b.m_Destroyed && b.isActiveAndEnabled).ToArray();
        }

        /// <summary>Sends a message to every active and enabled behaviour that has been awoken.</summary>
        internal static void SendToAll(string message)
        {
            foreach (var b in LiveBehaviours()) if (s_Awoken.Contains(b)) Invoke(b, message, null);
        }

        /// <summary>One frame: pointer events, Start, FixedUpdate (once), Update, coroutines, LateUpdate, end of frame, Destroy.</summary>
        public static void RunFrame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            while (s_MainThread.TryDequeue(out var action))
            {
                try { action(); } catch (Exception ex) { Debug.LogException(ex); }
            }
            var late = new HashSet<Behaviour>();
            if (s_Events.Count > 0)
            {
                var live = LiveBehaviours();
                while (s_Events.Count > 0) s_Events.Dequeue()();
                late.UnionWith(LiveBehaviours().Except(live));
            }
            // Start waits until the behaviour is first active and enabled, as in Unity.
            foreach (var b in LiveBehaviours())
                if (!late.Contains(b) && s_Awoken.Contains(b) && b.isActiveAndEnabled && s_Started.Add(b)) Invoke(b, "Start", null);
            // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
            // per frame to keep its fixed timestep.
            foreach (var b in LiveBehaviours()) if (s_Started.Contains(b) && b.isActiveAndEnabled) Invoke(b, "FixedUpdate", null);
            foreach (var b in LiveBehaviours()) if (!late.Contains(b) && s_Started.Contains(b) && b.isActiveAndEnabled) Invoke(b, "Update", null);
            ResumeCoroutines(false);
            foreach (var b in LiveBehaviours()) if (s_Started.Contains(b) && b.isActiveAndEnabled) Invoke(b, "LateUpdate", null);
            ResumeCoroutines(true);
            (Object obj, double at)[] due;
            lock (s_Lock)
            {
                due = s_PendingDestroy.Where(d => d.at <= Time.realtimeSinceStartup).ToArray();
                s_PendingDestroy.RemoveAll(d => d.at <= Time.realtimeSinceStartup);
            }
            foreach (var d in due) if (!d.obj.m_Destroyed) DestroyNow(d.obj);
        }

        /// <summary>Runs frames (about 60 a second) until the condition holds or the time is up.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f)
        {
            var end = Time.realtimeSinceStartup + timeoutSeconds;
            while (!condition())
            {
                if (Time.realtimeSinceStartup > end) return false;
                RunFrame();
                System.Threading.Thread.Sleep(1000 / 60);
            }
            return true;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) { RunFrame(); System.Threading.Thread.Sleep(1000 / 60); }
        }

        /// <summary>Destroys every object, as a new scene would; for the tests.</summary>
        public static void Reset()
        {
            // Objects marked by DontDestroyOnLoad are destroyed here too, while Unity keeps them
            // across a scene load.
            foreach (var go in AllGameObjects()) if (go.transform.parent == null) DestroyNow(go);
            lock (s_Lock) { s_Coroutines.Clear(); s_PendingDestroy.Clear(); }
            QuitRequested = false;
        }
    }
}
