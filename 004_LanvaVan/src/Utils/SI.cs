using System;
using System.Globalization;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Writes values with an SI prefix, e.g. 0.00123 V as "1.23 mV".
    /// </summary>
    public static class SI
    {
        /// <summary>
        /// How many digits GetSIString writes.
        /// </summary>
        public enum SIFormat
        {
            /// <summary>
            /// The value as it is, with all its digits (up to 15 significant digits).
            /// </summary>
            Value
        }

        private const int DefaultSignificantDigits = 3;
        private const int AllSignificantDigits = 15;

        public static string GetSIString(double value, string unit)
        {
            return GetSIString(value, unit, 1, DefaultSignificantDigits);
        }

        public static string GetSIString(double value, string unit, ushort minimumIntegerDigits)
        {
            return GetSIString(value, unit, minimumIntegerDigits, DefaultSignificantDigits);
        }

        public static string GetSIString(double value, string unit, ushort minimumIntegerDigits, SIFormat format)
        {
            SI_Prefix prefix;
            string number = FormatWithPrefix(value, minimumIntegerDigits, AllSignificantDigits, CultureInfo.CurrentCulture, out prefix);
            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (number.Contains(decimalSeparator))
            {
                // The value as it is: the zeros the fixed number of digits adds are left out.
                number = number.TrimEnd('0');
                if (number.EndsWith(decimalSeparator))
                {
                    number = number.Substring(0, number.Length - decimalSeparator.Length);
                }
            }
            return number + " " + GetPrefixString(prefix) + unit;
        }

        /// <summary>
        /// Writes a value with the SI prefix that brings it between 1 and 1000, rounded to the
        /// given number of significant digits, followed by a space, the prefix and the unit.
        /// </summary>
        /// <param name="value">The value in the unit without prefix.</param>
        /// <param name="unit">The unit, e.g. "V".</param>
        /// <param name="minimumIntegerDigits">The least number of digits before the decimal point.</param>
        /// <param name="significantDigits">The number of significant digits.</param>
        public static string GetSIString(double value, string unit, ushort minimumIntegerDigits, int significantDigits)
        {
            SI_Prefix prefix;
            string number = FormatWithPrefix(value, minimumIntegerDigits, significantDigits, CultureInfo.CurrentCulture, out prefix);
            return number + " " + GetPrefixString(prefix) + unit;
        }

        /// <summary>
        /// Scales a value to the SI prefix that brings it between 1 and 1000 and writes it with the
        /// given number of significant digits (trailing zeros kept).
        /// </summary>
        internal static string FormatWithPrefix(double value, int minimumIntegerDigits, int significantDigits,
            IFormatProvider provider, out SI_Prefix prefix)
        {
            prefix = SI_Prefix._;
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return FormatSignificant(value, minimumIntegerDigits, significantDigits, provider);
            }
            int power = (int)Math.Floor(Math.Log10(Math.Abs(value)) / 3) * 3;
            power = Math.Max((int)SI_Prefix.y, Math.Min((int)SI_Prefix.Y, power));
            double scaled = Round.RoundSignificant(value / Math.Pow(10, power), significantDigits);
            if (Math.Abs(scaled) >= 1000 && power < (int)SI_Prefix.Y)
            {
                // Rounding carried the value to the next prefix, e.g. 999.7 to 1000.
                power += 3;
                scaled /= 1000;
            }
            prefix = (SI_Prefix)power;
            return FormatSignificant(scaled, minimumIntegerDigits, significantDigits, provider);
        }

        /// <summary>
        /// Writes a value without exponent with the given number of significant digits.
        /// </summary>
        internal static string FormatSignificant(double value, int minimumIntegerDigits, int significantDigits,
            IFormatProvider provider)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return value.ToString(provider);
            }
            double rounded = Round.RoundSignificant(value, significantDigits);
            int magnitude = rounded == 0 ? 1 : (int)Math.Floor(Math.Log10(Math.Abs(rounded))) + 1;
            int decimals = Math.Max(0, Math.Min(99, significantDigits - magnitude));
            string format = new string('0', Math.Max(1, minimumIntegerDigits));
            if (decimals > 0)
            {
                format += "." + new string('0', decimals);
            }
            return rounded.ToString(format, provider);
        }

        /// <summary>
        /// Gives the prefix letters, e.g. "m" for milli and "" for none.
        /// </summary>
        public static string GetPrefixString(SI_Prefix prefix)
        {
            return prefix == SI_Prefix._ ? string.Empty : prefix.ToString();
        }
    }
}
