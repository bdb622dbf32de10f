// Stand-in for DOTween's DOTween static class, ShortcutExtensions (Transform/Material) and the
// DOTweenModuleUI shortcuts (Image, CanvasGroup, RectTransform). Only the shortcuts the game calls.
// Fades change only the alpha (the live colour keeps its rgb); axis shortcuts change only their axis.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Tw.Float(getter, setter, endValue, duration, null);

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Tw.V2(getter, setter, endValue, duration, null);

        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
            => Tw.Alpha(getter, setter, endValue, duration, null);

        public static Sequence Sequence() => new Sequence();
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration)
            => new TweenerCore<Color, Color, ColorOptions>(() => target.color, x => target.color = x, endValue, duration,
                (s, e, t) => new Color(s.r + (e.r - s.r) * t, s.g + (e.g - s.g) * t, s.b + (e.b - s.b) * t, s.a + (e.a - s.a) * t),
                (s, e) => 0, target);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration)
            => Tw.Alpha(() => target.color, x => target.color = x, endValue, duration, target);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOOffset(this Material target, Vector2 endValue, float duration)
            => Tw.V2(() => target.mainTextureOffset, x => target.mainTextureOffset = x, endValue, duration, target);

        /// <summary>
        /// The snapping argument is ignored here, as it is in DOMoveY, DOAnchorPosX and
        /// DOAnchorPosY; in DOTween, true rounds the tweened values to whole numbers.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Tw.V3(() => target.position, x => target.position = x, endValue, duration, target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.position, x => target.position = x, new Vector3(0, endValue, 0), duration,
                (s, e, t) => { var c = target.position; return new Vector3(c.x, s.y + (e.y - s.y) * t, c.z); },
                (s, e) => Math.Abs(e.y - s.y), target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => Tw.V3(() => target.localScale, x => target.localScale = x, endValue, duration, target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
            => new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.localScale, x => target.localScale = x, new Vector3(0, endValue, 0), duration,
                (s, e, t) => { var c = target.localScale; return new Vector3(c.x, s.y + (e.y - s.y) * t, c.z); },
                (s, e) => Math.Abs(e.y - s.y), target);
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
            => Tw.Alpha(() => target.color, x => target.color = x, endValue, duration, target);

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => Tw.Float(() => target.alpha, x => target.alpha = x, endValue, duration, target);

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
            => Tw.Float(() => target.fillAmount, x => target.fillAmount = x, endValue, duration, target);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => new TweenerCore<Vector2, Vector2, VectorOptions>(() => target.anchoredPosition, x => target.anchoredPosition = x, new Vector2(endValue, 0), duration,
                (s, e, t) => new Vector2(s.x + (e.x - s.x) * t, target.anchoredPosition.y),
                (s, e) => Math.Abs(e.x - s.x), target);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => new TweenerCore<Vector2, Vector2, VectorOptions>(() => target.anchoredPosition, x => target.anchoredPosition = x, new Vector2(0, endValue), duration,
                (s, e, t) => new Vector2(target.anchoredPosition.x, s.y + (e.y - s.y) * t),
                (s, e) => Math.Abs(e.y - s.y), target);
    }

    /// <summary>Tween factories shared by the shortcuts.</summary>
    static class Tw
    {
        internal static TweenerCore<float, float, FloatOptions> Float(DOGetter<float> get, DOSetter<float> set, float end, float duration, object target)
            => new TweenerCore<float, float, FloatOptions>(get, set, end, duration, (s, e, t) => s + (e - s) * t, (s, e) => Math.Abs(e - s), target);

        internal static TweenerCore<Vector2, Vector2, VectorOptions> V2(DOGetter<Vector2> get, DOSetter<Vector2> set, Vector2 end, float duration, object target)
            => new TweenerCore<Vector2, Vector2, VectorOptions>(get, set, end, duration,
                (s, e, t) => new Vector2(s.x + (e.x - s.x) * t, s.y + (e.y - s.y) * t),
                (s, e) => (float)Math.Sqrt((e.x - s.x) * (e.x - s.x) + (e.y - s.y) * (e.y - s.y)), target);

        internal static TweenerCore<Vector3, Vector3, VectorOptions> V3(DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration, object target)
            => new TweenerCore<Vector3, Vector3, VectorOptions>(get, set, end, duration,
                (s, e, t) => new Vector3(s.x + (e.x - s.x) * t, s.y + (e.y - s.y) * t, s.z + (e.z - s.z) * t),
                (s, e) => (float)Math.Sqrt((e.x - s.x) * (e.x - s.x) + (e.y - s.y) * (e.y - s.y) + (e.z - s.z) * (e.z - s.z)), target);

        /// <summary>Only the alpha moves; rgb is read live each frame.</summary>
        internal static TweenerCore<Color, Color, ColorOptions> Alpha(DOGetter<Color> get, DOSetter<Color> set, float end, float duration, object target)
            => new TweenerCore<Color, Color, ColorOptions>(get, set, new Color(0, 0, 0, end), duration,
                (s, e, t) => { var c = get(); return new Color(c.r, c.g, c.b, s.a + (e.a - s.a) * t); },
                (s, e) => Math.Abs(e.a - s.a), target);
    }
}
