/*
 * Binds IndexedPropertySelector items to tree rows. A row's only possible child is its sub
 * selector, and its parent is the owning filter. Rows can be neither dragged nor dropped on.
 */
using System.Collections.Generic;
using Infralution.Controls.VirtualTree;
using LanvaVan.Shared.FilterAndSelect.Filters;

namespace LanvaVan.Shared.FilterAndSelect.RowBindings
{
	class IndexedPropertySelectorRowBinding : ObjectRowBinding
	{
		public IndexedPropertySelectorRowBinding()
		{
			this.AllowDropAboveRow = false;
			this.AllowDropBelowRow = false;
			this.AllowDropOnRow = false;
			this.AllowDrag = false;
		}

		public override bool BindsTo(object item)
		{
			if (item is IndexedPropertySelector)
			{
				return true;
			}
			return base.BindsTo(item);
		}

		public override System.Collections.IList GetChildrenForRow(Row row)
		{
			List<object> childrenList = new List<object>();
			// A null SubSelector gives an empty child list, so the row has no children.
			if (((Selector)row.Item).SubSelector != null)
			{
				childrenList.Add(((Selector)row.Item).SubSelector);
			}
			return childrenList;
		}

		public override object GetParentForItem(object item)
		{
			if (item is Selector)
			{
				return ((Selector)item).Filter;
			}
			return base.GetParentForItem(item);
		}
	}
}
