// Stand-in for DOTween's TweenSettingsExtensions (chained settings) and TweenExtensions (Pause/Play/Kill,
// null-tolerant like DOTween: a null or killed tween is ignored).
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null) t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) { t.ease = ease; t.curve = null; }
            return t;
        }

        public static T SetEase<T>(this T t, UnityEngine.AnimationCurve animCurve) where T : Tween
        {
            if (t != null) t.curve = animCurve;
            return t;
        }

        /// <summary>loops: -1 = forever; 0 counts as 1.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; }
            return t;
        }

        /// <summary>The duration given becomes a speed (units per second).</summary>
        public static T SetSpeedBased<T>(this T t) where T : Tween
        {
            if (t != null && !t.started && !t.nested) t.speedBased = true;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null) t.target = target;
            return t;
        }

        /// <summary>isIndependentUpdate: runs on unscaled time, so it plays at timeScale 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null) t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && !s.started) s.Append(t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && !t.killed) t.paused = true;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && !t.killed) t.paused = false;
            return t;
        }

        /// <summary>complete: jump to the end first (OnComplete runs).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete && !t.TargetDestroyed) t.CompleteNow();
            t.killed = true;
        }
    }
}
