/*
 * A CollectionBase list of tree nodes with typed add, insert, remove and lookup. It only stores
 * nodes and touches no TreeView, so derived classes override the virtual members to mirror changes
 * elsewhere.
 */
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls.ProcedureTreeview
{
    using System.Collections;

    public class EcoTreeNodeCollection : CollectionBase
    {
        #region Public Members
        public virtual int Add(TreeNode treeNode)
        {
            return List.Add(treeNode);
        }

        public void AddRange(IList ecoTreeNodeCollection)
        {
            foreach (TreeNode treeNode in ecoTreeNodeCollection)
            {
                Add(treeNode);
            }
        }

        public TreeNode this[int index]
        {
            // The getter returns null for an entry that isn't an EcoTreeNode, even though any
            // TreeNode can be stored.
            get { return List[index] as EcoTreeNode; }

            set { List[index] = value; }
        }

        public virtual void Remove(TreeNode node)
        {
            List.Remove(node);
        }

        public bool Contains(TreeNode node)
        {
            return List.Contains(node);
        }

        public virtual void Insert(int index, TreeNode node)
        {
            List.Insert(index, node);
        }
        #endregion
    }
}
