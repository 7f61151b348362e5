/*
 * Represents a tree row whose Collapse override does nothing, so a call to Collapse leaves the row
 * as it is.
 */
namespace LanvaVan.Shared.ProcedureSetup
{
    using Infralution.Controls.VirtualTree;

    internal class NonCollapsableRow : Row
    {
        public NonCollapsableRow(VirtualTree tree, object item, Row parentRow, int childIndex, int rowIndex)
            : base(tree, item, parentRow, childIndex, rowIndex)
        { }

        public override void Collapse()
        {
            // do nothing
        }
    }
}
