/*
 * Group node for procedure descriptions that adds a right-click menu for choosing sort direction
 * and sort field. Each menu handler only changes the base class's SortOrder or SortField and then
 * calls ShowNodes to redisplay the children. The Opening handler sets check marks to match the
 * current state. Child nodes are LocationProcedureTreeNode instances made by CreateNode, and the
 * base class uses the Equals override to find the node that shows a given description.
 */
using LanvaVan.Shared.Database;
using LanvaVan.Utils.Collections.Images;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace LanvaVan.Shared.ProcedureBrowserTreeview
{
	internal class ProcedureLocationGroupTreeNode : LocationGroupTreeNode<ProcedureDescription>
	{
		public ProcedureLocationGroupTreeNode(ProcedureDescriptionManager manager, string text)
			: base(manager, text)
		{
			EcoImagelist images = new EcoImagelist();

			ContextMenuStrip = new ContextMenuStrip();
			ContextMenuStrip.Opening += ContextMenuStrip_Opening;
			// ContextMenuStrip_Opening relies on this item order and reads indexes 0, 1, 3 and 4.
			// Index 2 is the separator, so inserting or reordering items breaks the check marks.
			ContextMenuStrip.Items.Add(Properties.Resources.ProcedureSortAscending, images.Images16x16[(int)EcoImagelist.Image16x16Name.OrderAZ], OnContextMenuSortAscending);
			ContextMenuStrip.Items.Add(Properties.Resources.ProcedureSortDescending, images.Images16x16[(int)EcoImagelist.Image16x16Name.OrderZA], OnContextMenuSortDescending);
			ContextMenuStrip.Items.Add(new ToolStripSeparator());
			ContextMenuStrip.Items.Add(Properties.Resources.ProcedureSortFieldTitle, null, OnContextMenuSortTitle);
			ContextMenuStrip.Items.Add(Properties.Resources.ProcedureSortFieldDate, null, OnContextMenuSortModifiedTimestamp);
		}

		#region private methods
		private void OnContextMenuSortAscending(object sender, EventArgs e)
		{
			SortOrder = SortOrder.Ascending;
			ShowNodes();
		}
		private void OnContextMenuSortDescending(object sender, EventArgs e)
		{
			SortOrder = SortOrder.Descending;
			ShowNodes();
		}

		private void OnContextMenuSortTitle(object sender, EventArgs e)
		{
			// This literal must match the one tested in ContextMenuStrip_Opening, or its check
			// mark never shows.
			SortField = "_text";
			ShowNodes();
		}
		private void OnContextMenuSortModifiedTimestamp(object sender, EventArgs e)
		{
			SortField = "_modifiedTimeStamp";
			ShowNodes();
		}

		private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			((ContextMenuStrip.Items[0]) as ToolStripMenuItem).Checked = SortOrder == SortOrder.Ascending;
			((ContextMenuStrip.Items[1]) as ToolStripMenuItem).Checked = SortOrder == SortOrder.Descending;
			((ContextMenuStrip.Items[3]) as ToolStripMenuItem).Checked = SortField.Equals("_text");
			((ContextMenuStrip.Items[4]) as ToolStripMenuItem).Checked = SortField.Equals("_modifiedTimeStamp");
		}
		#endregion private methods

		#region CreateNode and Equals
		protected override TreeNode CreateNode(ProcedureDescription value, string fullPath)
		{
			return new LocationProcedureTreeNode(value, fullPath);
		}

		protected override bool Equals(TreeNode node, ProcedureDescription value)
		{
			LocationProcedureTreeNode secTreeNode = node as LocationProcedureTreeNode;
			// Only location nodes with a non-null description can match, so a node built from a
			// null description never equals any value.
			if (secTreeNode != null && secTreeNode.ProcedureDescription != null && (secTreeNode.ProcedureDescription.Equals(value)))
				return true;
			else
				return false;
		}
		#endregion CreateNode and Equals
	}
}
