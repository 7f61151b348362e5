using System;
using System.Linq;

using LanvaVan.Utils;

namespace LanvaVan.Renteria.Formatters
{
	/// <summary>
	/// The <see cref="CurrentFormat"/> is used to format the string to the right scale, units and formatting.
	/// </summary>
    public class CurrentFormat : IFormatProvider, ICustomFormatter
    {
		/// <summary>
		/// This is the fallback format when a CR or FF format leaves nothing and NA is set;
		/// otherwise the range's own format string is used.
		/// </summary>
		private const string CURR_FORMAT = "###.000E0";

		public Object GetFormat(Type service)
		{
			if (service == typeof(ICustomFormatter))
				return this;
			else return null;
		}

		/// <summary>
		/// Formats values according to the LanvaVan custom rules
		/// </summary>
		/// <param name="format">Format</param>
		/// <param name="arg">IFormattable argument</param>
		/// <param name="provider">IFormatProvider</param>
		/// <returns></returns>
		public string Format(string format, Object arg, IFormatProvider provider)
		{
			// Provide default formatting if desired
			if (format == null)
				return string.Format("{0}", arg);

			// Provide default formatting for unsupported format strings
			if (!format.StartsWith("CR") && !format.StartsWith("FF"))
			{
				if (arg is IFormattable)
					return ((IFormattable)arg).ToString(format, provider);
				else if (arg != null)
					return arg.ToString();
			}

			// Remove CR prefix
			if (format.StartsWith("CR"))
				format = format.Trim(new char[] { 'C', 'R' });
			else format = format.Trim(new char[] { 'F', 'F' });

			// If arg cannot be converted to a double, this throws.
			double value = Convert.ToDouble(arg);

			// Check the NA suffix: No automatic current
			if (!format.StartsWith("NA"))
			{
				// Without NA the value is rescaled to an automatic range. For example, 2.5E-5
				// rounds to magnitude -5 and gives the 1 uA range, and the range's unit is
				// appended.
				CurrentRangeData crd = new CurrentRangeData(AutoDetermineCurrent(value));

				value *= crd.mMultiplierInSI;
				value /= crd.mMultiplierInUnits;

				if (format.Equals(""))
					format = crd.mFormatString + " " + crd.mUnitString;
				else format += " " + crd.mUnitString;
			}
			else format = format.Trim(new char[] { 'N', 'A' }); // remove the NA from the format

			if (format.Equals(""))
				return value.ToString(CURR_FORMAT);

			return value.ToString(format);
		}

		/// <summary>
		/// Convert a double to a string describing a current value.
		/// </summary>
		/// <param name="arg">The double value.</param>
		/// <param name="cr">The current range which is to be used.</param>
		/// <returns>String describing the current.</returns>
		public static string ToString(object arg, LanvaVan.Utils.CurrentRange cr)
		{
			Double v = Convert.ToDouble(arg);
			CurrentRangeData crd = new CurrentRangeData(cr);
			// The value is multiplied by the SI multiplier only, not divided by the unit
			// multiplier as in Format.
			v *= crd.mMultiplierInSI;

			return v.ToString(crd.mFormatString) + " " + crd.mUnitString;
		}

		/// <summary>
		/// Convert a double to a string describing a current value.
		/// </summary>
		/// <param name="arg">The double value.</param>
		/// <returns>String describing the current.</returns>
		public static string ToString(object arg)
		{
			Double v = Convert.ToDouble(arg);
			CurrentRange cr = AutoDetermineCurrent(v);

			return ToString(arg, cr);
		}

		/// <summary>
		/// Auto determine recommended current range based on amplitude of current.
		/// </summary>
		/// <param name="current"></param>
		/// <returns></returns>
		public static CurrentRange AutoDetermineCurrent(double current)
		{
			if (current == 0.0)
				return CurrentRange.CR17_100pA;
			try
			{
				// The magnitude is rounded, so values up to about 0.316 round to -1 and fall in
				// the 1 mA range; from about 0.316 they round to 0 and fall in the 1 A range.
				// Anything below magnitude -9 falls through to 100 pA.
				Int32 magnitude = Convert.ToInt32(Math.Round(Math.Log10(Math.Abs(current))));

				if (magnitude >= 0) return CurrentRange.CR07_1A;
				else if (magnitude >= -3) return CurrentRange.CR10_1mA;
				else if (magnitude >= -6) return CurrentRange.CR13_1uA;
				else if (magnitude >= -9) return CurrentRange.CR16_1nA;
			}
			catch (Exception exc) { throw new ApkException(string.Format("CurrentFormat.AutoDetermineCurrent({0})", current), exc); }
			return CurrentRange.CR17_100pA;
		}
	}
}
