/*
 * Tells the virtual tree how to show and arrange ItemNodeBase rows. Rows can be dragged and
 * dropped above or below another row but not onto it. Timing rows are squeezed to a 4-pixel strip,
 * and the parent and child lists come from the nodes themselves.
 */
using System.Collections.Generic;

using Infralution.Controls.VirtualTree;
using System.Collections;
using LanvaVan.Shared.ProcedureSetup.PresentationModelNodes;

namespace LanvaVan.Shared.ProcedureSetup
{
    class ItemNodeBaseRowBinding : ObjectRowBinding
    {
        public ItemNodeBaseRowBinding()
        {
            AllowDropAboveRow = true;
            AllowDropBelowRow = true;
            AllowDropOnRow = false;
            AllowDrag = true;
        }

        public override void GetRowData(Row row, RowData rowData)
        {
            base.GetRowData(row, rowData);
            if (row.Item is TimingNode)
            {
                rowData.Height = 4;
            }
        }

        public override bool BindsTo(object item)
        {
            // ItemNodeBase items are claimed first, and any other item falls back to the default
            // object binding.
            if (item is ItemNodeBase)
                return true;
            return base.BindsTo(item);
        }

        public override IList GetChildrenForRow(Row row)
        {
            // Asks the node to reload its children each time the tree expands or refreshes this
            // row.
            return (row.Item as ItemNodeBase).GetChildren(true);
        }

        public override object GetParentForItem(object item)
        {
            if (item is ItemNodeBase)
            {
                return ((ItemNodeBase)item).Parent;
            }
            return base.GetParentForItem(item);
        }
    }
}
