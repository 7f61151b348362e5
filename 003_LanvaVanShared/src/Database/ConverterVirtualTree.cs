/*
 * A tree that shows procedures whose NeedsConversion flag is set in the system HotTrack text
 * colour, on both even and odd rows.
 */
using Infralution.Controls.VirtualTree;
using System.Drawing;

namespace LanvaVan.Shared.Database
{
    internal class ConverterVirtualTree : VirtualTree
    {
        protected override void OnGetCellData(Row row, Column column, CellData cellData)
        {
            // The base call runs first, so the value and default styles are already filled in and
            // only the styles are replaced after it.
            base.OnGetCellData(row, column, cellData);

            var desc = row.Item as ProcedureDescription;
            if (desc != null)
            {
                if (desc.NeedsConversion)
                {
                    Infralution.Controls.StyleDelta delta = new Infralution.Controls.StyleDelta();
                    delta.ForeColor = SystemColors.HotTrack;
                    // A style is built from the tree's own row style plus a delta that changes
                    // only the fore colour, so every other property and the alternating rows are
                    // kept.
                    cellData.EvenStyle = new Infralution.Controls.Style(RowEvenStyle, delta);
                    cellData.OddStyle = new Infralution.Controls.Style(RowOddStyle, delta);
                }
            }
        }
    }
}
