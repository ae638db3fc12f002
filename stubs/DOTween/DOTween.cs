// Stand-in for DOTween's entry points: DOTween, DOVirtual, Ease, TweenCallback and the hidden updater.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>A callback run by a tween, such as OnComplete.</summary>
    public delegate void TweenCallback();

    /// <summary>Easing curves; OutQuad is the default.</summary>
    public enum Ease
    {
        OutQuad,
        OutCubic,
        InBack
    }

    /// <summary>Makes sequences and advances every running tween each frame.</summary>
    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static Runner runner;

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T t) where T : Tween
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]").AddComponent<Runner>();
            }
            tweens.Add(t);
            return t;
        }

        internal static Tweener To(object target, float duration, Action begin, Action<float> set)
        {
            return Add(new Tweener { target = target, duration = duration, begin = begin, set = set });
        }

        // Adds a decaying offset on top of the value, so other motion is kept and the value ends where it was.
        internal static Tweener Offset(object target, float duration, Func<Vector3> get, Action<Vector3> set, Func<float, Vector3> offset)
        {
            Vector3 b = default, s = default;
            return To(target, duration, () => b = s = get(), e =>
            {
                b += get() - s;
                set(s = e >= 1 ? b : b + offset(e));
            });
        }

        internal static void Kill(object target)
        {
            foreach (Tween t in tweens)
            {
                if (t.target == target)
                {
                    t.alive = false;
                }
            }
        }

        internal static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.Step(t.independent ? Time.unscaledDeltaTime : Time.deltaTime))
                {
                    tweens.Remove(t);
                }
            }
        }
    }

    /// <summary>The hidden scene object whose Update drives the tweens; a scene load kills what is left.</summary>
    internal sealed class Runner : MonoBehaviour
    {
        void Update() => DOTween.Update();

        void OnDestroy() => DOTween.tweens.Clear();
    }

    /// <summary>Tweens that drive no target.</summary>
    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback) => DOTween.To(null, delay, null, null).OnComplete(callback);
    }
}
