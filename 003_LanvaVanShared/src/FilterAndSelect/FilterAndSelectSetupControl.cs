using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Shared.FilterAndSelect.Filters;
using Infralution.Controls.VirtualTree;
using LanvaVan.Shared.FilterAndSelect.RowBindings;
using System.Drawing;
using System.ComponentModel.Design;
using System.Drawing.Design;
using LanvaVan.Utils;
using System.ComponentModel;
using System.Windows.Forms.Design;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.FilterAndSelect
{
	/// <summary>
	/// Modal editor for a segment value. The dialog works on a clone, so cancelling leaves the
	/// original segment untouched.
	/// </summary>
	class SegmentUITypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var f = new SegmentEditorDialog();
			if (value is IndexedCommandParameterSegment)
			{
				// Cloning before editing keeps the caller's segment unchanged unless the dialog
				// returns OK.
				f.Segment = ((IndexedCommandParameterSegment)value).Clone() as IndexedCommandParameterSegment;
			}
			if (f.ShowDialog() == DialogResult.OK)
			{
				return f.Segment;
			}
			// On cancel the base editor's result is returned, so the value stays as it was.
			return base.EditValue(context, provider, value);
		}
	}
	/// <summary>
	/// A filter and select viritual-tree control
	/// </summary>
	class FilterAndSelectSetupControl : VirtualTree
	{
		private Column _columnFilterSelector;
		private Column _columnValue;
		private readonly CellEditor _textBoxCellEditor = new CellEditor();
		private readonly TextBox _txtValue = new TextBox();

		private readonly CellEditor _universalTextBoxCellEditor = new CellEditor();
		private readonly LanvaVan.Shared.ProcedureSetup.EcoUniversalTextboxEditor _universalTextValue = new LanvaVan.Shared.ProcedureSetup.EcoUniversalTextboxEditor();

		public FilterAndSelectSetupControl()
		{
			InitializeVirtualTree();
		}


		/// <summary>
		/// Initializes the virtual tree
		/// </summary>
		protected void InitializeVirtualTree()
		{
			// create the value cell textbox
			_textBoxCellEditor.Control = this._txtValue;
			// Editors are registered with the tree before any cell binding below refers to them.
			Editors.Add(_textBoxCellEditor);

			_universalTextBoxCellEditor.Control = this._universalTextValue;
			Editors.Add(_universalTextBoxCellEditor);

			// create the tree columns
			_columnFilterSelector = new Column();
			_columnFilterSelector.Caption = LanvaVan.Shared.Properties.Resources.Name;
			Columns.Add(_columnFilterSelector);
			_columnValue = new Column();
			_columnValue.Caption = LanvaVan.Shared.Properties.Resources.Index;
			Columns.Add(_columnValue);

			// create and add the bindings...
			// for filters
			var filterRowBinding = new FilterRowBinding();
			filterRowBinding.CellBindings.Add(new ObjectCellBinding(_columnFilterSelector, "Name"));
			RowBindings.Add(filterRowBinding);
			// for property_selectors
			var selectorTextCellBinding = new ObjectCellBinding(_columnFilterSelector, "Text");
			selectorTextCellBinding.Editor = _textBoxCellEditor;

			var indexCellBinding = new ObjectCellBinding(_columnValue, "Index");
			indexCellBinding.Editor = _textBoxCellEditor;
			var indexedPropertySelectorRowBinding = new IndexedPropertySelectorRowBinding();
			indexedPropertySelectorRowBinding.CellBindings.Add(selectorTextCellBinding);
			indexedPropertySelectorRowBinding.CellBindings.Add(indexCellBinding);

			// for command parameter segment
			var segmentCellBinding = new ObjectCellBinding(_columnValue, "Segment");
			segmentCellBinding.Editor = _universalTextBoxCellEditor;
			var indexedCommandParameterSelectorRowBinding = new IndexedCommandParameterSelectorRowBinding();
			indexedCommandParameterSelectorRowBinding.CellBindings.Add(selectorTextCellBinding);
			indexedCommandParameterSelectorRowBinding.CellBindings.Add(segmentCellBinding);

			// for command parameter segment
			RowBindings.Add(indexedCommandParameterSelectorRowBinding);

			RowBindings.Add(indexedPropertySelectorRowBinding);

			// for selectors only: no index --> single text cell binding to the _columnFilterSelector
			var selectorRowBinding = new SelectorRowBinding();
			selectorRowBinding.CellBindings.Add(new ObjectCellBinding(_columnFilterSelector, "Text"));
			RowBindings.Add(selectorRowBinding);
		}


		/// <summary>
		/// The filter with the selectors - shown in the virtual tree
		/// </summary>
		public FilterBase Filter
		{
			// Null when the data source is not a FilterBase.
			get
			{
				return this.DataSource as FilterBase;
			}
			set
			{
				this.DataSource = value;
			}
		}

		/// <summary>
		/// Retrieves the selected object in the virtual tree
		/// </summary>
		public object SelectedObject
		{
			get
			{
				return this.SelectedRow.Item;
			}
		}

		/// <summary>
		/// Expands the all rows and its children recursivly
		/// </summary>
		public void ExpandAll()
		{
			// Nothing to expand while no data source is set.
			if (this.RootRow == null)
			{
				return;
			}
			this.RootRow.Expand();
			this.RootRow.ExpandChildren(true);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			SizeColumns();
		}
		/// <summary>
		/// Sets the width of all columns
		/// </summary>
		private void SizeColumns()
		{
			// The name column takes the width left after the value column and a 60 pixel margin,
			// with a floor of 30. For example, a control 300 wide with a 100 wide value column
			// gives 140.
			int firstColumnWidth = this.Size.Width - _columnValue.Width - 60;
			if (firstColumnWidth < 30)
			{
				firstColumnWidth = 30;
			}
			if (firstColumnWidth > 200)
			{
				firstColumnWidth = 230;
			}
			_columnFilterSelector.Width = firstColumnWidth;
		}

		// handle the dekete event
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Delete unlinks the selected item from whatever holds it. Deleting the root filter
			// clears the whole tree.
			if (e.KeyCode == Keys.Delete)
			{
				if (SelectedItem is FilterBase)
				{
					// if the selected item was a filter
					if (((FilterBase)this.SelectedItem).ParentFilter != null)
					{
						// and the filter was a subfilter --> set subfilter of its parent to null
						((FilterBase)this.SelectedItem).ParentFilter.SubFilter = null;
					}
					else
					{
						// else if the filter was the root filter delete it
						this.Filter = null;
					}
				}
				if (SelectedItem is Selector)
				{
					// if the selected item is a selector
					if (this.SelectedRow.ParentRow.Item is FilterBase)
					{
						// and its parent is a filter --> remove the selector from filterous parent
						((FilterBase)this.SelectedRow.ParentRow.Item).Selectors.Remove(this.SelectedItem as Selector);
					}
					if (this.SelectedRow.ParentRow.Item is Selector)
					{
						// is its parent is a selector -->set subselector of its to null
						((Selector)this.SelectedRow.ParentRow.Item).SubSelector = null;
					}
				}
				// The key is marked handled and the rows are rebuilt from the changed model.
				e.Handled = true;
				this.UpdateRows(true);
			}
			base.OnKeyDown(e);
		}

		#region Drag and drop
		/// <summary>
		/// Only DragDropDataportal payloads get custom rules. Filters may drop before, after or
		/// onto filters. Selectors may drop onto filters, or after or onto selectors.
		/// </summary>
		protected override RowDropLocation AllowedRowDropLocations(Row row, System.Windows.Forms.IDataObject data)
		{
			var d = data.GetData(typeof(DragDropDataportal)) as DragDropDataportal;
			if (d == null)
			{
				return base.AllowedRowDropLocations(row, data);
			}
			if (d.DataObject is FilterBase && row.Item is FilterBase)
			{
				return RowDropLocation.Before | RowDropLocation.After | RowDropLocation.Over;
			}
			else if (d.DataObject is Selector)
			{
				if (row.Item is FilterBase)
				{
					return RowDropLocation.Over;
				}
				else if (row.Item is Selector)
				{
					return RowDropLocation.After | RowDropLocation.Over;
				}
			}
			return base.AllowedRowDropLocations(row, data);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
		}
		protected override void OnDragEnter(DragEventArgs e)
		{
			// For a portal payload any effect the source offers is accepted, so the row-level
			// checks decide.
			if (e.Data.GetDataPresent(typeof(DragDropDataportal)))
			{
				e.Effect = e.AllowedEffect;
			}
			else
			{
				base.OnDragEnter(e);
			}
		}
		/// <summary>
		/// Applies a drop to the model. Dropped objects are cloned in most branches, so the drag
		/// source keeps its own instance.
		/// </summary>
		protected override void OnRowDrop(Row row, RowDropLocation dropLocation, System.Windows.Forms.IDataObject data, DragDropEffects dropEffect)
		{
			DragDropDataportal d = data.GetData(typeof(DragDropDataportal)) as DragDropDataportal;
			if (d == null)
			{
				return;
			}
			if (d.DataObject is FilterBase && row.Item is FilterBase)
			{
				if (dropLocation == RowDropLocation.Before)
				{
					// Captured before SubFilter is set, because setting it changes the target's
					// ParentFilter.
					FilterBase oldParentFilter = ((FilterBase)row.Item).ParentFilter;
					// set the subfilter --> sets the parentFilter of the target filter
					((FilterBase)d.DataObject).SubFilter = row.Item as FilterBase;
					if (oldParentFilter == null)
					{
						// on root level --> set parentFilter property directly
						this.Filter = ((FilterBase)d.DataObject).Clone() as FilterBase;
					}
					else
					{
						// else set of parent filters sub filter directly
						oldParentFilter.SubFilter = ((FilterBase)d.DataObject).Clone() as FilterBase;
					}
				}
				if (dropLocation == RowDropLocation.After)
				{
					if (((FilterBase)row.Item).ParentFilter == null)
					{
						// on root level --> set parentFilter property directly
						this.Filter = d.DataObject as FilterBase;
					}
					else
					{
						// else set of parent filters sub filter directly
						((FilterBase)row.Item).ParentFilter.SubFilter = ((FilterBase)d.DataObject).Clone() as FilterBase;
					}
				}
				// Replaces any subfilter the target already had.
				if (dropLocation == RowDropLocation.Over)
				{
					// attach subfilter
					((FilterBase)row.Item).SubFilter = ((FilterBase)d.DataObject).Clone() as FilterBase;
				}
			}
			if (d.DataObject is Selector)
			{
				if (row.Item is FilterBase)
				{
					// turn selector into the selectors of its parent filter
					((FilterBase)row.Item).Selectors.Add((d.DataObject as Selector).Clone() as Selector);
				}
				if (row.Item is Selector)
				{
					// attach selector
					((Selector)row.Item).SubSelector = (d.DataObject as Selector).Clone() as Selector;
				}
			}
			// Rows are updated and expanded so the new item shows at once.
			base.OnRowDrop(row, dropLocation, data, dropEffect);
			this.UpdateRows(true);
			ExpandAll();
		}
		protected override DragDropEffects RowDropEffect(Row row, RowDropLocation dropLocation, IDataObject data)
		{
			if (!data.GetDataPresent(typeof(DragDropDataportal)))
			{
				return base.RowDropEffect(row, dropLocation, data);
			}
			// Inside drops are refused. All other portal drops copy.
			if (dropLocation == RowDropLocation.Inside)
			{
				return DragDropEffects.None;
			}
			return DragDropEffects.Copy;
		}
		#endregion
	}
}
