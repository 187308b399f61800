// Part of the stand-in for the Unity engine: float maths.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Mathf
    {
        internal static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int i) { return Math.Abs(i); }
        public static float Sign(float f) { return f >= 0 ? 1 : -1; }
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return Clamp(v, 0, 1); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }
        public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0, length); }
        public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), 1.1754944e-38f * 8); }

        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Log(float f, float b) { return (float)Math.Log(f, b); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Acos(float f) { return (float)Math.Acos(f); }

        // Gradient noise on the integer lattice, in 0..1; the same point always gives the same value.
        public static float PerlinNoise(float x, float y)
        {
            int xi = FloorToInt(x), yi = FloorToInt(y);
            float xf = x - xi, yf = y - yi;
            float u = Fade(xf), v = Fade(yf);
            float n0 = LerpUnclamped(Grad(xi, yi, xf, yf), Grad(xi + 1, yi, xf - 1, yf), u);
            float n1 = LerpUnclamped(Grad(xi, yi + 1, xf, yf - 1), Grad(xi + 1, yi + 1, xf - 1, yf - 1), u);
            // The result is clamped to 0..1 here, while Unity's noise can come out slightly below
            // 0 or above 1, and this lattice hash gives different values at the same point than
            // Unity's.
            return Clamp01((LerpUnclamped(n0, n1, v) + 1) * 0.5f);
        }

        private static float Fade(float t) { return t * t * t * (t * (t * 6 - 15) + 10); }

        private static float Grad(int xi, int yi, float dx, float dy)
        {
            uint h = (uint)xi * 0x27d4eb2dU ^ (uint)yi * 0x165667b1U;
            h ^= h >> 15;
            h *= 0x85ebca6bU;
            h ^= h >> 13;
            switch (h & 7)
            {
                case 0: return dx + dy;
                case 1: return dx - dy;
                case 2: return -dx + dy;
                case 3: return -dx - dy;
                case 4: return dx;
                case 5: return -dx;
                case 6: return dy;
                default: return -dy;
            }
        }
    }
}
