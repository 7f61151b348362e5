/*
 * Shows one command parameter as a row in the procedure tree. Labels, tooltips, format and
 * read-only state come from an optional view-data element, and the parameter's own text is the
 * fallback. Values are read and written through a property descriptor that is looked up by name on
 * the parent command, falling back to the parameter's raw value when that lookup finds nothing.
 * The cell-data methods turn these pieces into the converter, format and editor for the tree's
 * columns. The setpoint members expose a potential reference only when the parent command can
 * apply relative setpoints.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Infralution.Controls.VirtualTree;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Parameters;
using System.Reflection;
using LanvaVan.Shared.ViewData;
using LanvaVan.Utils.ComponentModel;
using System.Windows.Forms;
namespace LanvaVan.Shared.ProcedureSetup
{
    internal class CommandParameterNode : ItemNodeBase, IContextInfo
    {
        /// <summary>
        /// Only consulted by GetCellDataForValueColumn, and only when the node has no view-data
        /// element.
        /// </summary>
        private bool _useUniversalEditor;

        public CommandParameterNode(ICommandParameter cp, ParameterViewDataElement parameterViewData, bool useUniversalEditor)
            : this(cp, parameterViewData)
        {
            // Runs after the chained constructor, so the view data is already assigned when the
            // flag is set.
            UseUniversalEditor = useUniversalEditor;
        }

        public CommandParameterNode(ICommandParameter cp, ParameterViewDataElement parameterViewData)
            : base(cp)
        {
            // May be null, as when option children are built, and every member below checks for
            // that before using it.
            ViewDataElement = parameterViewData;
        }

        /// <summary>
        /// Null when the wrapped item is not an ICommandParameter, and most members dereference it
        /// without a check.
        /// </summary>
        internal ICommandParameter CommandParameter
        {
            get
            {
                return Item as ICommandParameter;
            }
        }

        internal override string Text
        {
            get
            {
                string localized = null;
                if (ViewDataElement != null)
                {
                    // A null resource string falls through to the parameter's own text.
                    localized = ViewDataElement.GetResourceString(ViewDataElement.RecourceID);
                }
                if (localized != null) return localized;

                return CommandParameter.Text;
            }
        }

        internal override bool ReadOnly
        {
            get
            {
                // The result is the OR of this node's view-data flag and that of every
                // data-provider parameter's node, so one read-only provider makes this row
                // read-only too.
                bool readOnly = false;
                if (ViewDataElement != null)
                {
                    readOnly = ViewDataElement.ReadOnly;
                }
                CommandModel.FindAllDataProviderCommandParameters(ExecCommand, CommandParameter).ForEach(cp =>
                {
                    // The tree is searched from its root on every read, and providers whose node
                    // is missing or has no view data add nothing.
                    var node = this.FindRoot().FindItemNode(cp);
                    if (node != null && node.ViewDataElement != null)
                    {
                        readOnly |= node.ViewDataElement.ReadOnly;
                    }
                });
                return readOnly;
            }
        }

        internal override object Value
        {
            get
            {
                var propertyDescriptor = GetPropertyDescriptor();
                if (propertyDescriptor == null)
                {
                    // A byte gets its binary form appended, so 5 shows as "5 (00000101)" and the
                    // returned Value is a string, not a byte.
                    if (CommandParameter.Value is byte)
                    {
                        return string.Format("{0} ({1})",
                            CommandParameter.Value,
                            Convert.ToString((byte)CommandParameter.Value, 2).PadLeft(8, '0'));
                    }
                    return CommandParameter.Value;
                }
                try
                {
                    // Any exception while reading the linked property turns into the
                    // incompatible-types message instead of a value.
                    return propertyDescriptor.GetValue(CommandParameter.Parent);
                }
                catch
                {
                    return Properties.Resources.LinkIncompatibleTypes;
                }
            }
        }

        internal bool UseUniversalEditor
        {
            get { return _useUniversalEditor; }
            set { _useUniversalEditor = value; }
        }

        internal override string BuildTextToolTip()
        {
            string tooltip = string.Empty;
            if (ViewDataElement != null)
            {
                // With no view data the tooltip stays empty.
                tooltip = ViewDataElement.GetResourceDescription(ViewDataElement.RecourceID);
            }
            return tooltip;
        }

        /// <summary>
        /// Priority: a non-empty format string wraps the converter for the value's runtime type,
        /// then the descriptor's converter, then the value's own converter, and null only when
        /// nothing applies and the value is null.
        /// </summary>
        internal override TypeConverter GetTypeConverter()
        {
            if (ViewDataElement != null && Value != null && !string.IsNullOrEmpty(ViewDataElement.FormatString))
            {
                return new FormattedTypeConverter(TypeDescriptor.GetConverter(Value), ViewDataElement.FormatString);
            }
            var propertyDescriptor = GetPropertyDescriptor();
            if (propertyDescriptor != null)
            {
                return propertyDescriptor.Converter;
            }
            if (Value == null) return null;
            return TypeDescriptor.GetConverter(Value);
        }

        internal string ValueFormattedAsString()
        {
            TypeConverter typeConverter = GetTypeConverter();
            // The literal "null?" is shown when no converter could be found.
            if (typeConverter == null)
                return "null?";
            return typeConverter.ConvertTo(Value, typeof(string)) as string;
        }

        internal override void GetCellDataForTextColumn(CellData cellData)
        {
            base.GetCellDataForTextColumn(cellData);
            // Only a non-empty format string replaces whatever format the base class set.
            if (ViewDataElement == null)
            {
                return;
            }
            if (ViewDataElement.FormatString == null)
            {
                return;
            }
            if (ViewDataElement.FormatString == "")
            {
                return;
            }
            cellData.Format = ViewDataElement.FormatString;
        }

        internal override void GetCellDataForValueColumn(CellData cellData)
        {
            base.GetCellDataForValueColumn(cellData);

            UITypeEditor editor = null;
            var propertyDescriptor = GetPropertyDescriptor();
            if (propertyDescriptor != null)
            {
                // The descriptor's converter is used unless a format string below replaces it.
                cellData.TypeConverter = propertyDescriptor.Converter;

                var editorAttribute = propertyDescriptor.Attributes[typeof(EditorAttribute)] as EditorAttribute;
                if (editorAttribute != null)
                {
                    // The editor type is built from the EditorAttribute's type name, and the
                    // instance is kept only if it is a UITypeEditor.
                    editor = Activator.CreateInstance(Type.GetType(editorAttribute.EditorTypeName)) as UITypeEditor;
                    if (editor != null)
                    {
                        cellData.TypeEditor = editor;
                    }
                }
            }


            // Cleared so that a format set by the base call is dropped unless the view data
            // supplies its own.
            cellData.Format = null;
            if (ViewDataElement != null)
            {
                if (!string.IsNullOrEmpty(ViewDataElement.FormatString))
                {
                    cellData.Format = ViewDataElement.FormatString;
                    if (Value != null)
                    {
                        // Overrides the descriptor's converter so the displayed text follows the
                        // format string.
                        cellData.TypeConverter = new FormattedTypeConverter(TypeDescriptor.GetConverter(Value), ViewDataElement.FormatString);
                    }
                }

                // With view data, the universal text-box editor is offered unless the row is
                // read-only. Without view data it is offered only when UseUniversalEditor was set.
                if (!ReadOnly)
                {
                    cellData.Editor = new CellEditor(EcoUniversalTextboxEditor.DefaultInstance);
                }
            }
            else
            {
                if (UseUniversalEditor)
                {
                    cellData.Editor = new CellEditor(EcoUniversalTextboxEditor.DefaultInstance);
                }
            }
        }

        private IExecCommand ExecCommand
        {
            get { return CommandParameter.Parent; }
        }

        /// <summary>
        /// Name precedence: the parameter's PropertyName, then a PropertyViewDataElement's
        /// PropertyName, then a ParameterViewDataElement's ParameterName, with the later check
        /// winning. An unknown name yields null, and callers fall back to CommandParameter.Value.
        /// </summary>
        private PropertyDescriptor GetPropertyDescriptor()
        {
            string propertyName = CommandParameter.PropertyName;
            if (ViewDataElement is PropertyViewDataElement)
            {
                propertyName = ((PropertyViewDataElement)ViewDataElement).PropertyName;
            }
            if (ViewDataElement is ParameterViewDataElement)
            {
                propertyName = ((ParameterViewDataElement)ViewDataElement).ParameterName;
            }
            return TypeDescriptor.GetProperties(ExecCommand)[propertyName];
        }

        internal override bool SetValue(Row row, object oldValue, object newValue)
        {
            var propertyDescriptor = GetPropertyDescriptor();
            // A read-only or missing descriptor sends the write to the parameter value instead.
            // The method reports true in every case.
            if (propertyDescriptor != null && !propertyDescriptor.IsReadOnly)
            {
                propertyDescriptor.SetValue(ExecCommand, newValue);
            }
            else
            {
                CommandParameter.Value = newValue;
            }
            return true;
        }

        public object GetContextInfoObject()
        {
            return CommandParameter;
        }

        /// <summary>
        /// For a parent whose ViewDataID is "Cv" and a parameter named "Scanrate" this gives
        /// "Cv+Scanrate". It is empty when the parameter or its parent is missing.
        /// </summary>
        public override string ProfileItemID
        {
            get
            {
                if (this.CommandParameter == null || this.CommandParameter.Parent == null)
                    return string.Empty;
                else
                    return string.Format("{0}+{1}", this.CommandParameter.Parent.ViewDataID, this.CommandParameter.Name);
            }
        }

        #region SetpointParameters
        /// <summary>
        /// Null unless the parent is an ISetpointApplier that can apply relative setpoints and the
        /// parameter is a CommandHParameter holding an HSetpointParameter.
        /// </summary>
        private HSetpointParameter CommandParameterAsHSetpointParameter
        {
            get
            {
                var setpointApplyer = this.ExecCommand as ISetpointApplier;
                if (setpointApplyer == null)
                    return null;
                if (!setpointApplyer.CanApplyRelativeSetpoints)
                    return null;
                var hobjectParam = this.CommandParameter as CommandHParameter;
                if (hobjectParam == null)
                    return null;
                return hobjectParam.HParameter as HSetpointParameter;
            }
        }

        public bool ShowSetpointReference
        {
            get { return CommandParameterAsHSetpointParameter != null; }
        }

        /// <summary>
        /// The getter dereferences the setpoint parameter without a check, so it is valid only when
        /// ShowSetpointReference is true. The setter ignores false, so the two flags act like radio
        /// buttons, and the reference changes by setting the other one to true.
        /// </summary>
        public bool SetpointRelativeToReference
        {
            get
            {
                return CommandParameterAsHSetpointParameter.RelativeTo == SetpointReference.ReferencePotential;
            }
            set
            {
                if (value) CommandParameterAsHSetpointParameter.RelativeTo = SetpointReference.ReferencePotential;
            }
        }

        public bool SetpointRelativeToOCP
        {
            get
            {
                return CommandParameterAsHSetpointParameter.RelativeTo == SetpointReference.OpenCircuitPotential;
            }
            set
            {
                if (value) CommandParameterAsHSetpointParameter.RelativeTo = SetpointReference.OpenCircuitPotential;
            }
        }
        #endregion
    }
}
