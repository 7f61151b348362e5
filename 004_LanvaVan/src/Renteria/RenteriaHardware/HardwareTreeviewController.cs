/*
 * Binds a WinForms TreeView to a list of RenteriaModuleProperties. BuildUpUI lays the modules out,
 * putting each group of two or more modules of the same kind under a ContainerNode. When the user
 * toggles a check box, BeforeCheck asks the base ChangeAvailability whether the change is allowed
 * and cancels it if not. AfterCheck then refreshes the check boxes and recomputes the parent
 * container's state. Both check handlers share the base InUpdating flag, which ignores the check
 * events that those programmatic changes raise again. Selecting a node or focusing the tree
 * reports SelectedValueChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace LanvaVan.Renteria.RenteriaHardware
{
    public class HardwareTreeviewController : HardwareListController
    {
        private bool _autoCheck = false;

        public HardwareTreeviewController(TreeView control)
            : base(control)
        {
            // Check handling comes in two steps: BeforeCheck can veto a change, and AfterCheck
            // syncs the rest of the tree. AfterSelect and GotFocus both report the selection, so
            // listeners also hear when focus returns to an unchanged node.
            TreeView.AfterCheck += new TreeViewEventHandler(TreeView_AfterCheck);
            TreeView.BeforeCheck += new TreeViewCancelEventHandler(TreeView_BeforeCheck);
            TreeView.AfterSelect += new TreeViewEventHandler(TreeView_AfterSelect);
            TreeView.GotFocus += delegate(object sender, EventArgs e)
            {
                OnSelectedValueChanged(EventArgs.Empty);
            };
        }

        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            OnSelectedValueChanged(EventArgs.Empty);
        }

        private void TreeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // Check changes made while InUpdating is set, such as the nested ones from AfterCheck,
            // pass through without any validation.
            if (InUpdating)
                return;

            DisableableTreeNode treeNode = e.Node as DisableableTreeNode;
            // Plain TreeNodes and disabled nodes can never be toggled.
            if (treeNode == null || !treeNode.Enabled)
            {
                e.Cancel = true;
                return;
            }
            ContainerNode containerNode = treeNode as ContainerNode;
            if (containerNode != null)
            {
                List<RenteriaModuleProperties> elements = containerNode.GetChildModules();
                // e.Node.Checked still holds the old state here. Unchecking a checked container
                // makes every child unavailable. Checking it makes only the first child available,
                // which after BuildUpUI is the one with the lowest Index.
                if (e.Node.Checked)
                {
                    elements.ForEach(delegate(RenteriaModuleProperties m)
                    {
                        ChangeAvailability(m, false);
                    });
                }
                else
                {
                    if (elements.Count > 0)
                        ChangeAvailability(elements[0], true);
                }
                // The container's own check is never cancelled, whatever ChangeAvailability
                // returns.
                return;
            }

            HardwareTreeNode item = e.Node as HardwareTreeNode;
            if (item == null)
                return;

            RenteriaModuleProperties module = item.RenteriaModuleProperties;
            // The requested state is the negation of the current one. If ChangeAvailability
            // refuses it, the check is cancelled and the box keeps its state.
            if (!ChangeAvailability(module, !e.Node.Checked))
            {
                e.Cancel = true;
            }
            // Selection moves to the clicked module even when the check was cancelled.
            this.SelectedItem = module;
        }

        private void TreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (InUpdating)
                return;
            // InUpdating stays set across the refresh. The BeforeCheck and AfterCheck events
            // raised by these programmatic Checked changes therefore return early instead of
            // recursing.
            InUpdating = true;
            RefreshCheckBoxes();
            // Only the direct parent container is recomputed, so its box shows whether any child
            // is still available.
            ContainerNode parent = e.Node.Parent as ContainerNode;
            if (parent != null)
                parent.ChildrenChanged();

            // Repaints so that colour changes from Enabled updates become visible.
            Control.Invalidate();

            InUpdating = false;
        }

        /// <summary>
        /// Walks every node depth-first in pre-order, including children of hardware nodes.
        /// Containers contribute only their children, so the result holds exactly the modules that
        /// BuildUpUI added.
        /// </summary>
        private List<RenteriaModuleProperties> GetAllRenteriaModuleProperties(TreeNodeCollection nodes)
        {
            List<RenteriaModuleProperties> map = new List<RenteriaModuleProperties>();
            foreach (TreeNode node in nodes)
            {
                if (node is HardwareTreeNode)
                {
                    map.Add(((HardwareTreeNode)node).RenteriaModuleProperties);
                }
                map.AddRange(GetAllRenteriaModuleProperties(node.Nodes));
            }
            return map;
        }

        protected override List<RenteriaModuleProperties> GetAllRenteriaModuleProperties()
        {
            return GetAllRenteriaModuleProperties(TreeView.Nodes);
        }

        private TreeView TreeView
        {
            get
            {
                return Control as TreeView;
            }
        }

        private HardwareTreeNode SelectedHardwareTreeNode
        {
            get { return TreeView.SelectedNode as HardwareTreeNode; }
            set { TreeView.SelectedNode = value; }
        }

        /// <summary>
        /// The getter returns null when nothing is selected or when a container is selected. The
        /// setter matches by Equals, and when no node matches, FindNode's null clears the
        /// selection.
        /// </summary>
        public override RenteriaModuleProperties SelectedItem
        {
            get
            {
                if (SelectedHardwareTreeNode != null)
                    return SelectedHardwareTreeNode.RenteriaModuleProperties;
                return null;
            }
            set
            {
                HardwareTreeNode node = FindNode(value);
                this.SelectedHardwareTreeNode = node;
            }
        }

        public override bool AutoCheck
        {
            get
            {
                return _autoCheck;
            }
            set
            {
                _autoCheck = value;
            }
        }

        protected override void ClearItems()
        {
            TreeView.Nodes.Clear();
        }

        /// <summary>
        /// The node is found by module Equals. Assigning Checked raises the TreeView check events,
        /// which the InUpdating guard governs.
        /// </summary>
        protected override void SetItemChecked(RenteriaModuleProperties module, bool check)
        {
            HardwareTreeNode node = FindNode(TreeView.Nodes, module);
            node.Checked = check;
        }

        private HardwareTreeNode FindNode(RenteriaModuleProperties module)
        {
            return FindNode(TreeView.Nodes, module);
        }

        /// <summary>
        /// Descends only into non-hardware nodes such as containers, which matches the two-level
        /// layout that BuildUpUI builds. A hardware node that doesn't match ends its branch.
        /// </summary>
        private HardwareTreeNode FindNode(TreeNodeCollection treeNodeCollection, RenteriaModuleProperties module)
        {
            foreach (TreeNode node in treeNodeCollection)
            {
                if (node is HardwareTreeNode)
                {
                    if (module.Equals(((HardwareTreeNode)node).RenteriaModuleProperties))
                        return node as HardwareTreeNode;
                    continue;
                }
                var found = FindNode(node.Nodes, module);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Example: for [A index 1, A index 0, B index 0], the first A pulls in both A entries
        /// sorted as [A0, A1]. They go under a container "A" as "A #1" and "A #2". The second A is
        /// then skipped through modulesAdded. B is alone in its group, so it goes straight to the
        /// root with no index.
        /// </summary>
        protected override void BuildUpUI(List<RenteriaModuleProperties> list)
        {
            List<RenteriaModuleProperties> modulesAdded = new List<RenteriaModuleProperties>();
            foreach (RenteriaModuleProperties amp in list)
            {
                if (modulesAdded.Contains(amp))
                    continue;
                bool showIndex = false;
                TreeNodeCollection parentNode = TreeView.Nodes;

                ContainerNode parent = null;
                List<RenteriaModuleProperties> aml = CountRenteriaModules(list, amp);
                if (aml.Count > 1)
                {
                    ContainerNode node = new ContainerNode(amp.RenteriaModule.ToString());
                    // Starts disabled while it has no children. ChildrenChanged sets the real
                    // state once the children are added and the node is in the tree, where
                    // Enabled's enabled branch can copy the TreeView colour.
                    node.Enabled = false;
                    parentNode.Add(node);
                    parentNode = node.Nodes;
                    parent = node;
                    showIndex = true;
                }
                aml.ForEach(delegate(RenteriaModuleProperties m)
                {
                    AddItem(parentNode, m, showIndex);
                    modulesAdded.Add(m);
                });
                if (parent != null)
                    parent.ChildrenChanged();
            }
        }

        private List<RenteriaModuleProperties> CountRenteriaModules(List<RenteriaModuleProperties> list, RenteriaModuleProperties module)
        {
            // When module comes from list, the result includes module itself, so Count is at least
            // 1. Ordering by Index gives the children their #n order.
            return list.Where(m => m.RenteriaModule.Equals(module.RenteriaModule)).OrderBy(m => m.Index.IntValue).ToList();
        }

        private void AddItem(TreeNodeCollection parent, RenteriaModuleProperties module, bool showIndex)
        {
            HardwareTreeNode node = new HardwareTreeNode(module, showIndex);
            parent.Add(node);
        }

        private HardwareTreeNode FindNode(TreeNodeCollection nodeColl, RenteriaModule renteriaModule)
        {
            foreach (TreeNode node in nodeColl)
            {
                if (node is HardwareTreeNode)
                {
                    RenteriaModule mod = ((HardwareTreeNode)node).RenteriaModuleProperties.RenteriaModule;
                    if (mod.Equals(renteriaModule))
                        return node as HardwareTreeNode;

                    var found = FindNode(node.Nodes, renteriaModule);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Enabled here only changes the text colour, and BeforeCheck reads it to veto checks. A
        /// new node starts with _enabled false but keeps its colour until the setter runs.
        /// </summary>
        public class DisableableTreeNode : TreeNode
        {
            private bool _enabled = false;
            public DisableableTreeNode(string text) : base(text) { }

            public virtual bool Enabled
            {
                get
                {
                    return _enabled;
                }
                set
                {
                    _enabled = value;
                    if (!_enabled)
                    {
                        this.ForeColor = SystemColors.GrayText;
                    }
                    else
                    {
                        // A node not yet in a TreeView keeps its current ForeColor when enabled,
                        // so enabling it before attaching leaves any earlier gray in place.
                        if (this.TreeView != null)
                        {
                            this.ForeColor = this.TreeView.ForeColor;
                        }
                    }
                }
            }
        }

        public class HardwareTreeNode : DisableableTreeNode
        {
            private RenteriaModuleProperties _module;

            public HardwareTreeNode(RenteriaModuleProperties module)
                : this(module, false)
            {
            }

            public HardwareTreeNode(RenteriaModuleProperties module, bool showIndex)
                : base("")
            {
                RenteriaModuleProperties = module;
                // Runs before the node is attached to a tree, so an enabled module keeps the
                // default colour and a disabled one turns gray.
                Enabled = module.Enabled;
                Text = MakeText(showIndex);
            }

            private string MakeText(bool showIndex)
            {
                string text = RenteriaModuleProperties.ToString();
                if (showIndex)
                {
                    // Index is zero-based, so Index 0 shows as "#1".
                    int index = RenteriaModuleProperties.Index.IntValue + 1;
                    text = String.Format("{0} #{1}", text, index);
                }
                return text;
            }

            public RenteriaModuleProperties RenteriaModuleProperties
            {
                get { return _module; }
                private set { _module = value; }
            }
        }

        public class ContainerNode : DisableableTreeNode
        {
            public ContainerNode(string text) : base(text) { }

            /// <summary>
            /// The container becomes checked if any direct child module is available and enabled if
            /// any child is enabled. With no hardware children, both become false. Setting Checked
            /// raises the TreeView check events when the node is in a tree.
            /// </summary>
            internal void ChildrenChanged()
            {
                Checked = IsAChildModuleAvailable();
                Enabled = IsAChildEnabled();
            }

            private bool IsAChildModuleAvailable()
            {
                bool result = false;
                foreach (RenteriaModuleProperties amp in new List<RenteriaModuleProperties>(GetChildModuleProperties()))
                {
                    if (amp.Available.BoolValue)
                        result = true;
                }
                return result;
            }

            private bool IsAChildEnabled()
            {
                bool result = false;
                foreach (RenteriaModuleProperties amp in new List<RenteriaModuleProperties>(GetChildModuleProperties()))
                {
                    if (amp.Enabled)
                        result = true;
                }
                return result;
            }

            internal List<RenteriaModuleProperties> GetChildModules()
            {
                return new List<RenteriaModuleProperties>(GetChildModuleProperties());
            }

            /// <summary>
            /// Yields only the direct HardwareTreeNode children, and does so lazily. Callers copy
            /// the result into a list before using it.
            /// </summary>
            IEnumerable<RenteriaModuleProperties> GetChildModuleProperties()
            {
                foreach (HardwareTreeNode item in this.Nodes.OfType<HardwareTreeNode>())
                {
                    yield return item.RenteriaModuleProperties;
                }
            }
        }

    }
}
