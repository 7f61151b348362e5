using System;
using System.Globalization;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Format provider for values with an SI prefix. The format "#n$unit" writes the value with n
    /// significant digits, scaled to an SI prefix, then a space, the prefix and the unit:
    /// "{0:#3$Hz}" gives "1.23 kHz" for 1234. With "#n$$" the value is written with n
    /// significant digits without prefix, followed by the rest of the format as it is. Other
    /// formats are passed on to the value.
    /// </summary>
    public class SIFormat : IFormatProvider, ICustomFormatter
    {
        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            int dollar = format == null ? -1 : format.IndexOf('$');
            int digits;
            if (format == null || !format.StartsWith("#") || dollar < 0
                || !int.TryParse(format.Substring(1, dollar - 1), out digits) || !IsNumber(arg))
            {
                if (arg is IFormattable)
                {
                    return ((IFormattable)arg).ToString(format, CultureInfo.CurrentCulture);
                }
                return arg == null ? string.Empty : arg.ToString();
            }

            double value = Convert.ToDouble(arg, CultureInfo.CurrentCulture);
            string rest = format.Substring(dollar + 1);
            if (rest.StartsWith("$"))
            {
                return SI.FormatSignificant(value, 1, digits, CultureInfo.CurrentCulture) + rest.Substring(1).TrimEnd();
            }
            SI_Prefix prefix;
            string number = SI.FormatWithPrefix(value, 1, digits, CultureInfo.CurrentCulture, out prefix);
            return number + " " + SI.GetPrefixString(prefix) + rest;
        }

        private static bool IsNumber(object arg)
        {
            return arg is double || arg is float || arg is decimal || arg is int || arg is long
                || arg is short || arg is uint || arg is ulong || arg is ushort || arg is byte || arg is sbyte;
        }
    }
}
