/*
 * Type converter that wraps another converter and adds a composite format string. Every call
 * passes straight through, except converting a non-null value to string while the format string is
 * non-empty, which uses string.Format instead. For example "{0:F2} V" turns 1.5 into "1.50 V".
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace LanvaVan.Shared.ProcedureSetup
{
    internal class FormattedTypeConverter : TypeConverter
    {
        readonly string _formatString;
        readonly TypeConverter _baseTypeConverter;
        /// <summary>
        /// Null when the two-argument constructor is used; string.Format then uses the current
        /// culture.
        /// </summary>
        readonly IFormatProvider _formatProvider;

        public FormattedTypeConverter(TypeConverter baseTypeConverter, string formatString)
        {
            _formatString = formatString;
            _baseTypeConverter = baseTypeConverter;
        }

        public FormattedTypeConverter(TypeConverter baseTypeConverter, IFormatProvider formatProvider, string formatString)
            : this(baseTypeConverter, formatString)
        {
            _formatProvider = formatProvider;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return _baseTypeConverter.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return _baseTypeConverter.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return _baseTypeConverter.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // On the formatted path the culture argument is ignored, and only the optional format
            // provider applies.
            if (destinationType.Equals(typeof(string)) && !string.IsNullOrEmpty(_formatString) && value != null)
            {
                if (_formatProvider != null)
                    return string.Format(_formatProvider, _formatString, value);
                return string.Format(_formatString, value);
            }
            return _baseTypeConverter.ConvertTo(context, culture, value, destinationType);
        }
    }
}
