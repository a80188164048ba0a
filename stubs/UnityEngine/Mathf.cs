// Stand-in for UnityEngine (Unity engine): Mathf and Random.
using System;

namespace UnityEngine {
    public static class Mathf {
        public const float Epsilon = float.Epsilon;

        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Abs(float f) => Math.Abs(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;

        /// <summary>t is clamped to 0..1.</summary>
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        /// <summary>Halves round to even: 0.5 gives 0, 1.5 gives 2, 2.5 gives 2.</summary>
        public static int RoundToInt(float f) => (int)Math.Round((double)f);
    }

    /// <summary>Unseeded.</summary>
    public static class Random {
        private static System.Random generator = new System.Random();

        /// <summary>A float in [0, 1).</summary>
        public static float value => (float)generator.NextDouble();

        /// <summary>minInclusive when maxExclusive is not above it.</summary>
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
    }
}
