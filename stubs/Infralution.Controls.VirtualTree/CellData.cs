// Stand-in for the Infralution VirtualTree grid control: the data of one cell, as the bindings
// fill it, written from what the callers use.
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Infralution.Controls;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>What a cell shows and how it is edited.</summary>
    public class CellData
    {
        public object Value { get; set; }
        public string ToolTip { get; set; }

        /// <summary>Format string for formattable values (e.g. "0.000").</summary>
        public string Format { get; set; }

        public TypeConverter TypeConverter { get; set; }
        public UITypeEditor TypeEditor { get; set; }
        public CellEditor Editor { get; set; }
        public Style EvenStyle { get; set; }
        public Style OddStyle { get; set; }

        internal bool AlwaysDisplayToolTip { get; set; }

        /// <summary>
        /// The text shown for the value: the format string for formattable values, else the type
        /// converter, else the value's own text.
        /// </summary>
        internal string GetText()
        {
            if (Value == null)
                return string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(Format) && Value is IFormattable)
                    return ((IFormattable)Value).ToString(Format, null);
                if (TypeConverter != null && TypeConverter.CanConvertTo(typeof(string)))
                    return TypeConverter.ConvertToString(Value) ?? string.Empty;
            }
            catch (Exception)
            {
                // a converter that cannot handle the value falls back to its own text
            }
            return Value.ToString();
        }

        /// <summary>
        /// Turns the text typed into the cell's editor into a value of the old value's type.
        /// </summary>
        internal object ParseText(string text, object oldValue)
        {
            if (TypeConverter != null && TypeConverter.CanConvertFrom(typeof(string)))
                return TypeConverter.ConvertFromString(text);
            if (oldValue != null && !(oldValue is string))
            {
                TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(oldValue.GetType());
                if (converter.CanConvertFrom(typeof(string)))
                    return converter.ConvertFromString(text);
            }
            return text;
        }
    }
}
