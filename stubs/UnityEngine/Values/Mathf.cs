// Stand-in for Unity's engine: UnityEngine.Mathf, float math as Unity defines it.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = 3.14159274f;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        /// <summary>Smallest positive float.</summary>
        public static readonly float Epsilon = float.Epsilon;

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        /// <summary>The smallest of the values, 0 when there are none.</summary>
        public static float Min(params float[] values) { if (values.Length == 0) return 0f; float m = values[0]; foreach (float v in values) if (v < m) m = v; return m; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int i) { return Math.Abs(i); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Acos(float f) { return (float)Math.Acos(f); }
        public static float Atan(float f) { return (float)Math.Atan(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Exp(float p) { return (float)Math.Exp(p); }
        /// <summary>1 for zero or positive, -1 for negative.</summary>
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        /// <summary>Rounds to the nearest integer, halves to even.</summary>
        public static float Round(float f) { return (float)Math.Round(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }
        /// <summary>Interpolates a to b by t clamped to [0,1].</summary>
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }
        /// <summary>Where value lies between a and b, clamped to [0,1]; 0 when a equals b.</summary>
        public static float InverseLerp(float a, float b, float value) { return a != b ? Clamp01((value - a) / (b - a)) : 0f; }
        /// <summary>Compares two floats with a tolerance scaled to their size.</summary>
        public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f); }

        private static int[] s_perm;

        /// <summary>2D gradient (Perlin) noise, in about [0,1].</summary>
        public static float PerlinNoise(float x, float y)
        {
            if (s_perm == null)
            {
                int[] p = new int[256];
                for (int i = 0; i < 256; i++) p[i] = i;
                // The permutation table comes from a fixed-seed shuffle built on the first call.
                // The noise therefore repeats from run to run, but its values do not match Unity's
                // at the same coordinates.
                System.Random r = new System.Random(1234);
                for (int i = 255; i > 0; i--) { int j = r.Next(i + 1); int t = p[i]; p[i] = p[j]; p[j] = t; }
                s_perm = new int[512];
                for (int i = 0; i < 512; i++) s_perm[i] = p[i & 255];
            }
            int xi = (int)Math.Floor(x) & 255, yi = (int)Math.Floor(y) & 255;
            float xf = x - (float)Math.Floor(x), yf = y - (float)Math.Floor(y);
            float u = Fade(xf), v = Fade(yf);
            int aa = s_perm[s_perm[xi] + yi], ab = s_perm[s_perm[xi] + yi + 1], ba = s_perm[s_perm[xi + 1] + yi], bb = s_perm[s_perm[xi + 1] + yi + 1];
            float n = LerpUnclamped(LerpUnclamped(Grad(aa, xf, yf), Grad(ba, xf - 1f, yf), u), LerpUnclamped(Grad(ab, xf, yf - 1f), Grad(bb, xf - 1f, yf - 1f), u), v);
            // This stub clamps the result, so it never leaves [0,1]; Unity's noise can land
            // slightly outside that range.
            return Clamp01((n + 1f) * 0.5f);
        }

        private static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }
        private static float Grad(int h, float x, float y) { return ((h & 1) == 0 ? x : -x) + ((h & 2) == 0 ? y : -y); }
    }
}
