using System;
using System.ComponentModel;
using System.Drawing.Design;
using Infralution.Controls.VirtualTree;
using LanvaVan.Shared.ViewData;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureSetup
{
    /// <summary>
    /// Tree node for one property of a command that the view data lists; the node's item is the
    /// property name, and it reads and writes the property through its descriptor.
    /// </summary>
    internal class PropertyDescriptorNode : ItemNodeBase
    {
        private readonly IExecCommand _execCommand;

        public PropertyDescriptorNode(IExecCommand execCommand, string propertyName, ViewDataElement viewData)
            : base(propertyName)
        {
            _execCommand = execCommand;
            ViewDataElement = viewData;
        }

        internal IExecCommand ExecCommand
        {
            get { return _execCommand; }
        }

        internal string PropertyName
        {
            get { return Item as string; }
        }

        /// <summary>
        /// Null when the command has no property of that name.
        /// </summary>
        protected PropertyDescriptor GetPropertyDescriptor()
        {
            if (ExecCommand == null || PropertyName == null)
            {
                return null;
            }
            return TypeDescriptor.GetProperties(ExecCommand)[PropertyName];
        }

        /// <summary>
        /// A localized name from the view data wins, then the property's display name.
        /// </summary>
        internal override string Text
        {
            get
            {
                string localized = null;
                if (ViewDataElement != null)
                {
                    localized = ViewDataElement.GetResourceString(ViewDataElement.RecourceID);
                }
                if (localized != null) return localized;

                var propertyDescriptor = GetPropertyDescriptor();
                return propertyDescriptor != null ? propertyDescriptor.DisplayName : PropertyName;
            }
        }

        internal override bool ReadOnly
        {
            get { return ViewDataElement != null && ViewDataElement.ReadOnly; }
        }

        internal override string BuildTextToolTip()
        {
            string tooltip = string.Empty;
            if (ViewDataElement != null)
            {
                tooltip = ViewDataElement.GetResourceDescription(ViewDataElement.RecourceID);
            }
            return tooltip;
        }

        /// <summary>
        /// A getter that throws shows the incompatible-types text instead of breaking the cell.
        /// </summary>
        internal override object Value
        {
            get
            {
                var propertyDescriptor = GetPropertyDescriptor();
                if (propertyDescriptor == null)
                {
                    return null;
                }
                try
                {
                    return propertyDescriptor.GetValue(ExecCommand);
                }
                catch
                {
                    return Properties.Resources.LinkIncompatibleTypes;
                }
            }
        }

        /// <summary>
        /// View-data format first, then the property's converter, then the value's own converter.
        /// </summary>
        internal override TypeConverter GetTypeConverter()
        {
            object value = Value;
            if (ViewDataElement != null && value != null && !string.IsNullOrEmpty(ViewDataElement.FormatString))
            {
                return new FormattedTypeConverter(TypeDescriptor.GetConverter(value), ViewDataElement.FormatString);
            }
            var propertyDescriptor = GetPropertyDescriptor();
            if (propertyDescriptor != null)
            {
                return propertyDescriptor.Converter;
            }
            return base.GetTypeConverter();
        }

        /// <summary>
        /// The editor named on the property comes before the one registered for the value's type.
        /// </summary>
        internal override UITypeEditor GetUITypeEditor()
        {
            var propertyDescriptor = GetPropertyDescriptor();
            if (propertyDescriptor != null)
            {
                var editor = propertyDescriptor.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
                if (editor != null)
                {
                    return editor;
                }
            }
            return base.GetUITypeEditor();
        }

        internal string ValueFormattedAsString()
        {
            TypeConverter typeConverter = GetTypeConverter();
            if (typeConverter == null)
                return "null?";
            return typeConverter.ConvertTo(Value, typeof(string)) as string;
        }

        internal override void GetCellDataForValueColumn(CellData cellData)
        {
            base.GetCellDataForValueColumn(cellData);
            cellData.TypeConverter = GetTypeConverter();
            cellData.Format = null;
            if (ViewDataElement != null && !string.IsNullOrEmpty(ViewDataElement.FormatString))
            {
                cellData.Format = ViewDataElement.FormatString;
            }

            if (ReadOnly)
            {
                return;
            }

            cellData.Editor = new CellEditor(EcoUniversalTextboxEditor.DefaultInstance);
            cellData.Editor.InitializeControl += Editor_InitializeControl;
            cellData.TypeEditor = GetUITypeEditor();
        }

        /// <summary>
        /// Writes the property when it can be written; reports failure otherwise.
        /// </summary>
        internal override bool SetValue(Row row, object oldValue, object newValue)
        {
            var propertyDescriptor = GetPropertyDescriptor();
            if (propertyDescriptor == null || propertyDescriptor.IsReadOnly)
            {
                return false;
            }
            propertyDescriptor.SetValue(ExecCommand, newValue);
            return base.SetValue(row, oldValue, newValue);
        }

        public override string ProfileItemID
        {
            get
            {
                if (ExecCommand == null)
                    return string.Empty;
                return string.Format("{0}+{1}", ExecCommand.ViewDataID, PropertyName);
            }
        }

        /// <summary>
        /// The editor is shared, so the close handler is attached for each edit and only acts for
        /// the node being edited.
        /// </summary>
        private void Editor_InitializeControl(object sender, CellEditorInitializeEventArgs e)
        {
            var editor = e.Control as EcoUniversalTextboxEditor;
            if (editor == null)
            {
                return;
            }
            editor.EditorClosed -= EditorBox_EditorClosed;
            editor.EditorClosed += EditorBox_EditorClosed;
        }

        private void EditorBox_EditorClosed(object sender, CancelEventArgs e)
        {
            var editor = sender as EcoUniversalTextboxEditor;
            if (editor == null || editor.Instance != this)
            {
                return;
            }
            editor.EditorClosed -= EditorBox_EditorClosed;
            OnEditorBox_EditorClosed(editor, e);
        }

        /// <summary>
        /// Called when the type editor of this node closed: unless cancelled the edited value is
        /// stored at once.
        /// </summary>
        protected virtual void OnEditorBox_EditorClosed(EcoUniversalTextboxEditor editor, CancelEventArgs e)
        {
            if (e.Cancel)
            {
                return;
            }
            ProcedureSetupControl control = FindSetupControl(editor);
            if (control != null)
            {
                control.CompleteEditForItem(this);
            }
        }
    }
}
