using System;

namespace LanvaVan.Renteria.Formatters
{
	/// <summary>
	/// The <see cref="PotentialFormat"/> is used to format the string to the right scale, units and formatting.
	/// </summary>
	public class PotentialFormat : IFormatProvider, ICustomFormatter
	{
		/// <summary>
		/// This is used when a P or FF format leaves nothing after trimming. Values have no unit
		/// and are never scaled.
		/// </summary>
		private const string POT_FORMAT = "###.0000";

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
			if (!format.StartsWith("P") && !format.StartsWith("FF"))
			{
				if (arg is IFormattable)
					return ((IFormattable)arg).ToString(format, provider);
				else if (arg != null)
					return arg.ToString();
			}

			// Trim removes every leading and trailing P, so trailing P characters in the custom
			// format are also removed.
			if (format.StartsWith("P"))
				format = format.Trim(new char[] { 'P' });
			else format = format.Trim(new char[] { 'F', 'F' });

			double value = Convert.ToDouble(arg);


			if (format.Equals(""))
				return value.ToString(POT_FORMAT);

			return value.ToString(format);
		}

		/// <summary>
		/// Convert a double to a string describing a potential value.
		/// </summary>
		/// <param name="arg">The double value.</param>
		/// <returns>String describing the potential.</returns>
		public static string ToString(object arg)
		{
			Double v = Convert.ToDouble(arg);
			return v.ToString(POT_FORMAT);
		}

	}
}
