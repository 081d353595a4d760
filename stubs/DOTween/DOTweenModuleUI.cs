// Stand-in for DOTween's UI module (DOTweenModuleUI): the CanvasGroup, Graphic, Image and
// RectTransform tweens that src starts, each with the component as its target.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.alpha, x => target.alpha = x, endValue, duration, Mathf.LerpUnclamped);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.color.a, x => { var c = target.color; c.a = x; target.color = c; }, endValue, duration, Mathf.LerpUnclamped);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Make(target, () => target.color, x => target.color = x, endValue, duration, LerpColor);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            // DOTween's DOFillAmount clamps the end value to 0..1. This one passes it on
            // unclamped, so an end value above 1 or below 0 reaches the image as given.
            return DOTween.Make(target, () => target.fillAmount, x => target.fillAmount = x, endValue, duration, Mathf.LerpUnclamped);
        }

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, () => target.anchoredPosition3D, x => target.anchoredPosition3D = x, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, Mathf.LerpUnclamped);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Make(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, Mathf.LerpUnclamped);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, () => target.sizeDelta, x => target.sizeDelta = snapping ? new Vector2(Mathf.Round(x.x), Mathf.Round(x.y)) : x,
                endValue, duration, Vector2.LerpUnclamped);
        }
    }
}
