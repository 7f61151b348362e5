using System;
using System.ComponentModel;
using System.Globalization;

namespace LanvaVan.Utils.ComponentModel
{
	/// <summary>
	/// Shows a property of type T with the format of its FormattedStringAttribute (for example
	/// "{0:0.00E+00}"); without the attribute, and when text is read back, T's own converter is used.
	/// </summary>
	public class FormattedStringTypeConverter<T> : TypeConverter
	{
		private static TypeConverter ValueConverter
		{
			get { return TypeDescriptor.GetConverter(typeof(T)); }
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return ValueConverter.CanConvertFrom(context, sourceType) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return ValueConverter.ConvertFrom(context, culture, value);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || ValueConverter.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is T)
			{
				FormattedStringAttribute format = null;
				if (context != null && context.PropertyDescriptor != null)
					format = context.PropertyDescriptor.Attributes[typeof(FormattedStringAttribute)] as FormattedStringAttribute;
				if (format != null)
					return string.Format(culture ?? CultureInfo.CurrentCulture, format.Format, value);
			}
			return ValueConverter.ConvertTo(context, culture, value, destinationType);
		}
	}
}
