/*
 * Keeps the base collection's list in step with a WinForms TreeNodeCollection, either a parent
 * node's children or the ProcedureTreeview's roots. Adding, inserting, removing or clearing
 * therefore also changes what the tree displays. Additions are reported to the owning
 * ProcedureTreeview through OnEcoTreeNodeAdded, and removals and clears dispose the nodes.
 */
using System.Windows.Forms;


namespace LanvaVan.Utils.Controls.ProcedureTreeview
{
    public class EcoTreeNodeCollectionWithParent : EcoTreeNodeCollection
    {
        #region Members
        private  readonly TreeNode _parent = null;
        private readonly ProcedureTreeview _procedureTreeview = null;
        private readonly TreeNodeCollection _nodes = null;
        #endregion

        internal EcoTreeNodeCollectionWithParent(TreeNode parent)
        {
            _nodes = parent.Nodes;
            _parent = parent;
        }
        internal EcoTreeNodeCollectionWithParent(ProcedureTreeview procedureTreeview)
        {
            _procedureTreeview = procedureTreeview;
            _nodes = _procedureTreeview.Nodes;
        }
        public override int Add(TreeNode node)
        {
            base.Add(node);
            int result = _nodes.Add(node);
            if (_procedureTreeview != null)
            {
                _procedureTreeview.OnEcoTreeNodeAdded(node);
                return result;
            }
            // A child collection reports only to a ProcedureTreeview its parent is attached to, so
            // additions under a detached parent are not reported.
            if (_parent != null) 
            {
                if (_parent.TreeView is ProcedureTreeview)
                {
                    ((ProcedureTreeview)_parent.TreeView).OnEcoTreeNodeAdded(node);
                }
            }
            return result;
        }
        public override void Remove(TreeNode node)
        {
            _nodes.Remove(node);
            EcoTrace.TraceVerbose("EcoTreeNodeCollectionWithParent.Remove {0}", node, "Remove");
            if(node is System.IDisposable)
            {
                ((System.IDisposable)node).Dispose();
            }
            base.Remove(node);
        }

        protected override void OnClear()
        {
            _nodes.Clear();
            // CollectionBase calls OnClear before emptying its inner list, so this loop still sees
            // every node to dispose.
            foreach (EcoTreeNode node in this)
            {
                node.Dispose();
            }
            base.OnClear();
        }

        public override void Insert(int index, TreeNode node)
        {
            base.Insert(index, node);
            // The same index is used in both lists, which holds only while every change goes
            // through this collection so their orders match.
            _nodes.Insert(index, node);
            if (_procedureTreeview != null)
            {
                _procedureTreeview.OnEcoTreeNodeAdded(node);
            }
            else if (_parent != null)
            {
                if (_parent.TreeView is ProcedureTreeview)
                {
                    ((ProcedureTreeview)_parent.TreeView).OnEcoTreeNodeAdded(node);
                }
            }
        }
    }
}
