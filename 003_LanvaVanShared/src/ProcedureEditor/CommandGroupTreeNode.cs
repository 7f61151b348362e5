/*
 * Provides a command group node whose context menu sorts its DefaultCommandTreeNode children by
 * text, either way, or back to their stored order, and hides or unhides all of them through the
 * current profile. The chosen order lives in _sortOrder. Setting SortOrder re-sorts the children
 * inside a TreeView update block. Each time the menu opens, the Opening handler syncs the sort
 * check marks and rebuilds the hide/unhide items at the top, based on which children the profile
 * currently shows.
 */
namespace LanvaVan.Shared.ProcedureEditor
{
    using LanvaVan.Utils.Collections.Images;
    using LanvaVan.Shared.Profiles;
    using LanvaVan.Utils.Collections;
    using Properties;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;

    internal class CommandGroupTreeNode : TreeNode
    {
        public CommandGroupTreeNode()
            : this(string.Empty)
        { }

        /// <summary>
        /// These sort items are kept as fields so the Opening handler can set their check marks to
        /// match the current order.
        /// </summary>
        readonly ToolStripMenuItem _sortAscending;
        readonly ToolStripMenuItem _sortDescending;
        readonly ToolStripMenuItem _sortOriginal;

        public CommandGroupTreeNode(string name)
            : base(name)
        {
            EcoImagelist imageList = new EcoImagelist();
            _sortAscending = new ToolStripMenuItem(Resources.ProcedureSortAscending, imageList.Images16x16[(int)EcoImagelist.Image16x16Name.OrderAZ], SortAscending);
            _sortDescending = new ToolStripMenuItem(Resources.ProcedureSortDescending, imageList.Images16x16[(int)EcoImagelist.Image16x16Name.OrderZA], SortDescending);
            _sortOriginal = new ToolStripMenuItem(Resources.ContextMenuSortOriginal, null, SortOriginal);
            // Each node owns its own menu. The leading separator sits at index 0 until the Opening
            // handler inserts the hide/unhide items above it.
            this.ContextMenuStrip = new ContextMenuStrip();
            this.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
            this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            this.ContextMenuStrip.Items.Add(_sortAscending);
            this.ContextMenuStrip.Items.Add(_sortDescending);

            this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            this.ContextMenuStrip.Items.Add(_sortOriginal);
        }

        /// <summary>
        /// This starts at SortOrder.None, the enum's default, so children keep their stored order
        /// until a menu item changes it.
        /// </summary>
        SortOrder _sortOrder;

        public SortOrder SortOrder
        {
            get { return _sortOrder; }

            set
            {
                // Assigning the current value again does nothing, so no re-sort happens. The node
                // must already be in a TreeView, because the re-sort is wrapped in
                // BeginUpdate/EndUpdate on it.
                if (_sortOrder != value)
                {
                    this.TreeView.BeginUpdate();
                    _sortOrder = value;
                    this.Sort();
                    this.TreeView.EndUpdate();
                }
            }
        }

        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            _sortAscending.Checked = SortOrder == SortOrder.Ascending;
            _sortDescending.Checked = SortOrder == SortOrder.Descending;
            _sortOriginal.Checked = SortOrder == SortOrder.None;

            // remove hide/unhide
            this.ContextMenuStrip.Items.RemoveByKey("hideMenuItem");
            this.ContextMenuStrip.Items.RemoveByKey("unhideMenuItem");

            // Items are inserted from index 0, so "Hide all" comes before "Unhide all". A group
            // with both visible and hidden commands gets both items, and one with no
            // DefaultCommandTreeNode children gets neither. Removing the items first keeps them
            // from piling up on every opening.
            int index = 0;
            if (Nodes.OfType<DefaultCommandTreeNode>().Any(node => ProfileStack.Current.IsVisible(node.ClassViewDataElement.Key)))
            {
                var hideMenuItem = new ToolStripMenuItem("Hide all", null, HideAll) { Name = "hideMenuItem" };
                this.ContextMenuStrip.Items.Insert(index++, hideMenuItem);
            }
            if (Nodes.OfType<DefaultCommandTreeNode>().Any(node => !ProfileStack.Current.IsVisible(node.ClassViewDataElement.Key)))
            {
                var unhideMenuItem = new ToolStripMenuItem("Unhide all", null, UnhideAll) { Name = "unhideMenuItem" };
                this.ContextMenuStrip.Items.Insert(index++, unhideMenuItem);
            }
        }

        private void HideAll(object sender, EventArgs e)
        {
            // The query is lazy and only runs when HideItems enumerates it. It collects the keys
            // of the children the current profile shows as visible.
            var keys = Nodes
                .OfType<DefaultCommandTreeNode>()
                .Select(node => new { node, id = node.ClassViewDataElement.Key })
                .Where(c => ProfileStack.Current.IsVisible(c.id))
                .Select(c => c.id);
            Profile.Manual.HideItems(keys);
        }

        private void UnhideAll(object sender, EventArgs e)
        {
            // This is the mirror of HideAll: it collects the keys of the hidden children and
            // passes them to UnhideItems.
            var keys = Nodes
                .OfType<DefaultCommandTreeNode>()
                .Select(node => new { node, id = node.ClassViewDataElement.Key })
                .Where(c => !ProfileStack.Current.IsVisible(c.id))
                .Select(c => c.id);
            Profile.Manual.UnhideItems(keys);
        }

        private void SortAscending(object sender, EventArgs e)
        {
            this.SortOrder = SortOrder.Ascending;
        }

        private void SortDescending(object sender, EventArgs e)
        {
            this.SortOrder = SortOrder.Descending;
        }

        private void SortOriginal(object sender, EventArgs e)
        {
            this.SortOrder = SortOrder.None;
        }

        public void Sort()
        {
            // Only DefaultCommandTreeNode children take part. Because Nodes is rebuilt from this
            // filter, children of any other type are gone after a sort.
            var nodes = Nodes.OfType<DefaultCommandTreeNode>();
            switch (this._sortOrder)
            {
                case SortOrder.Ascending:
                    {
                        // ToArray materialises the sorted list before Clear, because the lazy
                        // query reads from Nodes and would otherwise see an empty collection. Text
                        // is compared with the default string comparer.
                        var sortedNodes = nodes.OrderBy(node => node.Text).ToArray();
                        this.Nodes.Clear();
                        this.Nodes.AddRange(sortedNodes);
                        break;
                    }
                case SortOrder.Descending:
                    {
                        var sortedNodes = nodes.OrderByDescending(node => node.Text).ToArray();
                        this.Nodes.Clear();
                        this.Nodes.AddRange(sortedNodes);
                        break;
                    }
                default:
                    {
                        // SortOrder.None lands here and restores the order given by
                        // ClassViewDataElement.Order. OrderBy is stable, so children with equal
                        // Order values keep their current relative order.
                        var sortedNodes = nodes.OrderBy(node => node.ClassViewDataElement.Order).ToArray();
                        this.Nodes.Clear();
                        this.Nodes.AddRange(sortedNodes);
                        break;
                    }
            }
        }
    }
}
