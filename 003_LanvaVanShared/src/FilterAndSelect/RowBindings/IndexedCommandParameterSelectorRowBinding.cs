/*
 * Describes rows for IndexedCommandParameterSegmentSelector items. Each such row has at most one
 * child, its sub selector, and its parent is the filter it belongs to. Dragging and all drop
 * positions are turned off for these rows.
 */
using System.Collections.Generic;
using Infralution.Controls.VirtualTree;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Shared.FilterAndSelect.Filters;
using LanvaVan.Shared.FilterAndSelect.RowBindings;
using LanvaVan.Utils.Collections;
using System.Collections;

namespace LanvaVan.Shared.FilterAndSelect.RowBindings
{
	class IndexedCommandParameterSelectorRowBinding : ObjectRowBinding
	{
		public IndexedCommandParameterSelectorRowBinding()
		{
			this.AllowDropAboveRow = false;
			this.AllowDropBelowRow = false;
			this.AllowDropOnRow = false;
			this.AllowDrag = false;
		}

		public override bool BindsTo(object item)
		{
			if (item is IndexedCommandParameterSegmentSelector)
			{
				return true;
			}
			return base.BindsTo(item);
		}

		public override System.Collections.IList GetChildrenForRow(Row row)
		{
			List<object> childrenList = new List<object>();
			// The cast assumes the bound item is a Selector; each linked sub selector adds one
			// more nested level.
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
				// Any Selector reports its Filter as parent, while other items use the base
				// lookup.
				return ((Selector)item).Filter;
			}
			return base.GetParentForItem(item);
		}
	}
}
