/*
 * Fills and edits the value column by handing the work to the row's ItemNodeBase. After a
 * successful edit it queues a thread-safe, asynchronous refresh of that row on the procedure setup
 * control, and a rejected edit is written to the error trace.
 */
using Infralution.Controls.VirtualTree;
using LanvaVan.Utils;

namespace LanvaVan.Shared.ProcedureSetup
{
    /// <summary>
    /// CellBinding class for column with header 'value'
    /// </summary>
    public class ItemNodeCellBindingValue : CellBinding
    {
        public ItemNodeCellBindingValue(Column column)
        {
            this.Column = column;
            AlwaysDisplayToolTip = true;
        }

        /// <summary>
        /// Fill cellData for value column
        /// </summary>
        public override void GetCellData(Row row, CellData cellData)
        {
            base.GetCellData(row, cellData);
            var control = row.Tree as ProcedureSetupControl;
            var item = row.Item as ItemNodeBase;
            // Node-specific cell data is added only for nodes shown inside a
            // ProcedureSetupControl.
            if (item != null && control != null)
            {
                item.GetCellDataForValueColumn(cellData);
            }
        }

        public override bool SetValue(Row row, object oldValue, object newValue)
        {
            ItemNodeBase item = row.Item as ItemNodeBase;
            if (item == null)
            {
                // Items that are not nodes get the default CellBinding write.
                return base.SetValue(row, oldValue, newValue);
            }
            bool result = item.SetValue(row, oldValue, newValue);
            if (result)
            {
                // The direct cast requires the row's tree to be a ProcedureSetupControl and throws
                // InvalidCastException otherwise.
                var tree = (ProcedureSetupControl)row.Tree;
                tree.UpdateRowDataASyncAndThreadsafe(row, false);
            }
            if (!result)
            {
                EcoTrace.TraceError("SetValue of {0} returned false.", item, "SetValue");
            }
            return result;
        }
    }
}
