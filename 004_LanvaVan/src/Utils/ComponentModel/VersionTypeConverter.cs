/*
 * Converts a Version to and from its dotted text for a property grid, handling strings itself and
 * passing every other type to the base TypeConverter. Blank text reads back as null and null
 * writes out as empty text, so an empty value survives a round trip.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// Shows a <see cref="System.Version"/> in a property grid as its text ("1.2.3.4") and reads it
    /// back from such a text.
    /// </summary>
    public class VersionTypeConverter : TypeConverter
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
                // Trimming first lets " 1.2 " parse, and text of spaces alone counts as blank.
                text = text.Trim();
                // Version's parser throws on text such as "1" or "a.b", and that exception reaches
                // the caller.
                return text.Length == 0 ? null : new Version(text);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                Version version = value as Version;
                // A null value, or any value that is not a Version, shows as empty text.
                return version == null ? string.Empty : version.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
