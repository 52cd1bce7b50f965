// Stand-in for the Unity engine (no rendering): Mathf, including a 2D gradient noise.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Round(float f) => (float)Math.Round(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);

        // Perlin gradient noise: a hashed unit gradient at each integer lattice point, quintic fade.
        public static float PerlinNoise(float x, float y)
        {
            int ix = (int)Math.Floor(x), iy = (int)Math.Floor(y);
            float fx = x - ix, fy = y - iy;
            float u = Fade(fx), v = Fade(fy);
            float a = Grad(ix, iy, fx, fy) + (Grad(ix + 1, iy, fx - 1, fy) - Grad(ix, iy, fx, fy)) * u;
            float b = Grad(ix, iy + 1, fx, fy - 1) + (Grad(ix + 1, iy + 1, fx - 1, fy - 1) - Grad(ix, iy + 1, fx, fy - 1)) * u;
            // The noise lies within +-sqrt(1/2); map it onto 0..1.
            return Clamp01(0.5f + (a + (b - a) * v) * 0.70710678f);
        }

        static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

        static float Grad(int ix, int iy, float dx, float dy)
        {
            uint h = (uint)ix * 374761393u + (uint)iy * 668265263u;
            h = (h ^ (h >> 13)) * 1274126177u;
            double angle = ((h ^ (h >> 16)) & 255) * (Math.PI / 128.0);
            return (float)(Math.Cos(angle) * dx + Math.Sin(angle) * dy);
        }
    }
}
