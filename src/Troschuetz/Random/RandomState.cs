using System;
using Troschuetz.Random.Generators;

namespace Troschuetz.Random
{
    /// <summary>
    /// A saved state of a generator's System.Random: its seed and the number of draws made.
    /// </summary>
    public class RandomState
    {
        private readonly int m_seed;
        private readonly int m_draws;

        public RandomState(int seed, int draws)
        {
            m_seed = seed;
            m_draws = draws;
        }

        /// <summary>
        /// A new System.Random at the saved point: the next values are the ones that followed the save.
        /// </summary>
        public System.Random Restore()
        {
            return new SeededRandom(m_seed, m_draws);
        }
    }

    /// <summary>
    /// Saving the state of a System.Random.
    /// </summary>
    public static class RandomStateExtensions
    {
        /// <summary>
        /// The state of a SeededRandom (the generator of a StandardGenerator); any other
        /// System.Random hides its state and cannot be saved.
        /// </summary>
        public static RandomState Save(this System.Random random)
        {
            SeededRandom seeded = random as SeededRandom;
            if (seeded == null)
                throw new ArgumentException("Only a SeededRandom's state can be saved.", "random");
            return new RandomState(seeded.m_seed, seeded.m_draws);
        }
    }
}
