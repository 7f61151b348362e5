using System;
using System.ComponentModel;
using System.Globalization;

namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// Expandable object converter that also copes with a null value: it then shows an empty text
    /// and no sub-properties instead of failing.
    /// </summary>
    public class ExpandableNullObjectConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value == null && destinationType == typeof(string))
            {
                return string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            if (value == null)
            {
                return PropertyDescriptorCollection.Empty;
            }
            return base.GetProperties(context, value, attributes);
        }
    }
}
