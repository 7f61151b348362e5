using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Utils.ComponentModel
{
	/// <summary>
	/// Dialog that edits a list in place: the items on the left, the selected one in a property
	/// grid on the right, and buttons to add an item of one of the given types, remove one, or
	/// move one up or down. The caller decides what OK or Cancel mean for the list.
	/// </summary>
	public class GenericListEditorForm : Form
	{
		private readonly List<Type> _types = new List<Type>();
		private readonly ListBox _listBox;
		private readonly ComboBox _typeComboBox;
		private IList _source;

		public GenericListEditorForm()
		{
			Text = "List editor";
			ClientSize = new Size(600, 400);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;

			_listBox = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
			_listBox.SelectedIndexChanged += (sender, e) => PropertyGrid.SelectedObject = _listBox.SelectedItem;
			PropertyGrid = new PropertyGrid { Dock = DockStyle.Fill };
			PropertyGrid.PropertyValueChanged += (sender, e) => RefreshItems(_listBox.SelectedIndex);

			_typeComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
			Button buttonAdd = new Button { Text = "Add" };
			buttonAdd.Click += (sender, e) => AddItem();
			Button buttonRemove = new Button { Text = "Remove" };
			buttonRemove.Click += (sender, e) => RemoveItem();
			ButtonUp = new Button { Text = "Up" };
			ButtonUp.Click += (sender, e) => MoveItem(-1);
			ButtonDown = new Button { Text = "Down" };
			ButtonDown.Click += (sender, e) => MoveItem(1);
			FlowLayoutPanel listButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
			listButtons.Controls.AddRange(new Control[] { _typeComboBox, buttonAdd, buttonRemove, ButtonUp, ButtonDown });

			SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };
			split.Panel1.Controls.Add(_listBox);
			split.Panel1.Controls.Add(listButtons);
			split.Panel2.Controls.Add(PropertyGrid);

			Controls.Add(split);
			DialogButtons.AddOkCancel(this, out _, out _);
		}

		/// <param name="types">The types of item the Add button can make.</param>
		public GenericListEditorForm(IEnumerable<Type> types)
			: this()
		{
			SetTypes(types);
		}

		/// <param name="types">The types of item the Add button can make.</param>
		public GenericListEditorForm(params Type[] types)
			: this((IEnumerable<Type>)types)
		{
		}

		public PropertyGrid PropertyGrid { get; private set; }

		public Button ButtonUp { get; private set; }

		public Button ButtonDown { get; private set; }

		/// <summary>
		/// Gets or sets the list that is edited.
		/// </summary>
		public IList Source
		{
			get { return _source; }
			set
			{
				_source = value;
				RefreshItems(-1);
			}
		}

		public int SelectedIndex
		{
			get { return _listBox.SelectedIndex; }
			set { _listBox.SelectedIndex = value; }
		}

		protected void SetTypes(IEnumerable<Type> types)
		{
			_types.Clear();
			_typeComboBox.Items.Clear();
			foreach (Type type in types)
			{
				if (!type.IsAbstract && !type.IsInterface && type.GetConstructor(Type.EmptyTypes) != null)
				{
					_types.Add(type);
					_typeComboBox.Items.Add(type.Name);
				}
			}
			_typeComboBox.Enabled = _types.Count > 0;
			if (_types.Count > 0)
			{
				_typeComboBox.SelectedIndex = 0;
			}
		}

		private void RefreshItems(int selectedIndex)
		{
			_listBox.BeginUpdate();
			_listBox.Items.Clear();
			if (_source != null)
			{
				foreach (object item in _source)
				{
					_listBox.Items.Add(item);
				}
			}
			_listBox.EndUpdate();
			if (selectedIndex >= 0 && selectedIndex < _listBox.Items.Count)
			{
				_listBox.SelectedIndex = selectedIndex;
			}
		}

		private void AddItem()
		{
			if (_source == null || _typeComboBox.SelectedIndex < 0)
			{
				return;
			}
			object item = Activator.CreateInstance(_types[_typeComboBox.SelectedIndex]);
			_source.Add(item);
			RefreshItems(_source.Count - 1);
		}

		private void RemoveItem()
		{
			int index = _listBox.SelectedIndex;
			if (_source == null || index < 0)
			{
				return;
			}
			_source.RemoveAt(index);
			RefreshItems(Math.Min(index, _source.Count - 1));
		}

		private void MoveItem(int step)
		{
			int index = _listBox.SelectedIndex;
			int newIndex = index + step;
			if (_source == null || index < 0 || newIndex < 0 || newIndex >= _source.Count)
			{
				return;
			}
			object item = _source[index];
			_source.RemoveAt(index);
			_source.Insert(newIndex, item);
			RefreshItems(newIndex);
		}
	}
}
