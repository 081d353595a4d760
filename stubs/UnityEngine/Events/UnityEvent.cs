// Stand-in for the Unity engine: UnityEvent and UnityAction. Persistent calls (those a scene declares) run before the
// listeners added in code, and RemoveAllListeners leaves them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] protected readonly List<Delegate> m_Calls = new List<Delegate>();
        // The persistent calls, each given the event's arguments.
        [NonSerialized] internal readonly List<Action<object[]>> m_Persistent = new List<Action<object[]>>();
        protected void Add(Delegate d) { if (d != null) m_Calls.Add(d); }
        protected void Remove(Delegate d) { m_Calls.Remove(d); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        protected void InvokeAll(Action<Delegate> call, params object[] args)
        {
            foreach (var p in m_Persistent.ToArray())
            {
                try { p(args); }
                catch (Exception e) { Debug.LogException(e.InnerException ?? e); }
            }
            foreach (var d in m_Calls.ToArray())
            {
                // As Unity does, a listener whose target object is destroyed is skipped.
                if (d.Target is Object o && o == null) continue;
                try { call(d); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { InvokeAll(d => ((UnityAction)d)()); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { InvokeAll(d => ((UnityAction<T0>)d)(arg0), arg0); }
    }
}
