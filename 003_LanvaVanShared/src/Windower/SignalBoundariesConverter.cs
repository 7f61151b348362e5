namespace LanvaVan.Shared.Windower
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Shows and edits a boundary value (begin or end of a <see cref="SignalBoundary"/>) as text.
    /// The value may be a string or already a value of the signal's element type; text entered
    /// is kept as a string, which the windowing converts to the element type when it runs.
    /// </summary>
    public class SignalBoundariesConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                return text.Trim();
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return value == null ? string.Empty : Convert.ToString(value, culture ?? CultureInfo.CurrentCulture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
