// Stand-in for DOTween's Tween, Tweener, Sequence and their settings: eased, killable, completing once.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>A running animation: runs OnComplete once when it ends, never when killed.</summary>
    public abstract class Tween
    {
        internal object target;
        internal bool alive = true, independent;
        internal TweenCallback onComplete;

        // A tween dies with its target when that is destroyed (Unity's null equality).
        internal bool Gone => target is UnityEngine.Object o && o == null;

        // Advances by dt; false once the tween is over.
        internal abstract bool Step(float dt);

        internal bool Complete()
        {
            alive = false;
            onComplete?.Invoke();
            return false;
        }

        public void Kill(bool complete = false)
        {
            if (alive && complete)
            {
                Step(float.PositiveInfinity);
            }
            alive = false;
        }
    }

    /// <summary>A tween of one value from its start, read when it starts, to its end.</summary>
    public sealed class Tweener : Tween
    {
        internal float duration, elapsed;
        internal bool started;
        internal Ease ease;
        internal Action begin;
        internal Action<float> set;

        internal override bool Step(float dt)
        {
            if (!alive || Gone)
            {
                return alive = false;
            }
            if (!started)
            {
                started = true;
                begin?.Invoke();
            }
            elapsed += dt;
            float t = duration > 0 ? Math.Min(elapsed / duration, 1f) : 1f, u = 1 - t;
            set?.Invoke(t >= 1 ? 1 : ease == Ease.OutCubic ? 1 - u * u * u : ease == Ease.InBack ? t * t * (2.70158f * t - 1.70158f) : 1 - u * u);
            return t < 1 || Complete();
        }
    }

    /// <summary>Tweens run alongside; it completes when all of them are done.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<Tween> parts = new List<Tween>();

        public Sequence Join(Tween t)
        {
            DOTween.tweens.Remove(t);
            parts.Add(t);
            return this;
        }

        internal override bool Step(float dt)
        {
            foreach (Tween p in parts.ToArray())
            {
                if (!alive || p.Gone)
                {
                    return alive = false;
                }
                if (!p.Step(dt))
                {
                    parts.Remove(p);
                }
            }
            return alive && (parts.Count > 0 || Complete());
        }
    }

    /// <summary>Chained settings of a tween.</summary>
    public static class TweenSettingsExtensions
    {
        public static Tweener SetEase(this Tweener t, Ease ease)
        {
            t.ease = ease;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.independent = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
