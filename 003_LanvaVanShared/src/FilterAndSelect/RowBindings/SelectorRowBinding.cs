/*
 * Binds Selector objects as rows of a virtual tree. These rows accept no drag or drop. A
 * selector's only child row is its SubSelector when it has one, and its parent is the filter that
 * owns it. Any other item falls back to the base binding.
 */
using System.Collections.Generic;
using System.Collections;
using Infralution.Controls.VirtualTree;

namespace LanvaVan.Shared.FilterAndSelect.RowBindings
{
  internal class SelectorRowBinding : ObjectRowBinding
  {
    public SelectorRowBinding()
    {
      AllowDropAboveRow = false;
      AllowDropBelowRow = false;
      AllowDropOnRow = false;
      AllowDrag = false;
    }

    public override bool BindsTo(object item)
    {
      if (item is Selector)
        return true;

      return base.BindsTo(item);
    }

    public override IList GetChildrenForRow(Row row)
    {
      List<object> result = new List<object>();
      if (((LanvaVan.Shared.FilterAndSelect.Selector)(row.Item)).SubSelector != null)
        result.Add(((LanvaVan.Shared.FilterAndSelect.Selector)(row.Item)).SubSelector);

      return result;
    }

    public override object GetParentForItem(object item)
    {
      if (item is Selector)
        return ((Selector)item).Filter;

      return base.GetParentForItem(item);
    }
  }
}
