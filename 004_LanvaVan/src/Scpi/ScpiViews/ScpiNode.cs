using System.Windows.Forms;

namespace LanvaVan.Scpi.ScpiViews
{
	/// <summary>
	/// Base Class for ScpiCommandTreeNode and ScpiParameterNode 
	/// This mechanisms is used to built a tree structure of the QueryParameters in a script.
	/// </summary>
	public abstract class ScpiNode:TreeNode
	{
		/// <summary>
		/// The model object a node shows, for use by the tree's consumers.
		/// </summary>
		public abstract object DataSource{get;}	
	}
}
