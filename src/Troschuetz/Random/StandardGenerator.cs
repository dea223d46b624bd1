using System;
using Troschuetz.Random.Generators;

namespace Troschuetz.Random
{
    /// <summary>
    /// A generator over a System.Random. It keeps its seed, so Reset starts the same sequence again,
    /// and it draws from a SeededRandom, whose state can be saved and restored.
    /// </summary>
    public class StandardGenerator : Generator
    {
        /// <summary>
        /// The System.Random that gives the numbers. Setting it (e.g. to a restored state) carries
        /// the draw count over when it is a SeededRandom.
        /// </summary>
        public System.Random generator
        {
            get { return m_generator; }
            set
            {
                m_generator = value;
                SeededRandom seeded = value as SeededRandom;
                m_NextCount = (seeded != null ? seeded.m_draws : 0);
            }
        }

        /// <summary>
        /// The number of values drawn since the generator was seeded (a byte of NextBytes counts one).
        /// </summary>
        public int m_NextCount;

        private System.Random m_generator;
        private readonly int m_seed;

        /// <summary>
        /// Seeds the generator from the system clock.
        /// </summary>
        public StandardGenerator() : this(Environment.TickCount)
        {
        }

        /// <summary>
        /// The same seed gives the same sequence.
        /// </summary>
        public StandardGenerator(int seed)
        {
            m_seed = seed;
            generator = new SeededRandom(seed);
        }

        /// <summary>
        /// Always true: the seed is kept.
        /// </summary>
        public override bool CanReset
        {
            get { return true; }
        }

        /// <summary>
        /// Starts the sequence of the seed again.
        /// </summary>
        public override bool Reset()
        {
            generator = new SeededRandom(m_seed);
            return true;
        }

        /// <summary>
        /// A number from 0 up to but not including int.MaxValue.
        /// </summary>
        public override int Next()
        {
            m_NextCount++;
            return m_generator.Next();
        }

        /// <summary>
        /// A number from 0 up to but not including maxValue (0 when maxValue is 0).
        /// </summary>
        public override int Next(int maxValue)
        {
            m_NextCount++;
            return m_generator.Next(maxValue);
        }

        /// <summary>
        /// A number from minValue up to but not including maxValue (minValue when they are equal).
        /// </summary>
        public override int Next(int minValue, int maxValue)
        {
            m_NextCount++;
            return m_generator.Next(minValue, maxValue);
        }

        /// <summary>
        /// A number from 0 up to but not including 1.
        /// </summary>
        public override double NextDouble()
        {
            m_NextCount++;
            return m_generator.NextDouble();
        }

        /// <summary>
        /// A number from 0 up to but not including maxValue.
        /// </summary>
        public override double NextDouble(double maxValue)
        {
            if (maxValue < 0.0)
                throw new ArgumentOutOfRangeException("maxValue", maxValue, "maxValue must not be negative.");
            return NextDouble() * maxValue;
        }

        /// <summary>
        /// A number from minValue up to but not including maxValue.
        /// </summary>
        public override double NextDouble(double minValue, double maxValue)
        {
            if (minValue > maxValue)
                throw new ArgumentOutOfRangeException("minValue", minValue, "minValue must not be greater than maxValue.");
            return minValue + NextDouble() * (maxValue - minValue);
        }

        /// <summary>
        /// True or false with even odds.
        /// </summary>
        public override bool NextBoolean()
        {
            return Next(2) == 1;
        }

        /// <summary>
        /// Fills the buffer with random bytes.
        /// </summary>
        public override void NextBytes(byte[] buffer)
        {
            m_NextCount += buffer.Length;
            m_generator.NextBytes(buffer);
        }
    }
}
