using System;

namespace Dorrivan.Libs.App.Extensions
{
    /// <summary>
    /// Contains extensions for System.Double.
    /// </summary>
    public static class DoubleExtensions
    {
        /// <summary>
        /// Clamps a number to a certain range.
        /// </summary>
        /// <param name="self">The number to be clamped.</param>
        /// <param name="min">The minimum value (inclusive) of the result.</param>
        /// <param name="max">The maximum value (inclusive) of the result.</param>
        /// <returns>The clamped value.</returns>
        public static double Clamp(this double self, double min, double max)
        {
            // If min is greater than max, the result is always max; for example 5.Clamp(10, 3)
            // returns 3.
            return Math.Min(max, Math.Max(self, min));
        }
    }
}
