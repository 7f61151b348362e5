using System;
using System.ComponentModel;
using System.Globalization;

namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// Shows remarks (a string of several lines, or an array of lines) on one line in a property
    /// grid, the lines separated by spaces.
    /// </summary>
    public class RemarksTypeConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                string[] lines = value as string[];
                string text = lines != null ? string.Join(Environment.NewLine, lines) : value as string;
                if (text == null)
                {
                    return string.Empty;
                }
                return text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
