namespace LanvaVan.Utils.Collections.Tree
{
  ///<summary>Defines a node.</summary>
  public interface ITreeNode : INodeData
  {
		///<summary>The tree of child nodes. May be null.</summary>
    ITreeNodeCollection Nodes {get;}
    
		///<summary>returns true if the nodes are equal.</summary>
		bool Equals(ITreeNode node);

    ///<summary>The parent node.</summary>
    ITreeNode Parent {get;set;}
    ///<summary>Is true if this is the root node; ie has no parent.</summary>
    bool IsRoot {get;}
    /// <summary>
    /// Redeclared so every node must give its own text form.
    /// </summary>
    string ToString();
  }
}
