// Stand-in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions): the Transform tweens
// that src starts, each with the transform as its target, and DOKill on a target.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.position, x => target.position = x, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = snapping ? Mathf.Round(y) : y; target.localPosition = p; },
                endValue, duration, Mathf.LerpUnclamped);
        }

        // Each Euler angle turns the short way to its end value.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.eulerAngles, x => target.rotation = Quaternion.Euler(x), endValue, duration,
                (a, b, e) => Vector3.LerpUnclamped(a, a + new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z)), e));
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return DOTween.Make(target, () => target.localRotation, x => target.localRotation = x, endValue, duration, Quaternion.SlerpUnclamped);
        }

        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
        {
            // The end rotation is taken from the position at this call, while DOTween works it out
            // when the tween starts, after any delay. This stub also has no axis constraint or up
            // vector parameters.
            return DOTween.Make(target, () => target.rotation, x => target.rotation = x, Quaternion.LookRotation(towards - target.position), duration, Quaternion.SlerpUnclamped);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.localScale, x => target.localScale = x, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.localScale.x, x => { var s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration, Mathf.LerpUnclamped);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.localScale.y, y => { var s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration, Mathf.LerpUnclamped);
        }

        // Shakes move by random offsets within the strength (shrinking with fadeOut) and end where they began.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var origin = Vector3.zero;
            // Vibrato, randomness and snapping are ignored: every frame draws a new random offset,
            // whereas DOTween builds a path of vibrato shakes shaped by randomness.
            return DOTween.Register(new Tweener
            {
                target = target, duration = duration,
                startup = () => origin = target.localPosition,
                apply = e => target.localPosition = e >= 1f ? origin : origin + Random.insideUnitSphere * strength * (fadeOut ? 1f - e : 1f)
            });
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            var origin = Quaternion.identity;
            return DOTween.Register(new Tweener
            {
                target = target, duration = duration,
                startup = () => origin = target.localRotation,
                apply = e =>
                {
                    // Vibrato and randomness are ignored here too, and the offset is drawn anew
                    // each frame.
                    var r = Random.insideUnitSphere * (fadeOut ? 1f - e : 1f);
                    target.localRotation = e >= 1f ? origin : origin * Quaternion.Euler(r.x * strength.x, r.y * strength.y, r.z * strength.z);
                }
            });
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}
