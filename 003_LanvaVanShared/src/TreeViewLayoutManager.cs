/*
 * Saves and restores a TreeView's layout in a binary file named after the tree, kept in the user's
 * local application data folder. Saving walks the tree depth-first and builds a flat list with one
 * store object per node: expansion state for every node, plus sort order for command-group nodes
 * and favorites for favorite-command nodes. Loading deserializes that list, looks up each entry by
 * FullPath, and applies it to the node it finds. Entries whose path no longer exists are skipped.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using LanvaVan.Utils;

namespace LanvaVan.Shared
{
  public class TreeViewLayoutManager
  {
    internal static TreeNodeStoreObjects StoreTreeLayout(TreeNodeCollection nodes)
    {
      TreeNodeStoreObjects treeNodeStoreObjects = new TreeNodeStoreObjects();
      foreach (TreeNode node in nodes)
      {
        // A node gets the most specific store object whose type check succeeds, so type-specific
        // state is captured alongside expansion.
        var groupNode = node as LanvaVan.Shared.ProcedureEditor.CommandGroupTreeNode;
        if (groupNode != null)
        {
          treeNodeStoreObjects.Add(new CommandGroupTreeNodeStoreObject(groupNode));
        }
        else
        {
          var favoritesNode = node as LanvaVan.Shared.ProcedureEditor.FavoriteCommandsTreeNode;
          if (favoritesNode != null)
          {
            treeNodeStoreObjects.Add(new FavoriteCommandsTreeNodeStoreObject(favoritesNode));
          }
          else
          {
            treeNodeStoreObjects.Add(new TreeNodeStoreObject(node));
          }
        }
        // Children are appended after their parent, which gives a pre-order list, for example
        // Root, Root\A, Root\A\x, Root\B.
        treeNodeStoreObjects.AddRange(StoreTreeLayout(node.Nodes));
      }
      return treeNodeStoreObjects;
    }

    public static void SaveTreeLayout(TreeView tree)
    {
      TreeNodeStoreObjects treeNodeStoreObjects = StoreTreeLayout(tree.Nodes);
      // The file name comes only from tree.Name, so trees with equal names read and write the same
      // file.
      string file = tree.Name + ".bin";
      file = Path.Combine(EcoEnvironment.GetUserLocalApplicationDataFolder(), file);

      LanvaVan.Utils.SerializeHelper.SerializeBinaryformat(file, treeNodeStoreObjects);
    }

    public static void LoadTreeLayout(TreeView tree)
    {
      string file = tree.Name + ".bin";
      file = Path.Combine(EcoEnvironment.GetUserLocalApplicationDataFolder(), file);

      // With no saved file the tree is left exactly as it is.
      if (!File.Exists(file)) return;

      try
      {
        // If the file holds another type, the as-cast yields null; the foreach over it then
        // throws, and the catch below handles it.
        TreeNodeStoreObjects treeNodeStoreObjects = SerializeHelper.DeserializeBinaryformat(file) as TreeNodeStoreObjects;
        LoadTreeLayout(tree, treeNodeStoreObjects);
      }
      catch (Exception e)
      {
        // A failing load is only traced as a warning, and the tree keeps whatever state it reached
        // up to that point.
        EcoTrace.TraceWarning(e.Message, null, "LoadTreeLayout");
      }
    }

    internal static void LoadTreeLayout(TreeView tree, TreeNodeStoreObjects storeObjects)
    {
      foreach (TreeNodeStoreObject treeNodeStoreObject in storeObjects)
        ApplyTreeNodeStoreObject(tree, treeNodeStoreObject);
    }

    internal static void LoadTreeLayout(TreeNodeCollection nodes, TreeNodeStoreObjects storeObjects)
    {
      foreach (TreeNodeStoreObject treeNodeStoreObject in storeObjects)
        ApplyTreeNodeStoreObject(nodes, treeNodeStoreObject);
    }

    static void ApplyTreeNodeStoreObject(TreeView tree, TreeNodeStoreObject treeNodeStoreObject)
    {
      TreeNode node = FindTreeNode(tree, treeNodeStoreObject.FullPath);
      if (node != null) treeNodeStoreObject.ApplyToTreeNode(node);
    }

    static void ApplyTreeNodeStoreObject(TreeNodeCollection nodes, TreeNodeStoreObject treeNodeStoreObject)
    {
      TreeNode node = FindTreeNode(nodes, treeNodeStoreObject.FullPath);
      if (node != null) treeNodeStoreObject.ApplyToTreeNode(node);
    }

    static TreeNode FindTreeNode(TreeView tree, string fullPath)
    {
      return FindTreeNode(tree.Nodes, fullPath);
    }

    /// <summary>
    /// Searches depth-first and returns the first node whose FullPath matches, or null if none
    /// does. Nodes sharing an identical path therefore only ever receive the first match.
    /// </summary>
    static TreeNode FindTreeNode(TreeNodeCollection nodes, string fullPath)
    {
      foreach (TreeNode node in nodes)
      {
        // FullPath is built with the TreeView's PathSeparator, so a saved layout only matches
        // while node texts and the separator stay the same.
        if (node.FullPath.Equals(fullPath)) return node;
        TreeNode foundNode = FindTreeNode(node.Nodes, fullPath);
        if (foundNode != null) return foundNode;
      }
      return null;
    }

    [Serializable()]
    internal class TreeNodeStoreObject
    {
      public TreeNodeStoreObject() { }

      public TreeNodeStoreObject(TreeNode node)
        : this()
      {
        _isExpanded = node.IsExpanded;
        _fullPath = node.FullPath;
      }

      /// <summary>
      /// The defaults below apply to objects built with the parameterless constructor.
      /// </summary>
      string _fullPath = "";
      public string FullPath
      {
        get { return _fullPath; }
        set { _fullPath = value; }
      }

      bool _isExpanded = false;
      public bool IsExpanded
      {
        get { return _isExpanded; }
        set { _isExpanded = value; }
      }

      public virtual void ApplyToTreeNode(TreeNode node)
      {
        // Expansion state is applied explicitly in both directions, so a node saved as collapsed
        // is collapsed even if it is currently expanded.
        if (_isExpanded)
          node.Expand();
        else
          node.Collapse();
      }
    }

    [Serializable()]
    internal class CommandGroupTreeNodeStoreObject : TreeNodeStoreObject
    {
      public CommandGroupTreeNodeStoreObject() { }

      public CommandGroupTreeNodeStoreObject(LanvaVan.Shared.ProcedureEditor.CommandGroupTreeNode node)
        : base(node)
      {
        _sortOrder = node.SortOrder;
      }

      readonly SortOrder _sortOrder = SortOrder.None;

      public override void ApplyToTreeNode(TreeNode node)
      {
        // The node found by path may not be a command-group node any more; its sort order is then
        // skipped, but expansion is still applied.
        var groupNode = node as LanvaVan.Shared.ProcedureEditor.CommandGroupTreeNode;
        if (groupNode != null)
          groupNode.SortOrder = _sortOrder;
        base.ApplyToTreeNode(node);
      }
    }

    [Serializable()]
    internal class FavoriteCommandsTreeNodeStoreObject : TreeNodeStoreObject
    {
      public FavoriteCommandsTreeNodeStoreObject() { }

      public FavoriteCommandsTreeNodeStoreObject(LanvaVan.Shared.ProcedureEditor.FavoriteCommandsTreeNode node)
        : base(node)
      {
        _favorites = node.Favorites;
      }

      /// <summary>
      /// Starts as an empty dictionary for objects built without a node.
      /// </summary>
      readonly Dictionary<string, int> _favorites = new Dictionary<string, int>();

      public override void ApplyToTreeNode(TreeNode node)
      {
        // As with sort order, favorites are only restored when the matched node has the matching
        // type.
        var favoritesNode = node as LanvaVan.Shared.ProcedureEditor.FavoriteCommandsTreeNode;
        if (favoritesNode != null)
          favoritesNode.Favorites = _favorites;
        base.ApplyToTreeNode(node);
      }
    }

    [Serializable()]
    internal class TreeNodeStoreObjects : List<TreeNodeStoreObject>
    {
      public TreeNodeStoreObjects() { }

      /// <summary>
      /// Only elements that are TreeNodeStoreObject instances are taken; any other objects in the
      /// collection are ignored.
      /// </summary>
      public TreeNodeStoreObjects(ICollection c) : this()
      {
        foreach (object o in c)
          if (o is TreeNodeStoreObject) this.Add((TreeNodeStoreObject)o);
      }
    }

  }
}
