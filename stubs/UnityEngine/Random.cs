// Stand-in for Unity's Random: value types written for this project so that the game's scripts run outside the engine.
using System;

namespace UnityEngine
{
    // One shared generator, as in Unity.
    public static class Random
    {
        private static readonly object gate = new object();
        private static System.Random rng = new System.Random();

        // 0..1 with both ends included, like Unity's Random.value.
        public static float value
        {
            get
            {
                int n;
                lock (gate) n = rng.Next();
                return (float)(n / (double)(int.MaxValue - 1));
            }
        }

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // The upper end is excluded; if max is below min the result lies in (max, min], as in Unity.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            long span = Math.Abs((long)maxExclusive - minInclusive);
            long r;
            lock (gate) r = rng.NextInt64(span);
            return minInclusive < maxExclusive ? (int)(minInclusive + r) : (int)(minInclusive - r);
        }

        /// <summary>A random opaque colour of any hue, saturation and value.</summary>
        public static Color ColorHSV()
        {
            Color c = Color.HSVToRGB(value, value, value, true);
            c.a = 1f;
            return c;
        }
    }
}
