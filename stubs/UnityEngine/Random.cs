// Stand-in for the Unity engine (no rendering): Random, a seeded xorshift generator.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int seedValue;
        static uint state;

        static Random() { seed = Environment.TickCount; }

        public static int seed
        {
            get => seedValue;
            set
            {
                seedValue = value;
                // The same seed gives a different sequence here than in Unity, whose generator
                // keeps a larger state.
                uint s = (uint)value * 2654435769u + 0x6D2B79F5u;
                s = (s ^ (s >> 15)) * 0x2C1B3C6Du;
                state = s == 0 ? 1u : s;
            }
        }

        static uint Next()
        {
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return state;
        }

        // 0..1, both ends included.
        public static float value => (Next() >> 8) / 16777215f;

        public static float Range(float min, float max) => min + (max - min) * value;

        // max excluded; min when min == max.
        public static int Range(int min, int max)
        {
            long d = (long)max - min;
            return d == 0 ? min : (int)(min + (long)(Next() % (ulong)Math.Abs(d)) * Math.Sign(d));
        }
    }
}
