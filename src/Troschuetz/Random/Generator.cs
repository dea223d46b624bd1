using System;

namespace Troschuetz.Random
{
    /// <summary>
    /// A base class for number generators.
    /// </summary>
    public abstract class Generator
    {
        #region Properties

        /// <summary>
        /// Returns a flag indicating whether the generator's <see cref="Reset"/>
        /// method is available.
        /// </summary>
        public abstract bool CanReset { get; }
        #endregion
        #region Methods
        /// <summary>
        /// Reinitialize the generator using the previously set seed value.
        /// </summary>
        public abstract bool Reset();
        /// <summary>
        /// Returns a nonnegative random number.
        /// </summary>
        public abstract int Next();

        /// <summary>
        /// Returns a nonnegative random number less than the specified maximum.
        /// </summary>
        /// <param name="maxValue">The exclusive upper bound of the number to be generated.</param>
        public abstract int Next(int maxValue);

        /// <summary>
        /// Returns a random number within a specified range.
        /// </summary>
        /// <param name="minValue">The lower bound of the random number returned.</param>
        /// <param name="maxValue">The upper bound of the random number returned.</param>
        public abstract int Next(int minValue, int maxValue);

        /// <summary>
        /// Returns a random floating-point number.
        /// </summary>
        public abstract double NextDouble();

        /// <summary>
        /// Returns a nonnegative random floating-point number bounded by the specified maximum.
        /// </summary>
        /// <param name="maxValue">The upper bound of the random number returned.</param>
        public abstract double NextDouble(double maxValue);

        /// <summary>
        /// Returns a random floating-point number that is within a specified range.
        /// </summary>
        /// <param name="minValue">The lower bound of the random number returned.</param>
        /// <param name="maxValue">The upper bound of the random number returned.</param>
        public abstract double NextDouble(double minValue, double maxValue);

        /// <summary>
        /// Returns a random <c>Boolean</c> value.
        /// </summary>
        public abstract bool NextBoolean();

        /// <summary>
        /// Fills the elements of a specified array of bytes with random numbers.
        /// </summary>
        /// <param name="buffer">An array of bytes to be filled.</param>
        public abstract void NextBytes(byte[] buffer);
        #endregion
    }
}
