// Stand-in for Unity's Random: seeded with InitState so a run can repeat itself.
using System;

namespace UnityEngine
{
    /// <summary>Random numbers as Unity gives them (float range inclusive, int range excluding the maximum).</summary>
    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed) => _random = new System.Random(seed);

        public static float value => (float)_random.NextDouble();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive > minInclusive ? _random.Next(minInclusive, maxExclusive) : minInclusive;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = 2 * Math.PI * _random.NextDouble(), r = Math.Sqrt(_random.NextDouble());
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }
    }
}
