// Stand-in for DOTween (DG.Tweening): DOTween.To on ints with SetTarget/SetEase/OnComplete; tweens run over their duration on the player loop, then call OnComplete.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // The only ease here, and the default.
    public enum Ease
    {
        OutQuad
    }

    public abstract class Tween
    {
        internal object target;
        internal TweenCallback onComplete;
        internal float duration;
        internal float elapsed;

        // Sets the value for the eased progress 0..1.
        internal abstract void Apply(float progress);
    }

    // Tweens advance once a frame (Player.EachFrame) by the scaled Time.deltaTime.
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            TweenerCore<int, int, NoOptions> tween = new TweenerCore<int, int, NoOptions>(getter(), endValue, setter);
            tween.duration = duration;
            tweens.Add(tween);
            Player.EachFrame(() => Step(tween));
            return tween;
        }

        public static bool IsTweening(object target)
        {
            return tweens.Exists(t => t.target == target);
        }

        // Stops the target's tweens where they are, without completing them.
        public static int Kill(object target)
        {
            return tweens.RemoveAll(t => t.target == target);
        }

        // One frame of the tween; false once it is done, killed or has thrown.
        private static bool Step(Tween tween)
        {
            if (!tweens.Contains(tween))
            {
                return false;
            }
            tween.elapsed += Time.deltaTime;
            bool done = tween.elapsed >= tween.duration;
            float t = done ? 1f : tween.elapsed / tween.duration;
            try
            {
                tween.Apply(t * (2f - t));
            }
            catch
            {
                tweens.Remove(tween);
                throw;
            }
            if (!done)
            {
                return true;
            }
            tweens.Remove(tween);
            if (tween.onComplete != null)
            {
                tween.onComplete();
            }
            return false;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        // OutQuad is the only ease, and tweens have it already.
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    // Only the int tween of DOTween.To exists here.
    public class TweenerCore<T1, T2, TPlugOptions> : Tween where TPlugOptions : struct
    {
        private readonly int startValue;
        private readonly int endValue;
        private readonly DOSetter<int> setter;

        internal TweenerCore(int startValue, int endValue, DOSetter<int> setter)
        {
            this.startValue = startValue;
            this.endValue = endValue;
            this.setter = setter;
        }

        internal override void Apply(float progress)
        {
            this.setter((int)Math.Round(this.startValue + (this.endValue - this.startValue) * progress));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions
    {
    }
}
