using Infralution.Controls.VirtualTree;
using LanvaVan.Utils;

namespace LanvaVan.Shared.ProcedureSetup
{
    /// <summary>
    /// CellBinding class for the procedure column (the text of the node)
    /// </summary>
    public class ItemNodeCellBindingText : CellBinding
    {
        public ItemNodeCellBindingText(Column column)
        {
            this.Column = column;
            AlwaysDisplayToolTip = true;
        }

        /// <summary>
        /// Fill cellData for text column
        /// </summary>
        public override void GetCellData(Row row, CellData cellData)
        {
            base.GetCellData(row, cellData);
            var control = row.Tree as ProcedureSetupControl;
            var item = row.Item as ItemNodeBase;
            if (item != null && control != null)
            {
                item.GetCellDataForTextColumn(cellData);
            }
        }

        /// <summary>
        /// Rows that are not item nodes use the base binding. After a successful set the row is
        /// refreshed through the tree; a failure is traced.
        /// </summary>
        public override bool SetValue(Row row, object oldValue, object newValue)
        {
            ItemNodeBase item = row.Item as ItemNodeBase;
            if (item == null)
            {
                return base.SetValue(row, oldValue, newValue);
            }
            bool result = item.SetText(row, oldValue, newValue);
            if (result)
            {
                var tree = (ProcedureSetupControl)row.Tree;
                tree.UpdateRowDataASyncAndThreadsafe(row, false);
            }
            else
            {
                EcoTrace.TraceError("SetText of {0} returned false.", item, "SetText");
            }
            return result;
        }
    }
}
