/*
 * Shows the entries of a LocationManager as a tree node. Subfolders of the watched location become
 * group nodes, and entries become leaf nodes built by the subclass through CreateNode. Assigning
 * Manager subscribes to the manager's events and rebuilds the nodes; watcher-thread notifications
 * are marshaled onto the tree's thread with TreeView.Invoke. Additions and reinitialization
 * rebuild everything through ShowNodes, deletions remove just the matching leaf and any groups
 * left empty, and directory renames rename the matching group node in place. Sort field and order
 * live in the manager's settings, which save themselves on every change.
 */
namespace LanvaVan.Shared.Database
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using LanvaVan.Utils;
    using LanvaVan.Utils.General;

    internal abstract class LocationGroupTreeNode<T> : TreeNode
        where T : class
    {
        private LocationManager<T> _manager;

        private delegate void AddNodeToTreeCallback(T value);
        private delegate void DeleteNodeFromTreeCallback(T value);

        public LocationGroupTreeNode(LocationManager<T> manager, string text) 
        {
            Manager = manager;
            Text = text;
        }

        /// <summary>
        /// The setter writes into Manager.Settings, which saves at once. The new order applies at
        /// the next ShowNodes.
        /// </summary>
        public SortOrder SortOrder
        {
            get { return Manager.Settings.SortOrder; }
            set { Manager.Settings.SortOrder = value; }
        }

        public string SortField
        {
            get { return Manager.Settings.SortField; }
            set { Manager.Settings.SortField = value; }
        }

        public LocationManager<T> Manager
        {
            get { return _manager; }
            // Moves the four subscriptions from the old manager to the new one, so the node
            // listens to only one manager, and then rebuilds the nodes.
            set
            {
                if (_manager != null)
                {
                    _manager.DeleteEventHandler -= _manager_DeleteEventHandler;
                    _manager.NewEventHandler -= _manager_NewEventHandler;
                    _manager.InitializedEventHandler -= _manager_InitializedEventHandler;
                    _manager.DirectoryChanged -= _manager_DirectoryChanged;
                }

                _manager = value;

                if (_manager != null)
                {
                    _manager.DeleteEventHandler += _manager_DeleteEventHandler;
                    _manager.NewEventHandler += _manager_NewEventHandler;
                    _manager.InitializedEventHandler += _manager_InitializedEventHandler;
                    _manager.DirectoryChanged += _manager_DirectoryChanged;
                }

                ShowNodes();
            }
        }

        /// <summary>
        /// Returns early while the node is not part of a TreeView. Invoke blocks the calling thread
        /// until the rebuild has run on the tree's thread.
        /// </summary>
        private void _manager_InitializedEventHandler(object sender, EventArgs e)
        {
            if (TreeView == null)
            {
                return;
            }
            // Passes null as the value, since AddNodeToTree ignores it and rebuilds from the whole
            // collection.
            var del = new AddNodeToTreeCallback(AddNodeToTree);
            TreeView.Invoke(del, new object[] { null });
        }

        private void _manager_NewEventHandler(object sender, LocationEventArgs<T> e)
        {
            if (TreeView == null)
            {
                return;
            }
            var del = new AddNodeToTreeCallback(AddNodeToTree);
            TreeView.Invoke(del, new object[] { e.Value });
        }

        private void _manager_DeleteEventHandler(object sender, LocationEventArgs<T> e)
        {
            if (TreeView == null)
            {
                return;
            }
            var del = new DeleteNodeFromTreeCallback(DeleteNodeFromTree);
            TreeView.Invoke(del, new object[] { e.Value });
        }

        private void _manager_DirectoryChanged(object sender, ValueChangeEventArgs<string> e)
        {
            if (TreeView == null)
            {
                return;
            }
            // When called from another thread, re-enters itself on the tree's thread and returns.
            if (TreeView.InvokeRequired)
            {
                TreeView.Invoke(new Action<object, ValueChangeEventArgs<string>>(_manager_DirectoryChanged), sender, e);
                return;
            }

            // The old path, made relative to the location, selects the group node to rename.
            // Example: Location "C:\db" and old path "C:\db\a\b" give the segments "a" and "b".
            // Any segment without a matching node ends the handler with no change.
            var relativeOldPath = e.OldValue.Substring(Manager.Location.Length).Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            TreeNode current = this;
            foreach (var directory in relativeOldPath)
            {
                if (current.Nodes.ContainsKey(directory))
                {
                    current = current.Nodes[directory];
                }
                else
                {
                    return;
                }
            }

            // The last segment of the new path becomes both the key and the text, so later
            // ContainsKey lookups by folder name still find the node.
            var subDir = e.Value.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
            if (subDir == null)
            {
                return;
            }

            current.Name = current.Text = subDir;
        }

        private void AddNodeToTree(T value)
        {
            ShowNodes();
        }

        private void DeleteNodeFromTree(T value)
        {
            // A file saved again is deleted and moved back in at once, and the watcher's events come
            // on thread-pool threads: a delete event may come after the new event of the same
            // value, which the collection holds again; its node stays.
            TreeNode node = FindMatchingTreeNode(Nodes, value);
            // Climbs upward, removing the node and then every parent left without children. It
            // stops at the first parent that still has children, or when there is no parent.
            if (node != null && !Manager.CollectionContainsValue(value))
            {
                TreeNode parent = node.Parent;
                while (parent != null)
                {
                    parent.Nodes.Remove(node);
                    if (parent.Nodes.Count > 0)
                    {
                        break;
                    }
                    node = parent;
                    parent = node.Parent;
                }
            }
        }

        /// <summary>
        /// Depth-first search that tests each node before its children; the subclass decides what
        /// counts as a match through Equals.
        /// </summary>
        private TreeNode FindMatchingTreeNode(TreeNodeCollection treeNodeCollection, T value)
        {
            foreach (TreeNode node in treeNodeCollection)
            {
                if (Equals(node, value))
                {
                    return node;
                }

                TreeNode found = FindMatchingTreeNode(node.Nodes, value);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        protected abstract TreeNode CreateNode(T value, string fullPath);
        protected abstract bool Equals(TreeNode node, T value);

        /// <summary>
        /// Rebuilds all children from a sorted snapshot of the manager's collection. Expanded state
        /// survives because the layout is stored before Clear and reapplied after the loop. Layout
        /// updates are suspended only while the node is attached to a TreeView.
        /// </summary>
        protected void ShowNodes()
        {
            if (TreeView != null)
            {
                TreeView.SuspendLayout();
                TreeView.BeginUpdate();
            }
            //--- store plus signs
            var store = TreeViewLayoutManager.StoreTreeLayout(Nodes);
            Nodes.Clear();

            // Set to -1 only when sorting descending by "_text", otherwise 1. It sets which
            // comparison result puts a new group node before an existing child.
            int sign = SortField == "_text" && SortOrder == SortOrder.Descending ? -1 : 1;
            var collection = Manager.GetCollection();
            collection.Sort(new FieldComparerValue<string, T>(SortField, SortOrder));

            foreach (var pair in collection)
            {
                try
                {
                    // Entries directly in the location go under this node, and entries in
                    // subfolders go under a chain of group nodes keyed by folder name. Entries
                    // whose folder does not start with the location are skipped.
                    string groupDirectory = Path.GetDirectoryName(pair.Key);
                    TreeNode destination = null;

                    if (groupDirectory == Manager.Location)
                    {
                        destination = this;
                    }
                    else if (groupDirectory.StartsWith(Manager.Location))
                    {
                        groupDirectory = groupDirectory.Substring(Manager.Location.Length);
                        var directoryNames = groupDirectory.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
                        destination = this;
                        foreach (var nodeName in directoryNames)
                        {
                            if (destination.Nodes.ContainsKey(nodeName))
                            {
                                destination = destination.Nodes[nodeName];
                            }
                            else
                            {
                                // A missing group is inserted before the first child whose type
                                // derives from TreeNode, or whose text compares to the folder name
                                // with a result equal to sign. It is appended when no child
                                // qualifies.
                                var indexes = from TreeNode node in destination.Nodes
                                              where node.GetType().IsSubclassOf(typeof(TreeNode)) || node.Text.CompareTo(nodeName) == sign
                                              select destination.Nodes.IndexOf(node);
                                int index = indexes.Any() ? indexes.First() : destination.Nodes.Count;
                                destination = destination.Nodes.Insert(index, nodeName, nodeName);
                            }
                        }
                    }

                    if (destination != null)
                    {
                        destination.Nodes.Add(CreateNode(pair.Value, pair.Key));
                    }
                }
                catch (System.Exception ex)
                {
                    // A failing entry is traced and skipped, so the rest of the tree is still
                    // built.
                    EcoTrace.TraceError("Unable to load {0}: " + ex.Message + Environment.NewLine + ex.StackTrace, pair.Key, "ShowNodes");
                }
            }
            TreeViewLayoutManager.LoadTreeLayout(Nodes, store);
            if (TreeView != null)
            {
                TreeView.EndUpdate();
                TreeView.ResumeLayout();
            }
        }
    }
}
