using System;
using System.ComponentModel;

namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// Fuer den Spreadsheet u.s.w besonders nuetzlich
    /// 
    /// Der Konverter stellt im Textmode die Binaerdaten als Binaerstring
    /// dar, anstatt als dezimal
    /// </summary>
    /// <remarks>
    /// Anwendung: 
    /// [TypeConverter(typeof(BinaryTypeConverter))]
    ///
    /// public byte? Register19Mode
    /// {
    ///     get { return _register19Mode; }
    ///     set
    ///     {
    ///         if (_register19Mode != value)
    ///         {
    ///             OnModifyRegister19Mode = true;
    ///             OnPropertyChanged("Register19Mode");
    ///         }
    ///         _register19Mode = value;
    ///     }
    /// }
    ///
    /// </remarks>
    public class BinaryTypeConverter : TypeConverter
    {
        /// <summary>
        /// Only string input is handled here; other source types fall back to the base converter.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true ;
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // The text is parsed to an int first and then narrowed to the type of the edited
                // property.
                int result= LanvaVan.Utils.EcoConvert.ConvertFromBinarystring(value as string);
                // Convert.ToByte throws OverflowException when the parsed value lies outside 0 to
                // 255, and Convert.ToInt16 when it lies outside -32768 to 32767.
                if (context.PropertyDescriptor.PropertyType == typeof(byte) || context.PropertyDescriptor.PropertyType == typeof(byte?))
                    return Convert.ToByte(result);
                if (context.PropertyDescriptor.PropertyType == typeof(short) || context.PropertyDescriptor.PropertyType == typeof(short?))
                    return Convert.ToInt16(result);

                // Any other property type gets the int as is.
                return result;

            }
            return base.ConvertFrom(context, culture, value);
        }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
  
               // Every value is formatted by ConvertToBinarystring, whatever its runtime type.
               return LanvaVan.Utils.EcoConvert.ConvertToBinarystring(value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

    }
}
