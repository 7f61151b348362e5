using System;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Rounding to a number of significant digits.
    /// </summary>
    public static class Round
    {
        /// <summary>
        /// Rounds a value to the given number of significant digits, e.g. 123456 to 3 digits
        /// gives 123000 and 0.0012345 gives 0.00123. Zero, NaN and infinities stay as they are.
        /// </summary>
        public static double RoundSignificant(double value, int significantDigits)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }
            int magnitude = (int)Math.Floor(Math.Log10(Math.Abs(value))) + 1;
            int decimals = significantDigits - magnitude;
            if (decimals >= 0 && decimals <= 15)
            {
                return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
            }
            double scale = Math.Pow(10, decimals);
            return Math.Round(value * scale, MidpointRounding.AwayFromZero) / scale;
        }

        /// <summary>
        /// Rounds a value to the given number of significant digits and writes it in the general
        /// format with that many digits (exponent notation for very large or small values).
        /// </summary>
        public static string RoundSignificantToString(double value, int significantDigits)
        {
            return RoundSignificant(value, significantDigits).ToString("G" + significantDigits);
        }
    }
}
