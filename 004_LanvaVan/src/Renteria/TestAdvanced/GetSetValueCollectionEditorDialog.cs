using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Renteria.TestAdvanced
{
    /// <summary>
    /// Dialog that edits a list of get/set values: pick a module and one of the values it supports
    /// to add it, select a value to edit it in the property grid or remove it. DataSource is only
    /// changed on OK; a cancelled dialog leaves the caller's list as it was.
    /// </summary>
    internal class GetSetValueCollectionEditorDialog : Form
    {
        private readonly ComboBox _modules = new ComboBox();
        private readonly ComboBox _names = new ComboBox();
        private readonly ListBox _values = new ListBox();
        private readonly PropertyGrid _propertyGrid = new PropertyGrid();
        private List<GetSetValue> _dataSource = new List<GetSetValue>();

        public GetSetValueCollectionEditorDialog()
        {
            _modules.DropDownStyle = ComboBoxStyle.DropDownList;
            _modules.Dock = DockStyle.Top;
            _modules.SelectedIndexChanged += (s, e) => FillNames();
            _names.DropDownStyle = ComboBoxStyle.DropDownList;
            _names.Dock = DockStyle.Top;
            _values.Dock = DockStyle.Left;
            _values.Width = 200;
            _values.SelectedIndexChanged += (s, e) => _propertyGrid.SelectedObject = _values.SelectedItem;
            _propertyGrid.Dock = DockStyle.Fill;

            Button btnAdd = new Button { Text = "Add", Dock = DockStyle.Top };
            btnAdd.Click += (s, e) => AddSelectedName();
            Button btnRemove = new Button { Text = "Remove", Dock = DockStyle.Bottom };
            btnRemove.Click += (s, e) => { if (_values.SelectedItem != null) _values.Items.Remove(_values.SelectedItem); };
            Button btnOK = new Button { Text = LanvaVan.Properties.Resource.ButtonOK, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            btnOK.Click += (s, e) => { _dataSource = new List<GetSetValue>(); foreach (GetSetValue v in _values.Items) _dataSource.Add(v); };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };

            Controls.Add(_propertyGrid);
            Controls.Add(_values);
            Controls.Add(btnRemove);
            Controls.Add(btnAdd);
            Controls.Add(_names);
            Controls.Add(_modules);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(600, 480);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Get/set values";
        }

        /// <summary>Offers the values of a module that describes its get/set values.</summary>
        public void AddHObject(HObjectBase hObject)
        {
            if (hObject is IGetSetValueDescriptor)
                _modules.Items.Add(hObject);
            if (_modules.SelectedIndex < 0 && _modules.Items.Count > 0)
                _modules.SelectedIndex = 0;
        }

        public List<GetSetValue> DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value ?? new List<GetSetValue>();
                _values.Items.Clear();
                foreach (GetSetValue v in _dataSource)
                    _values.Items.Add(v);
            }
        }

        private void FillNames()
        {
            _names.Items.Clear();
            IGetSetValueDescriptor d = _modules.SelectedItem as IGetSetValueDescriptor;
            if (d == null)
                return;
            foreach (string name in d.GetGetSetValueDescriptor().GetSupportValueNames())
                _names.Items.Add(name);
        }

        private void AddSelectedName()
        {
            IGetSetValueDescriptor d = _modules.SelectedItem as IGetSetValueDescriptor;
            string name = _names.SelectedItem as string;
            if (d == null || name == null)
                return;
            GetSetValueDescriptor descriptor = d.GetGetSetValueDescriptor();
            _values.Items.Add(new GetSetValue(descriptor.Target, descriptor.GetValueID(name), name));
        }
    }
}
