/*
 * Leaf node that wraps an already loaded ProcedureDescription and returns that same object from
 * both accessors, whatever showError is.
 */
using LanvaVan.Shared.Database;

namespace LanvaVan.Shared.ProcedureBrowserTreeview
{
	internal class LocationProcedureTreeNode : ProcedureTreeNode
	{
		private readonly ProcedureDescription _procedureDescription;

		public LocationProcedureTreeNode(ProcedureDescription pd, string fullPath)
		{
			_procedureDescription = pd;

			// A null description still yields a node, labelled "null" in both text and tooltip.
			if (ProcedureDescription == null)
			{
				Text = ToolTipText = "null";
				return;
			}
			Text = string.Format("{0}, {1}", ProcedureDescription.Text, ProcedureDescription.ModifiedTimeStamp);
			// Tooltip lines are the file name, then the localized modified label with the
			// timestamp, then each remark on its own line.
			string tooltipText = ProcedureDescription.FileName;
			tooltipText += "\n" + string.Format("{0} {1}", Properties.Resources.Modified, ProcedureDescription.ModifiedTimeStamp);
			if (ProcedureDescription.Remarks != null && ProcedureDescription.Remarks.Length > 0)
			{
				foreach (string remark in ProcedureDescription.Remarks)
				{
					tooltipText += "\n" + remark;
				}
			}
			ToolTipText = tooltipText;
		}
		
		public override ProcedureDescription ProcedureDescription
		{
			get { return _procedureDescription; }
		}

		public override ProcedureDescription GetProcedureDescription(bool showError)
		{
			return _procedureDescription;
		}
	}
}
