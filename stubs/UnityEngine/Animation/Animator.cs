// Stand-in for the Unity engine: Animator and legacy Animation. Plain: they keep the parameters and the state
// the code sets (Play/CrossFade) and advance its time on the stand-in clock. An Animator without a controller
// moves no state by its triggers and bools; one with a controller given as data (RuntimeAnimatorController)
// takes its transitions and sends its clips' events. A state's clip is a blank one second long.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    // A controller given as data (the prefab table's Animator {"runtimeAnimatorController": {"states": [...],
    // "transitions": [...]}}); the Animator starts in the first state.
    public class RuntimeAnimatorController : Object
    {
        public State[] states { get; set; } = new State[0];
        public Transition[] transitions { get; set; } = new Transition[0];

        // A state's clip: its length in seconds and its events, each a method sent to the Animator's object, as Unity
        // sends animation events, once the state's normalized time reaches the event's time (once a visit).
        public class State
        {
            public string name { get; set; }
            public float length { get; set; } = 1f;
            public ClipEvent[] events { get; set; } = new ClipEvent[0];
        }
        public class ClipEvent
        {
            public float time { get; set; }
            public string functionName { get; set; }
        }
        // From a state (none: from any other state) to another, once the parameter (a trigger, which it consumes, or a
        // bool) is value and the state's normalized time has reached exitTime; the Animator is in transition for duration
        // seconds, its current state still the one it leaves.
        public class Transition
        {
            public string from { get; set; }
            public string to { get; set; }
            public string parameter { get; set; }
            public bool value { get; set; } = true;
            public float exitTime { get; set; }
            public float duration { get; set; }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_Start, m_Speed, m_Length;
        public int shortNameHash { get { return Animator.StringToHash(m_Name ?? ""); } }
        public float length { get { return m_Length > 0f ? m_Length : 1f; } }
        public float normalizedTime { get { return m_Name == null ? 0f : (Time.time - m_Start) * m_Speed / length; } }
        public bool IsName(string name) { return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name); }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        public AnimationClip clip { get { return m_Clip; } }
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> s_All = new List<Animator>();
        [NonSerialized] readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        [NonSerialized] readonly HashSet<string> m_Triggers = new HashSet<string>();
        AnimatorStateInfo m_State;
        readonly Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();
        [NonSerialized] RuntimeAnimatorController.Transition m_Transition;
        [NonSerialized] float m_TransitionEnd, m_EventsSent;

        static Animator() { StandIn.Player.EndOfFrame += () => { s_All.RemoveAll(a => a.m_Destroyed); foreach (var a in s_All.ToArray()) a.Step(); }; }
        public Animator() { s_All.Add(this); }

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // At the end of each frame, with a controller: the first transition whose conditions hold starts, the state's clip
        // events that fall due are sent, and a transition that has lasted its duration enters its state. An Animator that
        // is not active starts again from the first state with its parameters cleared, as Unity's does when re-enabled.
        void Step()
        {
            var c = runtimeAnimatorController;
            if (c == null || m_Destroyed) return;
            if (!isActiveAndEnabled) { m_State = default(AnimatorStateInfo); m_Transition = null; m_Params.Clear(); m_Triggers.Clear(); return; }
            if (m_State.m_Name == null) Enter(c.states[0]);
            float now = m_State.normalizedTime;
            if (m_Transition == null)
            {
                m_Transition = c.transitions.FirstOrDefault(t => (t.from == null ? t.to != m_State.m_Name : t.from == m_State.m_Name) && now >= t.exitTime
                    && (t.parameter == null || (m_Triggers.Contains(t.parameter) || Equals(Get<object>(t.parameter), true)) == t.value));
                if (m_Transition != null) { m_Triggers.Remove(m_Transition.parameter ?? ""); m_TransitionEnd = Time.time + m_Transition.duration; }
            }
            foreach (var e in c.states.First(s => s.name == m_State.m_Name).events)
                if (e.time > m_EventsSent && e.time <= now) SendMessage(e.functionName);
            m_EventsSent = now;
            if (m_Transition != null && Time.time >= m_TransitionEnd) { Enter(c.states.First(s => s.name == m_Transition.to)); m_Transition = null; }
        }

        void Enter(RuntimeAnimatorController.State state)
        {
            m_State = new AnimatorStateInfo { m_Name = state.name, m_Speed = speed, m_Start = Time.time, m_Length = state.length };
            m_EventsSent = -1f;
        }

        // Unity hashes names with CRC-32.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            return (int)~crc;
        }

        T Get<T>(string n) { object v; return m_Params.TryGetValue(n, out v) ? (T)v : default(T); }
        public void SetBool(string name, bool value) { m_Params[name] = value; }
        public void SetInteger(string name, int value) { m_Params[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetTrigger(string name) { m_Triggers.Add(name); }
        public void ResetTrigger(string name) { m_Triggers.Remove(name); }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            m_State = new AnimatorStateInfo { m_Name = stateName, m_Speed = speed, m_Start = Time.time - normalizedTime / Mathf.Max(speed, 1e-6f) };
        }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTime = 0f) { Play(stateName, layer, normalizedTime); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return m_State; }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (m_State.m_Name == null) return new AnimatorClipInfo[0];
            AnimationClip c;
            if (!m_Clips.TryGetValue(m_State.m_Name, out c)) m_Clips[m_State.m_Name] = c = new AnimationClip { name = m_State.m_Name };
            return new[] { new AnimatorClipInfo { m_Clip = c } };
        }
        public bool IsInTransition(int layerIndex) { return m_Transition != null; }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { return new T[0]; }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight, float bodyWeight = 0f) { }
    }

    public sealed class AnimationState
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float length { get { return clip.length; } }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
    }

    // Legacy Animation: a state the code names is a blank clip of that name.
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        public AnimationState this[string name]
        {
            get
            {
                var s = m_States.FirstOrDefault(x => x.name == name);
                if (s == null) m_States.Add(s = new AnimationState { name = name, clip = new AnimationClip { name = name } });
                return s;
            }
        }
        public IEnumerator GetEnumerator() { return m_States.ToList().GetEnumerator(); }
        public bool Play(string animation) { return this[animation] != null; }
        public AnimationState PlayQueued(string animation) { return this[animation]; }
        public void Stop() { }
    }
}
