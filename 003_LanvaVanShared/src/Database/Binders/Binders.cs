/*
 * Row and cell bindings for a VirtualTree control. They show each ProcedureDescription as a parent
 * row whose children are the entries of its RepositorySummary, and they fill columns from the
 * fields of either item type. The row bindings link the two levels in both directions: one
 * supplies a procedure's children, and the other finds a summary's parent by scanning the tree's
 * data source. Each cell binding handles one item type and one field, and passes any other item to
 * the base binding.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Infralution.Controls.VirtualTree;
using LanvaVan.Shared.Database;

namespace LanvaVan.Shared.Database.Binders
{
    public class ProcedureDescriptionRowBinding : ObjectRowBinding
    {
        /// <summary>
        /// Children come straight from RepositorySummary when the row holds a procedure that has
        /// one; in every other case the base binding decides.
        /// </summary>
        public override IList GetChildrenForRow(Row row)
        {
            ProcedureDescription desc = row.Item as ProcedureDescription;
            if (desc != null)
            {
                if (desc.RepositorySummary != null)
                {
                    // The summary collection itself is handed to the tree as the child list, so
                    // the tree sees later changes to that same collection object.
                    return desc.RepositorySummary;
                }
            }

            return base.GetChildrenForRow(row);
        }
        public override bool BindsTo(object item)
        {
            return (item is ProcedureDescription);
        }
    }

    public class ProcedureDescriptionSummaryRowBinding : ObjectRowBinding
    {
        public override bool BindsTo(object item)
        {
            return (item is ProcedureDescriptionSummary);
        }

        /// <summary>
        /// Reverses GetChildrenForRow. It runs a linear search over the data source and returns the
        /// first procedure whose RepositorySummary contains the item, with Contains using the
        /// list's equality check.
        /// </summary>
        public override object GetParentForItem(object item)
        {
            ProcedureDescriptionSummary desc = item as ProcedureDescriptionSummary;
            
            // The lookup only works when the tree is bound directly to a
            // List<ProcedureDescription>; any other data source type goes to the base binding.
            if (Tree.DataSource != null && Tree.DataSource is List<ProcedureDescription>)
            {
                foreach (ProcedureDescription wrap in (List<ProcedureDescription>)Tree.DataSource)
                {
                    if (wrap.RepositorySummary != null && wrap.RepositorySummary.Contains(desc))
                    {
                        return wrap;
                    }
                }
            }

            return base.GetParentForItem(item);
        }
    }

    public class ProcedureDescriptionInstrumentCellBinding : ObjectCellBinding
    {
        public override void GetCellData(Row row, CellData cellData)
        {
            ProcedureDescription procedure = row.Item as ProcedureDescription;
            if (procedure == null)
            {
                base.GetCellData(row, cellData);
                return;
            }
            // Only a procedure item sets the value here, so this column binding can be shared by
            // rows of other item types.
            cellData.Value = procedure.Instrument;
        }
    }

    public class ProcedureDescriptionInstrumentDescriptionCellBinding : ObjectCellBinding
    {
        public override void GetCellData(Row row, CellData cellData)
        {
            ProcedureDescription procedure = row.Item as ProcedureDescription;
            if (procedure == null)
            {
                base.GetCellData(row, cellData);
                return;
            }
            cellData.Value = procedure.InstrumentDescription;
        }
    }

    public class ProcedureDescriptionRemarksCellBinding : ObjectCellBinding
    {
        public override void GetCellData(Row row, CellData cellData)
        {
            ProcedureDescription procedure = row.Item as ProcedureDescription;
            if (procedure == null)
            {
                base.GetCellData(row, cellData);
                return;
            }
            // Only the first remark is shown, so Remarks {"a", "b"} displays "a". When Remarks is
            // null or empty, the value is left as it was on entry.
            if (procedure.Remarks != null && procedure.Remarks.Length > 0)
            {
                cellData.Value = procedure.Remarks[0];
            }
        }
    }

    public class ProcedureDescriptionTimestampCellBinding : ObjectCellBinding
    {
        public override void GetCellData(Row row, CellData cellData)
        {
            ProcedureDescription procedure = row.Item as ProcedureDescription;
            if (procedure == null)
            {
                base.GetCellData(row, cellData);
                return;
            }
            cellData.Value = procedure.TimeStamp;
        }
    }

    public class ProcedureDescriptionTextCellBinding : ObjectCellBinding
    {
        public override void GetCellData(Row row, CellData cellData)
        {
            ProcedureDescription procedure = row.Item as ProcedureDescription;
            if (procedure == null)
            {
                base.GetCellData(row, cellData);
                return;
            }
            cellData.Value = procedure.Text;
        }
    }

    public class ProcedureDescriptionSummaryInstrumentCellBinding : ObjectCellBinding
    {
        public override void GetCellData(Row row, CellData cellData)
        {
            ProcedureDescriptionSummary procedure = row.Item as ProcedureDescriptionSummary;
            if (procedure == null)
            {
                base.GetCellData(row, cellData);
                return;
            }
            // Same pattern as the procedure bindings above, applied to summary rows; a row holding
            // a ProcedureDescription falls through to the base binding.
            cellData.Value = procedure.Instrument;
        }
    }

    public class ProcedureDescriptionSummaryInstrumentDescriptionCellBinding : ObjectCellBinding
    {
        public override void GetCellData(Row row, CellData cellData)
        {
            ProcedureDescriptionSummary procedure = row.Item as ProcedureDescriptionSummary;
            if (procedure == null)
            {
                base.GetCellData(row, cellData);
                return;
            }
            cellData.Value = procedure.InstrumentDescription;
        }
    }

    public class ProcedureDescriptionSummaryRemarksCellBinding : ObjectCellBinding
    {
        public override void GetCellData(Row row, CellData cellData)
        {
            ProcedureDescriptionSummary procedure = row.Item as ProcedureDescriptionSummary;
            if (procedure == null)
            {
                base.GetCellData(row, cellData);
                return;
            }
            // As with procedures, only the first remark of a summary is shown, and an empty or
            // null array leaves the cell value untouched.
            if (procedure.Remarks != null && procedure.Remarks.Length > 0)
            {
                cellData.Value = procedure.Remarks[0];
            }
        }
    }

    public class ProcedureDescriptionSummaryTimestampCellBinding : ObjectCellBinding
    {
        public override void GetCellData(Row row, CellData cellData)
        {
            ProcedureDescriptionSummary procedure = row.Item as ProcedureDescriptionSummary;
            if (procedure == null)
            {
                base.GetCellData(row, cellData);
                return;
            }
            cellData.Value = procedure.TimeStamp;
        }
    }

    public class ProcedureDescriptionSummaryTextCellBinding : ObjectCellBinding
    {
        public override void GetCellData(Row row, CellData cellData)
        {
            ProcedureDescriptionSummary procedure = row.Item as ProcedureDescriptionSummary;
            if (procedure == null)
            {
                base.GetCellData(row, cellData);
                return;
            }
            cellData.Value = procedure.Text;
        }
    }
}
