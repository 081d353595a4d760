// Stand-in for the Unity engine: the MonoBehaviour lifecycle (Awake, OnEnable, Start, OnDisable, OnDestroy) and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal class BehaviourState
    {
        public bool awoken, enabledCalled, started;
        public Action update, lateUpdate, fixedUpdate;
    }

    public static class Lifecycle
    {
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<MonoBehaviour, BehaviourState> s_State = new Dictionary<MonoBehaviour, BehaviourState>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // The most derived method of that name, as the engine calls it.
        internal static MethodInfo FindMethod(Type type, string name, int maxParams = 0)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_Methods.TryGetValue(type, out byName)) s_Methods[type] = byName = new Dictionary<string, MethodInfo>();
            string key = name + "/" + maxParams;
            MethodInfo m;
            if (byName.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= maxParams && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            byName[key] = m;
            return m;
        }

        internal static BehaviourState State(MonoBehaviour b)
        {
            BehaviourState s;
            if (!s_State.TryGetValue(b, out s))
            {
                s_State[b] = s = new BehaviourState();
                s.update = MakeAction(b, "Update");
                s.lateUpdate = MakeAction(b, "LateUpdate");
                s.fixedUpdate = MakeAction(b, "FixedUpdate");
            }
            return s;
        }

        static Action MakeAction(MonoBehaviour b, string name)
        {
            var m = FindMethod(b.GetType(), name);
            if (m == null || m.ReturnType != typeof(void) || m.GetParameters().Length != 0) return null;
            return (Action)Delegate.CreateDelegate(typeof(Action), b, m);
        }

        internal static void Call(MonoBehaviour b, string name, params object[] args)
        {
            var m = FindMethod(b.GetType(), name, args.Length);
            if (m == null) return;
            Invoke(b, m, m.GetParameters().Length == 0 ? null : args);
        }

        internal static void CallOn(object target, string name)
        {
            var m = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m != null) Invoke(target, m, null);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void Run(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Added(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null) return;
            s_Behaviours.Add(b);
            State(b);
            if (!c.gameObject.activeInHierarchy) return;
            Wake(b);
        }

        static void Wake(MonoBehaviour b)
        {
            var s = State(b);
            if (!s.awoken) { s.awoken = true; Call(b, "Awake"); }
            if (!b.m_Destroyed && b.enabled && !s.enabledCalled && b.gameObject.activeInHierarchy) { s.enabledCalled = true; Call(b, "OnEnable"); }
        }

        static IEnumerable<GameObject> ActiveSubtree(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.m_Children.ToArray())
                if (c.m_GameObject.m_ActiveSelf)
                    foreach (var g in ActiveSubtree(c.m_GameObject)) yield return g;
        }

        internal static void Activate(GameObject go)
        {
            foreach (var g in ActiveSubtree(go).ToList())
                foreach (var b in g.m_Components.OfType<MonoBehaviour>().ToArray())
                    if (!b.m_Destroyed && g.activeInHierarchy) Wake(b);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var g in ActiveSubtree(go).ToList())
                foreach (var b in g.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    var s = State(b);
                    if (s.enabledCalled) { s.enabledCalled = false; Call(b, "OnDisable"); }
                    b.StopAllCoroutines();
                }
        }

        internal static void EnabledChanged(Behaviour c)
        {
            var b = c as MonoBehaviour;
            if (b == null) return;
            var s = State(b);
            // Enabling a behaviour that has not yet awoken runs its Awake here whether or not its
            // object is active in the hierarchy, though OnEnable still waits for activity; Unity
            // runs Awake only once the object is active.
            if (b.enabled) Wake(b);
            else if (s.enabledCalled) { s.enabledCalled = false; Call(b, "OnDisable"); }
        }

        internal static void Destroyed(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null) return;
            var s = State(b);
            if (s.enabledCalled) { s.enabledCalled = false; Call(b, "OnDisable"); }
            if (s.awoken) Call(b, "OnDestroy");
            b.StopAllCoroutines();
            b.m_Invokes.Clear();
            s_Behaviours.Remove(b);
            s_State.Remove(b);
        }

        internal static void Register(MonoBehaviour b) { if (!s_State.ContainsKey(b)) { s_Behaviours.Add(b); State(b); } }

        // Each live behaviour, in creation order, for the frame's phases.
        internal static MonoBehaviour[] Snapshot() { return s_Behaviours.ToArray(); }

        // Sends a message such as OnApplicationPause to every behaviour.
        public static void SendToAll(string method, params object[] args)
        {
            foreach (var b in Snapshot())
                if (!b.m_Destroyed) Call(b, method, args);
        }
    }

    internal static class Messages
    {
        internal static void Send(GameObject go, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in go.m_Components.OfType<MonoBehaviour>().ToArray())
            {
                var m = Lifecycle.FindMethod(c.GetType(), methodName, 1);
                if (m == null) continue;
                received = true;
                Lifecycle.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    internal sealed class Invocation
    {
        public readonly string method;
        public float time;
        public readonly float repeat;
        public Invocation(string method, float time, float repeat) { this.method = method; this.time = time; this.repeat = repeat; }
    }
}
