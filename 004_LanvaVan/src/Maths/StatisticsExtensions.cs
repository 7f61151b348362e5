using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Maths
{
    /// <summary>
    /// Extension forms of the value-type standard deviation overloads in Statistics.
    /// </summary>
    public static class StatisticsExtensions
    {
        /// <summary>
        /// Statistical standard deviation over an array of value types
        /// </summary>
        public static double StdDev<T>(this IList<T> input) where T : struct
        {
            // The explicit <T> selects the generic overload, which converts through the
            // non-generic IList path.
            return Statistics.StdDev<T>(input);
        }

        /// <summary>
        /// Relative standard deviation over an array of value types
        /// </summary>
        public static double StdDevRelative<T>(this IList<T> input) where T : struct
        {
            return Statistics.StdDevRelative<T>(input);
        }

    }
}
