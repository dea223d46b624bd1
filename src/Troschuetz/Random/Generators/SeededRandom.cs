using System;

namespace Troschuetz.Random.Generators
{
    /// <summary>
    /// A System.Random that keeps its seed and counts its draws, so that its state can be saved
    /// (RandomState) and restored by replaying the same number of draws from the seed. Every value
    /// takes exactly one draw.
    /// </summary>
    public class SeededRandom : System.Random
    {
        /// <summary>
        /// The seed the sequence starts from.
        /// </summary>
        public readonly int m_seed;
        /// <summary>
        /// The number of draws made since the seed.
        /// </summary>
        public int m_draws;

        /// <summary>
        /// Starts the sequence of the seed, then skips the given number of draws.
        /// </summary>
        public SeededRandom(int seed, int draws = 0) : base(seed)
        {
            m_seed = seed;
            while (m_draws < draws)
                Sample();
        }

        /// <summary>
        /// One draw: a number from 0 up to but not including 1.
        /// </summary>
        protected override double Sample()
        {
            m_draws++;
            return base.Sample();
        }

        public override double NextDouble()
        {
            return Sample();
        }

        public override int Next()
        {
            return (int)(Sample() * int.MaxValue);
        }

        public override int Next(int maxValue)
        {
            if (maxValue < 0)
                throw new ArgumentOutOfRangeException("maxValue", maxValue, "maxValue must not be negative.");
            return (int)(Sample() * maxValue);
        }

        public override int Next(int minValue, int maxValue)
        {
            if (minValue > maxValue)
                throw new ArgumentOutOfRangeException("minValue", minValue, "minValue must not be greater than maxValue.");
            return (int)(minValue + (long)(Sample() * ((long)maxValue - minValue)));
        }

        /// <summary>
        /// One draw per byte.
        /// </summary>
        public override void NextBytes(byte[] buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
                buffer[i] = (byte)(Sample() * 256);
        }
    }
}
