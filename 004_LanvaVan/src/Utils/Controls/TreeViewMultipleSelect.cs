/*
 * Extends a tree view so several nodes can be selected at once, kept in a list separate from the
 * built-in single SelectedNode. A Ctrl click toggles a node, a Shift click adds a range of
 * siblings, and a plain click replaces the list; Space toggles the focused node and Enter expands
 * or collapses it. Node text is owner-drawn, colored by list membership and by TrackedNode, so
 * each change invalidates the affected node bounds to get it repainted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	public class TreeViewMultipleSelect : TreeView
	{
		public Color TrackingColor { get; set; } = SystemColors.ActiveCaption;

		private List<TreeNode> _selectedNodes;
		public TreeViewMultipleSelect()
		{
			this._selectedNodes = new List<TreeNode>();
			this.DrawMode = TreeViewDrawMode.OwnerDrawText;
			this.DrawNode += new DrawTreeNodeEventHandler(this.OnDrawNode);
		}

		/// <summary>
		/// Assigning a new list raises SelectedNodesChanged and repaints; adding to or removing
		/// from the existing list does neither, so callers that mutate it must invalidate
		/// themselves.
		/// </summary>
		public List<TreeNode> SelectedNodes
		{
			get { return _selectedNodes; }
			set
			{
				_selectedNodes = value;
				this.OnSelectedNodesChanged();
				this.Invalidate();
			}
		}

		private TreeNode _trackedNode;
		public TreeNode TrackedNode
		{
			get { return _trackedNode; }
			// Both the old and the new node bounds are invalidated so the old highlight is erased
			// and the new one drawn.
			set
			{
				if (_trackedNode != value)
				{
					if (_trackedNode != null)
						this.Invalidate(_trackedNode.Bounds);
					_trackedNode = value;
					if (_trackedNode != null)
						this.Invalidate(_trackedNode.Bounds);
				}
			}
		}

		public event EventHandler SelectedNodesChanged;

		protected void OnSelectedNodesChanged()
		{
			if (SelectedNodesChanged != null) SelectedNodesChanged(this, EventArgs.Empty);
		}

		private void OnDrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			Rectangle bounds = e.Bounds;
			Color foreColor = this.SelectedNodes.Contains(e.Node) ? SystemColors.HighlightText : (e.Node.ForeColor != Color.Empty) ? e.Node.ForeColor : e.Node.TreeView.ForeColor;
			// The tracked-node color takes precedence over the selection highlight; text still
			// uses the selected text color when the node is in the list.
			Color backColor = this.TrackedNode == e.Node ? TrackingColor : this.SelectedNodes.Contains(e.Node) ? SystemColors.Highlight : this.BackColor;

			// Draw background
			using (Brush brush = new SolidBrush(backColor))
			{
				e.Graphics.FillRectangle(brush, bounds);

				if (e.State.HasFlag(TreeNodeStates.Focused))
					ControlPaint.DrawFocusRectangle(e.Graphics, bounds, foreColor, backColor);

				bounds.Y += 1;
				TextRenderer.DrawText(e.Graphics, e.Node.Text, e.Node.NodeFont ?? e.Node.TreeView.Font, bounds, foreColor, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			TreeNode clickedNode = this.GetNodeAt(e.Location);
			if (clickedNode != null)
			{
				// Only single clicks on the node's label area change the selection; double clicks
				// and clicks beside the text pass straight to the base handler.
				if (clickedNode.Bounds.Contains(e.Location) && e.Clicks == 1)
				{
					// Toggles one node on Ctrl, or on Shift when no range anchor is usable: the
					// list is empty or its last entry has a different parent from the clicked
					// node.
					if (ModifierKeys.HasFlag(Keys.Control) ||
						(ModifierKeys.HasFlag(Keys.Shift) && (this.SelectedNodes.Count == 0 ||
						(ModifierKeys.HasFlag(Keys.Shift) && this.SelectedNodes.Last().Parent != clickedNode.Parent))))
					{
						if (this.SelectedNodes.Contains(clickedNode))
							this.SelectedNodes.Remove(clickedNode);
						else
							this.SelectedNodes.Add(clickedNode);
						this.Invalidate(clickedNode.Bounds);
					}
					else if (ModifierKeys.HasFlag(Keys.Shift) && clickedNode.Parent != null)
					{
						//Determine the range to select between these two nodes...
						int previousNodeIndex = this.SelectedNodes.Last().Index;
						int clickedNodeIndex = clickedNode.Index;
						for (int index = Math.Min(previousNodeIndex, clickedNodeIndex);
							index <= Math.Max(previousNodeIndex, clickedNodeIndex); index++)
						{
							if (!this.SelectedNodes.Contains(clickedNode.Parent.Nodes[index]))
							{
								this.SelectedNodes.Add(clickedNode.Parent.Nodes[index]);
								this.Invalidate(clickedNode.Parent.Nodes[index].Bounds);
							}
						}
					}
					else if (!this.SelectedNodes.Contains(clickedNode))
					{
						foreach (TreeNode node in this.SelectedNodes)
							this.Invalidate(node.Bounds);

						this.SelectedNodes.Clear();
						this.SelectedNodes.Add(clickedNode);
						this.Invalidate(clickedNode.Bounds);
					}
					// Raised after every handled single click, even when the list did not change.
					this.OnSelectedNodesChanged();

					// Keeps the built-in SelectedNode in step: the clicked node, or null once a
					// toggle has emptied the list.
					if (this.SelectedNodes.Count == 0)
						this.SelectedNode = null;
					else
						this.SelectedNode = clickedNode;
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (this.SelectedNode != null)
			{
				if (e.KeyCode == Keys.Space)
				{
					if (this.SelectedNodes.Contains(this.SelectedNode))
						this.SelectedNodes.Remove(this.SelectedNode);
					else
						this.SelectedNodes.Add(this.SelectedNode);
					this.Invalidate(this.SelectedNode.Bounds);
					e.Handled = true;
				}
				else if (e.KeyCode == Keys.Return)
				{
					this.SelectedNode.Toggle();
					e.Handled = true;
				}
			}
			base.OnKeyDown(e);
		}
	}
}
