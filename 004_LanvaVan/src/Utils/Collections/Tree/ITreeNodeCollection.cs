/*
 * Declares a non-generic collection of tree nodes that belongs to an owner node and offers indexed
 * read access plus add, insert, remove, search and clear operations typed to ITreeNode.
 */
using System.Collections.Generic;

namespace LanvaVan.Utils.Collections.Tree
{
  #pragma warning disable 1591
  public interface ITreeNodeCollection : System.Collections.ICollection
  {
    ITreeNode Owner {get;}
    ITreeNode this[int index] { get;}
    void Clear();
    int Add(ITreeNode node);
    bool Contains(ITreeNode node);
    int IndexOf(ITreeNode node);
    void Insert(int i, ITreeNode insertNode);
    void Remove(ITreeNode node);
  }
  #pragma warning restore 1591
}
