using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Infralution.Controls.VirtualTree;

namespace LanvaVan.Shared.ProcedureSetup
{
    /// <summary>
    /// Text box used as cell editor in the procedure tree. The value is typed as text and turned
    /// into a value through the cell's type converter; when the cell has a type editor (or its
    /// converter offers standard values) a button at the right opens that editor. The editor is its
    /// own type descriptor context and editor service, so dialog editors can find their owner form.
    /// </summary>
    public class EcoUniversalTextboxEditor : TextBox, ITypeDescriptorContext, IWindowsFormsEditorService
    {
        private static EcoUniversalTextboxEditor _defaultInstance;

        private readonly EditorButton _editorButton;
        private object _value;
        private string _valueText = string.Empty;
        private ToolStripDropDown _dropDown;

        public EcoUniversalTextboxEditor()
        {
            BorderStyle = BorderStyle.None;
            _editorButton = new EditorButton();
            _editorButton.Text = "...";
            _editorButton.Dock = DockStyle.Right;
            _editorButton.Width = 18;
            _editorButton.Cursor = Cursors.Default;
            _editorButton.FlatStyle = FlatStyle.Flat;
            _editorButton.Visible = false;
            _editorButton.Click += EditorButton_Click;
            Controls.Add(_editorButton);
        }

        /// <summary>
        /// The editor shared by all cells that don't bring their own.
        /// </summary>
        public static EcoUniversalTextboxEditor DefaultInstance
        {
            get
            {
                if (_defaultInstance == null || _defaultInstance.IsDisposed)
                {
                    _defaultInstance = new EcoUniversalTextboxEditor();
                }
                return _defaultInstance;
            }
        }

        /// <summary>
        /// The type editor of the cell being edited, or null.
        /// </summary>
        public UITypeEditor Editor { get; set; }

        /// <summary>
        /// The type converter used to show and parse the value.
        /// </summary>
        public TypeConverter TypeConverter { get; set; }

        /// <summary>
        /// Format string for formattable values.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Set when the edit is abandoned; the value then stays as it was when the edit started.
        /// </summary>
        public bool EditCancelled { get; set; }

        /// <summary>
        /// Raised after the type editor closed; a handler that cancels makes the editor go back to
        /// the value it had before the type editor opened.
        /// </summary>
        public event CancelEventHandler EditorClosed;

        /// <summary>
        /// The value being edited. Setting it takes over the type converter and type editor of the
        /// cell the editor is placed on; reading it parses the typed text when it was changed.
        /// </summary>
        public object Value
        {
            get
            {
                if (EditCancelled || Text == _valueText)
                {
                    return _value;
                }
                return ParseText(Text);
            }
            set
            {
                TakeCellData();
                SetValueText(value);
                SelectAll();
            }
        }

        /// <summary>
        /// The item of the row being edited.
        /// </summary>
        public object Instance { get; private set; }

        PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor
        {
            get { return null; }
        }

        bool ITypeDescriptorContext.OnComponentChanging()
        {
            return true;
        }

        void ITypeDescriptorContext.OnComponentChanged()
        {
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(IWindowsFormsEditorService) || serviceType == typeof(ITypeDescriptorContext))
            {
                return this;
            }
            return GetService(serviceType);
        }

        void IWindowsFormsEditorService.CloseDropDown()
        {
            if (_dropDown != null)
            {
                _dropDown.Close();
            }
        }

        void IWindowsFormsEditorService.DropDownControl(Control control)
        {
            var host = new ToolStripControlHost(control);
            host.Margin = Padding.Empty;
            host.Padding = Padding.Empty;
            host.AutoSize = false;
            host.Size = new Size(Math.Max(Width, control.Width), control.Height);
            // One drop down serves every edit and is not disposed: under Mono a closed drop down
            // keeps the keyboard capture until the next click outside it, which reaches it.
            if (_dropDown == null)
            {
                _dropDown = new ToolStripDropDown();
                _dropDown.Padding = Padding.Empty;
            }
            _dropDown.Items.Add(host);
            _dropDown.Show(this, new Point(0, Height));
            control.Focus();
            // The editor service call returns only when the drop down is closed, as the type
            // editors expect.
            while (_dropDown.Visible)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(1);
            }
            _dropDown.Items.Remove(host);
        }

        DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog)
        {
            return dialog.ShowDialog(FindForm());
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Alt+Down opens the type editor, as in a combo box.
            if (e.KeyCode == Keys.Down && e.Alt && _editorButton.Visible)
            {
                e.Handled = e.SuppressKeyPress = true;
                OpenEditor();
                return;
            }
            base.OnKeyDown(e);
        }

        private void EditorButton_Click(object sender, EventArgs e)
        {
            OpenEditor();
        }

        /// <summary>
        /// Opens the cell's type editor (or the list of standard values) on the current value and
        /// shows the value it hands back.
        /// </summary>
        private void OpenEditor()
        {
            object oldValue = Value;
            object newValue;
            if (Editor != null)
            {
                newValue = Editor.EditValue(this, this, oldValue);
            }
            else
            {
                newValue = SelectStandardValue(oldValue);
            }
            SetValueText(newValue);

            var e = new CancelEventArgs();
            if (!EditCancelled && EditorClosed != null)
            {
                EditorClosed(this, e);
            }
            if (e.Cancel && !IsDisposed)
            {
                SetValueText(oldValue);
            }
        }

        private object SelectStandardValue(object oldValue)
        {
            ICollection values = TypeConverter.GetStandardValues(this);
            if (values == null)
            {
                return oldValue;
            }
            var list = new ListBox();
            list.BorderStyle = BorderStyle.FixedSingle;
            list.IntegralHeight = true;
            foreach (object value in values)
            {
                list.Items.Add(new StandardValue(value, FormatValue(value)));
                if (Equals(value, oldValue))
                {
                    list.SelectedIndex = list.Items.Count - 1;
                }
            }
            list.Height = Math.Min(12, Math.Max(1, list.Items.Count)) * list.ItemHeight + 4;
            object selected = oldValue;
            IWindowsFormsEditorService service = this;
            list.Click += (sender, args) =>
            {
                if (list.SelectedItem != null)
                {
                    selected = ((StandardValue)list.SelectedItem).Value;
                }
                service.CloseDropDown();
            };
            list.KeyDown += (sender, args) =>
            {
                if (args.KeyCode == Keys.Enter && list.SelectedItem != null)
                {
                    selected = ((StandardValue)list.SelectedItem).Value;
                    service.CloseDropDown();
                }
                else if (args.KeyCode == Keys.Escape)
                {
                    service.CloseDropDown();
                }
            };
            service.DropDownControl(list);
            list.Dispose();
            return selected;
        }

        /// <summary>
        /// Finds the cell this editor is placed on (the tree puts the editor in a panel over the
        /// cell) and takes its converter, type editor, format and row item.
        /// </summary>
        private void TakeCellData()
        {
            Editor = null;
            TypeConverter = null;
            Format = null;
            Instance = null;
            Control host = Parent;
            VirtualTree tree = host == null ? null : host.Parent as VirtualTree;
            if (tree == null)
            {
                UpdateButton();
                return;
            }
            foreach (Widget widget in tree.Widgets)
            {
                var panelWidget = widget as PanelWidget;
                if (panelWidget == null)
                {
                    continue;
                }
                foreach (RowWidget rowWidget in panelWidget.RowWidgets)
                {
                    foreach (Column column in tree.Columns)
                    {
                        CellWidget cellWidget = rowWidget.GetCellWidget(column);
                        if (cellWidget != null && cellWidget.Bounds == host.Bounds && cellWidget.EditorControl == this)
                        {
                            CellData cellData = cellWidget.CellData;
                            Editor = cellData.TypeEditor;
                            TypeConverter = cellData.TypeConverter;
                            Format = cellData.Format;
                            Instance = rowWidget.Row.Item;
                            UpdateButton();
                            return;
                        }
                    }
                }
            }
            UpdateButton();
        }

        private void UpdateButton()
        {
            bool standardValues = TypeConverter != null && TypeConverter.GetStandardValuesSupported(this);
            _editorButton.Visible = Editor != null || standardValues;
            _editorButton.Text = (Editor != null && Editor.GetEditStyle(this) == UITypeEditorEditStyle.Modal) ? "..." : "v";
        }

        private void SetValueText(object value)
        {
            _value = value;
            _valueText = FormatValue(value);
            Text = _valueText;
        }

        private string FormatValue(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (!string.IsNullOrEmpty(Format) && value is IFormattable)
            {
                return ((IFormattable)value).ToString(Format, CultureInfo.CurrentCulture);
            }
            if (TypeConverter != null && TypeConverter.CanConvertTo(this, typeof(string)))
            {
                return TypeConverter.ConvertToString(this, CultureInfo.CurrentCulture, value) ?? string.Empty;
            }
            return value.ToString();
        }

        /// <summary>
        /// Turns typed text into a value: through the cell's converter, else the converter of the
        /// value's type; a value that is a string takes the text as it is.
        /// </summary>
        private object ParseText(string text)
        {
            if (TypeConverter != null && TypeConverter.CanConvertFrom(this, typeof(string)))
            {
                return TypeConverter.ConvertFromString(this, CultureInfo.CurrentCulture, text);
            }
            if (_value != null && !(_value is string))
            {
                TypeConverter converter = TypeDescriptor.GetConverter(_value.GetType());
                if (converter.CanConvertFrom(typeof(string)))
                {
                    return converter.ConvertFromString(this, CultureInfo.CurrentCulture, text);
                }
            }
            return text;
        }

        /// <summary>
        /// A button that does not take the focus from the text, so opening the editor does not end
        /// the edit.
        /// </summary>
        private class EditorButton : Button
        {
            public EditorButton()
            {
                SetStyle(ControlStyles.Selectable, false);
            }
        }

        private class StandardValue
        {
            public StandardValue(object value, string text)
            {
                Value = value;
                Text = text;
            }

            public object Value { get; private set; }

            public string Text { get; private set; }

            public override string ToString()
            {
                return Text;
            }
        }
    }
}
