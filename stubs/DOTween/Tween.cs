// Stand-in for DOTween's tween classes (Tween, Tweener, TweenerCore, Sequence) and the option/delegate
// types their signatures name. Timing: see TweenRunner.cs.
using System.Collections.Generic;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This stub defines only four eases, while DOTween's Ease enum has many more.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal float duration, delay, elapsed;
        internal int loops = 1, createdFrame;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal bool unscaled, speedBased, paused, killed, started, complete, nested;
        internal object target;
        internal TweenCallback onStart, onComplete;

        internal Tween()
        {
            createdFrame = Time.frameCount;
            TweenRunner.Add(this);
        }

        internal virtual void Startup() { }
        internal abstract void Render(float p);

        internal bool TargetDestroyed => target is Object o && o == null;

        internal float Eval(float p)
        {
            if (curve != null) return curve.Evaluate(p);
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.InQuad: return p * p;
                case Ease.InOutQuad: return p < 0.5f ? 2 * p * p : -1 + (4 - 2 * p) * p;
                default: return -p * (p - 2);
            }
        }

        void StartOnce()
        {
            if (started) return;
            started = true;
            Startup();
            onStart?.Invoke();
        }

        /// <summary>Moves to time t since the tween's start (after its delay): loops, ease, callbacks.</summary>
        internal void Goto(float t)
        {
            if (t < 0 || complete || killed) return;
            StartOnce();
            if (killed) return;
            bool done;
            int loop;
            float p;
            if (duration <= 0)
            {
                done = true; loop = System.Math.Max(loops, 1) - 1; p = 1;
            }
            else
            {
                loop = (int)(t / duration);
                done = loops >= 0 && loop >= loops;
                if (done) { loop = loops - 1; p = 1; }
                else p = (t - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            Render(p);
            if (done) Finish();
        }

        /// <summary>Jumps to the end (Kill(true)).</summary>
        internal void CompleteNow()
        {
            if (complete) return;
            StartOnce();
            int last = System.Math.Max(loops, 1) - 1;
            Render(loopType == LoopType.Yoyo && last % 2 == 1 ? 0 : 1);
            Finish();
        }

        void Finish()
        {
            complete = true;
            onComplete?.Invoke();
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();

        internal Sequence() { ease = Ease.Linear; }

        internal void Append(Tween t)
        {
            if (t == null) return;
            t.nested = true;
            t.speedBased = false;   // DOTween: speed-based tweens nested in a Sequence run by duration
            if (t.loops < 0) t.loops = 1;
            float at = duration + t.delay;
            items.Add((at, t));
            duration = at + t.duration * t.loops;
        }

        /// <summary>
        /// The Sequence passes its own p to its items without easing it, so an ease or curve set on
        /// a Sequence has no effect in this stub, unlike DOTween, which eases the whole Sequence
        /// timeline.
        /// </summary>
        internal override void Render(float p)
        {
            foreach (var (at, t) in items)
                if (!t.TargetDestroyed) t.Goto(p * duration - at);
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly T2 endValue;
        readonly System.Func<T2, T2, float, T2> lerp;
        readonly System.Func<T2, T2, float> distance;
        T2 startValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
            System.Func<T2, T2, float, T2> lerp, System.Func<T2, T2, float> distance, object target)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.distance = distance;
            this.target = target;
        }

        internal override void Startup()
        {
            startValue = (T2)(object)getter();
            // Speed-based: the duration given is units per second.
            if (speedBased) duration = duration > 0 ? distance(startValue, endValue) / duration : 0;
        }

        internal override void Render(float p)
        {
            setter((T1)(object)lerp(startValue, endValue, Eval(p)));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions { }
    public struct ColorOptions : IPlugOptions { }
    public struct FloatOptions : IPlugOptions { }
    public struct VectorOptions : IPlugOptions { }
}
