// Stand-in for Unity's engine: UnityEngine.Random, the engine's shared random generator.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_random = new System.Random();

        /// <summary>Starts the generator's sequence again from the seed.</summary>
        public static void InitState(int seed) { s_random = new System.Random(seed); }

        /// <summary>Integer in [min, max): max excluded; min when max is not above min.</summary>
        public static int Range(int min, int max) { return max > min ? s_random.Next(min, max) : min; }
        /// <summary>Float in [min, max], both included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * (float)(s_random.Next(0, 16777217) / 16777216.0); }
        /// <summary>Random point inside the unit circle.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = s_random.NextDouble() * 2.0 * System.Math.PI, r = System.Math.Sqrt(s_random.NextDouble());
                return new Vector2((float)(r * System.Math.Cos(a)), (float)(r * System.Math.Sin(a)));
            }
        }
    }
}
