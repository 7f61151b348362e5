using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureSetup
{
    /// <summary>
    /// Shows the value of a signal parameter: the signal it is linked to (the output parameter that
    /// shares its data), else the number of values it holds.
    /// </summary>
    internal class SignalNodeTypeConverter : TypeConverter
    {
        internal ICommandParameter CommandParameter { get; set; }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
            ICommandParameter source = FindSource();
            if (source != null)
            {
                return source.Parent != null ? string.Format("{0}.{1}", source.Parent.Text, source.Text) : source.Text;
            }
            var list = value as ICollection;
            if (list != null && !(value is string))
            {
                return string.Format("[{0}]", list.Count);
            }
            return value == null ? string.Empty : Convert.ToString(value, culture);
        }

        /// <summary>
        /// The output parameter in the same procedure that holds the data this parameter is linked
        /// to, or null.
        /// </summary>
        private ICommandParameter FindSource()
        {
            if (CommandParameter == null || CommandParameter.Parent == null || CommandParameter.Parameter == null)
            {
                return null;
            }
            return CommandModel.FindAllReferencingCommandParameters(CommandParameter.Parent, CommandParameter)
                .FirstOrDefault(cp => !ReferenceEquals(cp, CommandParameter) && cp.Direction == IParameterDirection.Out);
        }
    }

    /// <summary>
    /// Orders signal parameter nodes by their shown text.
    /// </summary>
    internal class SignalParameterNodeComparer : System.Collections.Generic.IComparer<ItemNodeBase>
    {
        public int Compare(ItemNodeBase x, ItemNodeBase y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            return string.Compare(x.Text, y.Text, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
