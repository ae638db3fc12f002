// Stand-in for DOTween's shortcut extensions on Transform, RectTransform, Image, Component and Material.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Starts tweens on engine objects and kills them.</summary>
    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float e) => e >= 1 ? b : a + (b - a) * e;

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 a = default;
            return DOTween.To(target, duration, () => a = target.position, e => target.position = Lerp(a, endValue, e));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 a = default;
            return DOTween.To(target, duration, () => a = target.localScale, e => target.localScale = Lerp(a, endValue, e));
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float a = 0;
            return DOTween.To(target, duration, () => a = target.color.a, e =>
            {
                Color c = target.color;
                c.a = e >= 1 ? endValue : a + (endValue - a) * e;
                target.color = c;
            });
        }

        // Swings toward punch and back vibrato times, decaying; elasticity scales the swings past the start.
        static Func<float, Vector3> Punch(Vector3 punch, int vibrato, float elasticity) => t =>
        {
            float w = MathF.Sin(t * MathF.PI * 2 * Math.Max(vibrato, 1));
            return punch * ((1 - t) * (w < 0 ? w * elasticity : w));
        };

        /// <summary>
        /// vibrato and elasticity must always be passed here, whereas DOTween gives them defaults
        /// of 10 and 1; DOPunchScale is the same.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return DOTween.Offset(target, duration, () => target.localPosition, v => target.localPosition = v, Punch(punch, vibrato, elasticity));
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return DOTween.Offset(target, duration, () => target.localScale, v => target.localScale = v, Punch(punch, vibrato, elasticity));
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            // vibrato random points, each turned about 180 degrees (give or take randomness) from the last.
            int n = Math.Max(vibrato, 1);
            Vector3[] p = new Vector3[n + 1];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 1; i < n; i++)
            {
                angle += 180 + UnityEngine.Random.Range(-randomness, randomness);
                float r = strength * (fadeOut ? 1 - (float)i / n : 1), rad = angle * MathF.PI / 180;
                p[i] = new Vector3(MathF.Cos(rad) * r, MathF.Sin(rad) * r, 0);
                if (snapping)
                {
                    p[i] = new Vector3(MathF.Round(p[i].x), MathF.Round(p[i].y), 0);
                }
            }
            return DOTween.Offset(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, t =>
            {
                float f = t * n;
                int i = Math.Min((int)f, n - 1);
                return Lerp(p[i], p[i + 1], f - i);
            });
        }

        /// <summary>
        /// Returns nothing and takes no complete flag, unlike DOTween's DOKill, which returns how
        /// many tweens it killed; the Material overload matches.
        /// </summary>
        public static void DOKill(this Component target) => DOTween.Kill(target);

        public static void DOKill(this Material target) => DOTween.Kill(target);
    }
}
