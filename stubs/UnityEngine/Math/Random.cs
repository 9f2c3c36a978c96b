// Stands in for Unity's Random: one shared pseudo-random generator.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random s_Generator = new System.Random();

        public static float value { get { return (float)(s_Generator.Next(0, 16777217) / 16777216.0); } }

        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return (int)(minInclusive + (long)(s_Generator.NextDouble() * ((long)maxExclusive - minInclusive)));
        }
    }
}
