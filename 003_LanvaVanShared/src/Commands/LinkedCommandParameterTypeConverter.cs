/*
 * Turns a linked command parameter into a short "->[value]" text for display, and leaves every
 * other conversion to the standard TypeConverter behaviour.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization.Formatters;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.Commands
{
	public class LinkedCommandParameterTypeConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is ICommandParameter && destinationType == typeof(string))
			{
				// The text shows the parameter's current Value, so a parameter holding 5 displays
				// as "->[5]".
				return String.Format("->[{0}]", ((ICommandParameter)value).Value);
			}
			// Non-parameter values, or targets other than string, get the default conversion.
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
