// Stand-in for the Unity engine: Animator and legacy Animation. Plain: they keep the parameters and the state
// the code sets (Play/CrossFade) and advance its time on the stand-in clock; no controller runs, so triggers
// and bools move no state by themselves. A state's clip is a blank one second long.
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
        internal float m_Start, m_Speed;
        public int shortNameHash { get { return Animator.StringToHash(m_Name ?? ""); } }
        public float length { get { return 1f; } }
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
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        AnimatorStateInfo m_State;
        readonly Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();

        public float speed { get; set; } = 1f;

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
        public void SetTrigger(string name) { m_Params[name] = true; }
        public void ResetTrigger(string name) { m_Params[name] = false; }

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
        public bool IsInTransition(int layerIndex) { return false; }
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
