/*
 * Tells the virtual tree how to show FilterBase items. Each filter row lists its selectors in
 * order, then its sub filter if one is set, so a chain of filters appears as nested rows. Filter
 * rows can be dragged, but nothing can be dropped above, below or onto them.
 */
using System.Collections.Generic;
using Infralution.Controls.VirtualTree;
using LanvaVan.Shared.FilterAndSelect.Filters;

namespace LanvaVan.Shared.FilterAndSelect.RowBindings
{
	class FilterRowBinding : ObjectRowBinding
	{
		public FilterRowBinding()
		{
			this.AllowDropAboveRow = false;
			this.AllowDropBelowRow = false;
			this.AllowDropOnRow = false;
			this.AllowDrag = true;
			this.Icon = System.Drawing.Icon.FromHandle(LanvaVan.Shared.Properties.Resources.image_Filter.GetHicon());
		}

		public override bool BindsTo(object item)
		{
			if (item is FilterBase)
			{
				return true;
			}
			return base.BindsTo(item);
		}

		public override System.Collections.IList GetChildrenForRow(Row row)
		{
			List<object> childrenList = new List<object>();
			// childs is the list of all selectors and subsequent filter, connected to the current filter
			foreach (object selector in ((FilterBase)row.Item).Selectors)
			{
				childrenList.Add(selector);
			}
			// Sub filter is added last so it always follows the selectors; with no sub filter, the
			// row's children are only its selectors.
			if (((FilterBase)row.Item).SubFilter != null)
			{
				childrenList.Add(((FilterBase)row.Item).SubFilter);
			}
			return childrenList;
		}
		public override object GetParentForItem(object item)
		{
			if (item is FilterBase)
			{
				// ParentFilter is null for the root filter.
				return ((FilterBase)item).ParentFilter;
			}
			return base.GetParentForItem(item);
		}
	}
}
