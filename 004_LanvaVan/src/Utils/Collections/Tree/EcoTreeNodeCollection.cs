/*
 * A typed list of tree nodes that belongs to one owner node. Add and Insert set each new node's
 * Parent to that owner before storing it. Changing Owner later affects only nodes added
 * afterwards. Remove and the indexer setter leave Parent untouched.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace LanvaVan.Utils.Collections.Tree
{
	#region Documentation
	/// <summary>
	/// EcoTreeNodeCollection: Collection class for EcoTreeNode objects.
	/// </summary>
	#endregion
	[
		Serializable
	]
	public class EcoTreeNodeCollection : CollectionBase, ITreeNodeCollection
	{
		public const string DEFAULT_TREENODE_NAME = "Tree Node";

		private ITreeNode _owner;

		// constructor
		public EcoTreeNodeCollection( ITreeNode owner ) : base()
		{
			_owner = owner;
		}

		#region Properties
		public ITreeNode Owner
		{
			get
			{
				return _owner;
			}
			set
			{
				_owner = value;
			}
		}

		public ITreeNode this[int index]
		{
			get
			{
				return (ITreeNode) List[ index ];
			}

			set
			{
				// Unlike Add and Insert, this stores the node without setting its Parent.
				List[index] = value;
			}
		}
		#endregion

		public virtual int Add( ITreeNode node )
		{
			// Parent is set before the node is stored, so even when List.Add throws, the node has
			// already been given this owner.
			node.Parent = _owner;
			return List.Add( node );
		}

		public bool Contains( ITreeNode node )
		{
			return List.Contains( node );
		}
		
		public virtual void Insert( int index, ITreeNode node )
		{
			node.Parent = _owner;
			List.Insert( index, node );
		}

		public int IndexOf( ITreeNode node )
		{
			return List.IndexOf( node );
		}

		public void Remove( ITreeNode node )
		{
			List.Remove( node );
		}
	}
}
