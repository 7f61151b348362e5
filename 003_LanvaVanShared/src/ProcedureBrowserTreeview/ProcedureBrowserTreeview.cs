/*
 * A multi-select tree view for browsing procedures, with a context menu whose item states are
 * recomputed from the current selection each time it opens. The set-active, export and delete
 * items get ToolStripMenuItemKeys tags and are exposed through ToolStripMenuItem but get no click
 * handler in this class. Hide, unhide and show-in-Explorer are handled here. A node counts as
 * read-only when any ancestor is a location group managed by StandardDatabase.Instance; that check
 * filters GetSelectedProcedures and blocks deletion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Shared.Database;
using LanvaVan.Shared.Profiles;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Controls;
using ModuleRole = LanvaVan.Renteria.ModuleRole;

namespace LanvaVan.Shared.ProcedureBrowserTreeview
{
    public class ProcedureBrowserTreeview : TreeViewMultipleSelect
    {
        /// <summary>
        /// Owns the context menu created in InitializeComponent, so disposing it in Dispose also
        /// disposes the menu.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// These values are stored in the menu items' Tag properties and serve as the lookup keys
        /// for ToolStripMenuItem.
        /// </summary>
        public enum ToolStripMenuItemKeys
        {
            SetAsActiveProcedure,
            ExportProcedure,
            DeleteProcedure
        }

        public ProcedureBrowserTreeview()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates the items this method tags and
            // sets the placeholder text it replaces.
            InitializeContextMenu();
        }

        void InitializeContextMenu()
        {
            // These Enabled values hold only until the menu first opens, when the Opening handler
            // recomputes them from the selection.
            this.menuItemDeleteProcedure.Enabled = (true);
            this.menuItemExportProcedure.Enabled = (true);
            this.menuItemSetAsActiveProcedure.Tag = ToolStripMenuItemKeys.SetAsActiveProcedure;
            this.menuItemExportProcedure.Tag = ToolStripMenuItemKeys.ExportProcedure;
            this.menuItemDeleteProcedure.Tag = ToolStripMenuItemKeys.DeleteProcedure;
            this.showInExplorerMenuItem.Text = Resources.ShowInExplorer;
            this.showInExplorerMenuItem.Click += OnShowInExplorer;
        }

        /// <summary>
        /// Scans only ToolStripMenuItem entries, so separators are skipped, and compares the key
        /// with each boxed Tag via Equals. Returns null when no item matches; this includes the
        /// Hide and Unhide items, which carry no Tag.
        /// </summary>
        public ToolStripMenuItem ToolStripMenuItem(ToolStripMenuItemKeys key)
        {
            foreach (var toolStripMenuItem in contextMenuStripProcedureDatabase.Items.OfType<ToolStripMenuItem>())
            {
                if (key.Equals(toolStripMenuItem.Tag))
                {
                    return toolStripMenuItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the ProcedureDescriptions of the current selected procedureNodes
        /// </summary>
        /// <returns>The selected nodes, but excluding the readonly ones</returns>
        public List<ProcedureDescription> GetSelectedProcedures()
        {
            // OfType drops selected nodes that are not procedure nodes, and IsProcedureReadonly
            // drops read-only ones; an empty selection gives an empty list.
            return SelectedNodes.OfType<ProcedureTreeNode>().Where(node => !IsProcedureReadonly(node)).Select(node => node.ProcedureDescription).ToList();
        }

        public bool IsProcedureReadonly(ProcedureTreeNode ptn)
        {
            bool readOnly = false;
            // Walks every ancestor up to the root, and one matching group anywhere in the chain is
            // enough. For example, a procedure nested two folders below a StandardDatabase group
            // is read-only. A node with no parent is never read-only. Manager is compared by
            // reference.
            for (TreeNode node = ptn.Parent; node != null; node = node.Parent)
            {
                var groupNode = node as ProcedureLocationGroupTreeNode;
                if ((groupNode) != null && (ReferenceEquals(groupNode.Manager, StandardDatabase.Instance)))
                {
                    readOnly = true;
                }
            }
            return readOnly;
        }

        /// <summary>
        /// Raised if user starts a drag operation with the left mouse button.
        /// </summary>
        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            // Only left-button drags start a drag-and-drop; base.OnItemDrag runs in every case.
            if (e.Button == MouseButtons.Left)
            {
                var node = e.Item as ProcedureTreeNode;
                if (node != null)
                {
                    // DoDragDrop blocks until the drop completes. The payload wraps the
                    // description fetched with the flag set to true, and only Copy is offered.
                    DoDragDrop(new DragDropDataportal(node.GetProcedureDescription(true)), DragDropEffects.Copy);
                }
            }

            base.OnItemDrag(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Modifiers must equal Shift exactly, so Ctrl+Shift+F9 does not trigger this.
            if (e.Modifiers == Keys.Shift && e.KeyCode == Keys.F9 && SelectedNode != null)
            {
                // Shift+F9 opens a QuickWatch on the selected node.
                new QuickWatch { DataSource = SelectedNode, Text = SelectedNode.ToString() }.Show();
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Evaluates the context menu for an empty group
        /// </summary>
        private void contextMenuStripProcedureDatabase_Opening(object sender, CancelEventArgs e)
        {
            // Set-active accepts any single procedure node, while export and show-in-Explorer need
            // a single LocationProcedureTreeNode.
            menuItemSetAsActiveProcedure.Enabled = SelectedNodes.Count == 1 && SelectedNodes[0] is ProcedureTreeNode;
            menuItemExportProcedure.Enabled = SelectedNodes.Count == 1 && SelectedNodes[0] is LocationProcedureTreeNode;
            // The && operator short-circuits, so the read-only check and its cast run only once
            // every selected node is a LocationProcedureTreeNode. An empty selection disables
            // Delete.
            menuItemDeleteProcedure.Enabled = SelectedNodes.Count > 0 && SelectedNodes.All(node => node is LocationProcedureTreeNode)
                && !SelectedNodes.Any(node => IsProcedureReadonly((ProcedureTreeNode)node));

            // Hide and Unhide are rebuilt on every opening, so the previous ones are removed by
            // name first to stop them piling up. The separator stays hidden unless one of them is
            // inserted.
            this.contextMenuStripProcedureDatabase.Items.RemoveByKey("Hide");
            this.contextMenuStripProcedureDatabase.Items.RemoveByKey("Unhide");
            separator.Visible = false;

            if (SelectedNodes.Count > 0)
            {
                // Hide is offered only when every selected node is a default procedure and all are
                // visible in ProfileStack.Current; two such nodes give "Hide all" and one gives
                // "Hide". A mix of visible and hidden nodes, or any non-default node, gets neither
                // item.
                if (SelectedNodes.All(node => node is DefaultProcedureTreeNode) &&
                    SelectedNodes.Cast<DefaultProcedureTreeNode>().All(node => ProfileStack.Current.IsVisible(node.ProfileItemID)))
                {
                    var hideItem = new ToolStripMenuItem(SelectedNodes.Count == 1 ? "Hide" : "Hide all", null, OnHide) { Name = "Hide" };
                    // Index 0 puts the item above the leading separator, which is why that
                    // separator is shown together with it.
                    this.contextMenuStripProcedureDatabase.Items.Insert(0, hideItem);
                    separator.Visible = true;
                }
            }

            if (SelectedNodes.Count > 0)
            {
                if (SelectedNodes.All(node => node is DefaultProcedureTreeNode) &&
                    SelectedNodes.Cast<DefaultProcedureTreeNode>().All(node => !ProfileStack.Current.IsVisible(node.ProfileItemID)))
                {
                    var unhideItem = new ToolStripMenuItem(SelectedNodes.Count == 1 ? "Unhide" : "Unhide all", null, OnUnhide) { Name = "Unhide" };
                    this.contextMenuStripProcedureDatabase.Items.Insert(0, unhideItem);
                    separator.Visible = true;
                }
            }

            showInExplorerMenuItem.Enabled = SelectedNodes.Count == 1 && SelectedNodes[0] is LocationProcedureTreeNode;
        }

        private void OnHide(object sender, EventArgs e)
        {
            // Applies to every selected default node through Profile.Manual, whereas the menu
            // decides visibility from ProfileStack.Current.
            Profile.Manual.HideItems(SelectedNodes.OfType<DefaultProcedureTreeNode>().Select(node => node.ProfileItemID));
        }

        private void OnUnhide(object sender, EventArgs e)
        {
            Profile.Manual.UnhideItems(SelectedNodes.OfType<DefaultProcedureTreeNode>().Select(node => node.ProfileItemID));
        }

        private void OnShowInExplorer(object sender, EventArgs e)
        {
            // Only the first location procedure in the selection is used; the Opening handler
            // enables this item for exactly one.
            LocationProcedureTreeNode ltn = SelectedNodes
                .OfType<LocationProcedureTreeNode>()
                .FirstOrDefault();
            if (
                ltn != null
                && (ltn.ProcedureDescription != null)
                && !string.IsNullOrEmpty(ltn.ProcedureDescription.FileName)
                && System.IO.File.Exists(ltn.ProcedureDescription.FileName))
            {
                // For a file name f the argument is /select,"f". The quotes keep a path with
                // spaces as one argument, and Explorer's /select switch opens the containing
                // folder with the file highlighted.
                var argument = string.Format("/select,\"{0}\"", ltn.ProcedureDescription.FileName);
                System.Diagnostics.Process.Start("explorer.exe", argument);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStripProcedureDatabase = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.separator = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemSetAsActiveProcedure = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemExportProcedure = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDeleteProcedure = new System.Windows.Forms.ToolStripMenuItem();
            this.separator2 = new System.Windows.Forms.ToolStripSeparator();
            this.showInExplorerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripProcedureDatabase.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStripProcedureDatabase
            // 
            this.contextMenuStripProcedureDatabase.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.separator,
            this.menuItemSetAsActiveProcedure,
            this.menuItemExportProcedure,
            this.menuItemDeleteProcedure,
            this.separator2,
            this.showInExplorerMenuItem});
            this.contextMenuStripProcedureDatabase.Name = "contextMenuStrip1";
            this.contextMenuStripProcedureDatabase.Size = new System.Drawing.Size(231, 104);
            this.contextMenuStripProcedureDatabase.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripProcedureDatabase_Opening);
            // 
            // separator
            // 
            this.separator.Name = "separator";
            this.separator.Size = new System.Drawing.Size(227, 6);
            // 
            // menuItemSetAsActiveProcedure
            // 
            this.menuItemSetAsActiveProcedure.Name = "menuItemSetAsActiveProcedure";
            this.menuItemSetAsActiveProcedure.Size = new System.Drawing.Size(230, 22);
            this.menuItemSetAsActiveProcedure.Text = "Set as active procedure";
            // 
            // menuItemExportProcedure
            // 
            this.menuItemExportProcedure.Name = "menuItemExportProcedure";
            this.menuItemExportProcedure.Size = new System.Drawing.Size(230, 22);
            this.menuItemExportProcedure.Text = "Export the selected procedure";
            // 
            // menuItemDeleteProcedure
            // 
            this.menuItemDeleteProcedure.Name = "menuItemDeleteProcedure";
            this.menuItemDeleteProcedure.Size = new System.Drawing.Size(230, 22);
            this.menuItemDeleteProcedure.Text = "Delete";
            // 
            // separator2
            // 
            this.separator2.Name = "separator2";
            this.separator2.Size = new System.Drawing.Size(227, 6);
            // 
            // showInExplorerMenuItem
            // 
            this.showInExplorerMenuItem.Name = "showInExplorerMenuItem";
            this.showInExplorerMenuItem.Size = new System.Drawing.Size(230, 22);
            this.showInExplorerMenuItem.Text = "toolStripMenuItem1";
            // 
            // ProcedureBrowserTreeview
            // 
            this.ContextMenuStrip = this.contextMenuStripProcedureDatabase;
            this.LineColor = System.Drawing.Color.Black;
            this.contextMenuStripProcedureDatabase.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region Private fields
        private ContextMenuStrip contextMenuStripProcedureDatabase;
        private ToolStripMenuItem menuItemSetAsActiveProcedure;
        private ToolStripMenuItem menuItemDeleteProcedure;
        private ToolStripMenuItem menuItemExportProcedure;
        /// <summary>
        /// Leads the menu's item list, so a Hide or Unhide item inserted at index 0 sits above it.
        /// </summary>
        private ToolStripSeparator separator;
        private ToolStripSeparator separator2;
        private ToolStripMenuItem showInExplorerMenuItem;
        #endregion

    }
}
