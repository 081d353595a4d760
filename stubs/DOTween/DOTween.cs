// Stand-in for DOTween (DG.Tweening): tweens that move their values over the engine stand-in's clock
// (Time.deltaTime, or the unscaled delta for DOVirtual.DelayedCall), with DOTween's default ease
// (OutQuad) and its easing formulas, delays, loops, sequences, callbacks and Kill. A hidden
// DontDestroyOnLoad object updates every tween each frame. As in DOTween's safe mode, a tween whose
// target was destroyed is killed, and an exception in a setter or callback is logged.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only these eleven of DOTween's ease types exist here. DOTween's Ease enum has many more (the
    /// Quad, Cubic, Circ and other variants) and begins with Unset, so the numbers behind these
    /// names differ from DOTween's.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InExpo, OutExpo, OutElastic, InBack, OutBack, OutBounce }

    public abstract class Tween
    {
        const float Epsilon = 1e-5f;
        internal object target;
        internal float duration, delay, elapsedDelay, position, insertAt;
        internal int loops = 1, completedLoops;
        internal Ease ease = Ease.OutQuad;
        internal bool ignoreTimeScale, started, active = true, sequenced, sequenceDone;
        internal TweenCallback onStart, onUpdate, onComplete;

        protected abstract void Startup();
        protected abstract void Apply(float eased);

        internal static void Call(TweenCallback c)
        {
            if (c == null) return;
            try { c(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // One frame of a tween that is not inside a sequence: first the delay, then the loops.
        internal void Update(float dt)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
            }
            Goto(position + dt);
        }

        // Moves to pos in the current loop; past the end it restarts the next loop or completes.
        internal void Goto(float pos)
        {
            Begin();
            bool done = false;
            while (pos >= duration - Epsilon)
            {
                if (duration <= 0f || loops >= 0 && completedLoops + 1 >= loops) { done = true; break; }
                completedLoops++;
                pos = Math.Max(0f, pos - duration);
            }
            position = done ? duration : pos;
            Apply(done ? 1f : EaseManager.Evaluate(ease, position / duration));
            Call(onUpdate);
            if (!done || !active) return;
            Call(onComplete);
            DoKill();
        }

        // Inside a sequence: the time since this tween's place in it; it completes once per pass.
        internal void Seek(float local)
        {
            Begin();
            float full = duration * loops;
            bool end = local >= full - Epsilon;
            completedLoops = end ? loops - 1 : (int)(Math.Max(0f, local) / duration);
            position = end ? duration : Math.Max(0f, local) - completedLoops * duration;
            Apply(end ? 1f : EaseManager.Evaluate(ease, position / duration));
            Call(onUpdate);
            if (end) { sequenceDone = true; Call(onComplete); }
        }

        void Begin()
        {
            if (started) return;
            started = true;
            Startup();
            Call(onStart);
        }

        internal virtual void DoKill() { active = false; }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;
        protected override void Startup() { if (startup != null) startup(); }
        protected override void Apply(float eased) { if (apply != null) apply(eased); }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        float lastPos;
        internal Sequence() { ease = Ease.Linear; }

        internal void Insert(Tween t, float at)
        {
            t.sequenced = true;
            if (t.loops < 0) t.loops = 1;
            t.insertAt = at + t.delay;
            t.delay = 0f;
            items.Add(t);
            duration = Math.Max(duration, t.insertAt + t.duration * t.loops);
        }

        protected override void Startup() { }

        // Runs each nested tween that the sequence's time has reached; a new loop rewinds them.
        protected override void Apply(float eased)
        {
            float pos = eased * duration;
            if (pos < lastPos)
                for (int i = items.Count - 1; i >= 0; i--)
                    if (items[i].started) { items[i].sequenceDone = false; items[i].Seek(0f); }
            lastPos = pos;
            foreach (var t in items)
                if (t.active && !t.sequenceDone && pos >= t.insertAt) t.Seek(pos - t.insertAt);
        }

        internal override void DoKill() { active = false; foreach (var t in items) t.DoKill(); }
    }

    sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime); }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenComponent s_Component;

        internal static T Register<T>(T t) where T : Tween
        {
            if (s_Component == null)
            {
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                Object.DontDestroyOnLoad(go);
                s_Component = go.AddComponent<DOTweenComponent>();
            }
            s_Tweens.Add(t);
            return t;
        }

        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.active || t.sequenced) continue;
                if (t.target is Object && (Object)t.target == null) { t.DoKill(); continue; }
                try { t.Update(t.ignoreTimeScale ? unscaledDeltaTime : deltaTime); }
                catch (Exception e) { Debug.LogException(e); t.DoKill(); }
            }
            s_Tweens.RemoveAll(t => !t.active);
        }

        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return Register(new Tweener
            {
                target = target, duration = duration,
                startup = () => start = getter(),
                apply = e => setter(e == 1f ? endValue : lerp(start, endValue, e))
            });
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, Mathf.LerpUnclamped);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return To(() => v, x => { v = x; setter(x); }, endValue, duration);
        }

        public static Sequence Sequence() { return Register(new Sequence()); }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in s_Tweens.ToArray())
                if (t.active && !t.sequenced && Equals(t.target, targetOrId)) { t.Kill(complete); n++; }
            return n;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Register(new Tweener { duration = delay, onComplete = callback, ignoreTimeScale = ignoreTimeScale });
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return DOTween.To(x => onVirtualUpdate(x), from, to, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>
        /// SetLoops takes no LoopType here, so every new loop restarts from the start value, as
        /// DOTween's default Restart does. DOTween's Yoyo and Incremental loops have no
        /// counterpart.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static Sequence Append(this Sequence s, Tween t) { s.Insert(t, s.duration); return s; }
    }

    public static class TweenExtensions
    {
        // Kill(true) first completes the tween (setting its end value and calling OnComplete).
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active || t.sequenced) return;
            if (complete && t.loops >= 0)
            {
                t.elapsedDelay = t.delay;
                t.completedLoops = t.loops - 1;
                t.Goto(t.duration);
            }
            t.DoKill();
        }

        // Rewind sets the tween back to its start value, its first loop and its delay.
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            // DOTween's Rewind also pauses the tween, but nothing here pauses it, so it waits out
            // its delay again and plays from its start on the next frames. A tween that has not
            // started yet is left as it is.
            if (!t.active || t.sequenced || !t.started) return;
            t.completedLoops = 0;
            if (includeDelay) t.elapsedDelay = 0f;
            t.Goto(0f);
        }

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t.duration <= 0f) return 1f;
            if (!includeLoops || t.loops < 0) return t.position / t.duration;
            return (t.completedLoops * t.duration + t.position) / (t.duration * t.loops);
        }
    }

    // Robert Penner's easing equations as DOTween writes them, on the time fraction t (0..1), with
    // DOTween's default overshoot 1.70158 (Back, and the amplitude of Elastic) and period 0.3.
    static class EaseManager
    {
        const float Overshoot = 1.70158f, Period = 0.3f, HalfPi = Mathf.PI / 2f, TwoPi = Mathf.PI * 2f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Mathf.PI * t) - 1f);
                case Ease.InExpo: return t == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t == 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack: t -= 1f; return t * t * ((Overshoot + 1f) * t + Overshoot) + 1f;
                case Ease.OutElastic:
                    if (t == 0f || t == 1f) return t;
                    float s = Period / TwoPi * (float)Math.Asin(1f / Overshoot);
                    return Overshoot * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * TwoPi / Period) + 1f;
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return -t * (t - 2f);
            }
        }
    }
}
