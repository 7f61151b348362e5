/*
 * Supplies the header column's cell value: for each row it builds a HeaderData holding the node's
 * own and combined validation results, taken from the tree's ValidationResults, along with the
 * node's row and combined timing. HeaderCellWidget reads this value for its tooltip and painting.
 */
namespace LanvaVan.Shared.ProcedureSetup.BindersAndWidgets
{
    using Infralution.Controls.VirtualTree;
    using System.Collections.Generic;

    internal class ItemNodeCellBindingHeader : CellBinding
    {
        public ItemNodeCellBindingHeader(Column column)
        {
            this.Column = column;
        }

        /// <summary>
        /// This holds one row's validation results and timing for HeaderCellWidget. ToString
        /// returns an empty string rather than the type name.
        /// </summary>
        public class HeaderData
        {
            public IEnumerable<LanvaVan.Utils.Sequencer.ResultInfo> Validation { get; set; }
            public IEnumerable<LanvaVan.Utils.Sequencer.ResultInfo> CombinedValidation { get; set; }

            public double RowTiming { get; set; }
            public double CombinedTiming { get; set; }
            
            public override string ToString()
            {
                return string.Empty;
            }
        }

        public override void GetCellData(Row row, CellData cellData)
        {
            base.GetCellData(row, cellData);
            ProcedureSetupControl procedureSetupControl = row.Tree as ProcedureSetupControl;
            ItemNodeBase node = row.Item as ItemNodeBase;

            // If the tree is not a ProcedureSetupControl or the item is not an ItemNodeBase, the
            // value left by the base call stays in place.
            if (procedureSetupControl != null && node != null)
            {
                HeaderData value = new HeaderData();
                value.Validation = node.GetResultInfos(procedureSetupControl.ValidationResults);
                value.CombinedValidation = node.GetCombinedResultInfos(procedureSetupControl.ValidationResults);

                value.RowTiming = node.GetTiming(false);
                value.CombinedTiming = node.GetTiming(true);

                cellData.Value = value;
            }
        }
    }
}
