using System;

namespace elrenor.util
{
    /// <summary>
    /// Uniform random choice. One generator is shared, so instances made in quick succession do
    /// not draw the same numbers.
    /// </summary>
    class RandomDistribution
    {
        private static Random random = new Random();

        /// <summary>
        /// A number from 0 to n-1.
        /// </summary>
        public int generate(int n)
        {
            return random.Next(n);
        }
    }
}
