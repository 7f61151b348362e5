/*
 * Keeps a top-level "favorites" node that shows up to ten copies of command nodes from the other
 * groups, ranked by a score per FavoritesKey. Dragging a command in the tree raises its score
 * through the ItemDrag handler. Assigning Favorites lowers every score by one before rebuilding.
 * Children are rebuilt from scratch on every update.
 */
namespace LanvaVan.Shared.ProcedureEditor
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using ProcedureSetup.PresentationModelNodes;
    using Properties;


    internal class FavoriteCommandsTreeNode : TreeNode
    {
        /// <summary>
        /// This maps a command's FavoritesKey to its score, and higher scores rank first.
        /// </summary>
        private Dictionary<string, int> _favorites = new Dictionary<string, int>();

        public FavoriteCommandsTreeNode(TreeView parent)
        {
            this.Text = Resources.FavoriteCommands;
            parent.ItemDrag += TreeView_ItemDrag;
        }

        public Dictionary<string, int> Favorites
        {
            get
            {
                return _favorites;
            }
            set
            {
                _favorites = value;
                // Each assignment lowers every score by one before rebuilding, for example {a:3,
                // b:1} becomes {a:2, b:0}. The keys are copied to a list first so the values can
                // be rewritten inside the loop. The node must already be in a TreeView.
                foreach (var key in _favorites.Keys.ToList())
                {
                    _favorites[key] = _favorites[key] - 1;
                }

                this.TreeView.BeginUpdate();
                this.UpdateFavorites();
                this.TreeView.EndUpdate();
            }
        }

        public static void CreateOrUpdateFavorites(TreeView parent)
        {
            var favoriteCommandsTreeNode = parent.Nodes.OfType<FavoriteCommandsTreeNode>().FirstOrDefault();

            // node does not exist yet -> create one
            if (favoriteCommandsTreeNode == null)
            {
                // A new node starts with an empty dictionary and no children.
                parent.Nodes.Insert(0, new FavoriteCommandsTreeNode(parent));
            }
            else
            {
                // update existing node
                favoriteCommandsTreeNode.UpdateFavorites();
            }
        }

        public void UpdateFavorites()
        {
            // This scans the direct CommandTreeNode children of every top-level node except this
            // one. It keeps those whose non-null key is in the dictionary, including keys scored
            // at or below zero, and ranks them by descending score.
            var usedFavorites = this.TreeView.Nodes
                .OfType<TreeNode>()
                .Where(groupNode => groupNode != this)
                .SelectMany(groupNode => groupNode.Nodes.OfType<CommandTreeNode>(), (groupNode, node) => (new { groupNode, node }))
                .Select(c => new { c, key = c.node.FavoritesKey })
                .Where(c => c.key != null && this._favorites.ContainsKey(c.key))
                .OrderByDescending(c => this._favorites[c.key])
                .Select(c => c.c.node);

            Nodes.Clear();
            // At most ten entries are shown. Clones are added because a TreeNode can have only one
            // parent, which leaves the originals in their groups.
            foreach (var node in usedFavorites.Take(10))
            {
                this.Nodes.Add(node.Clone());
            }
        }

        private void TreeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            var commandTreeNode = e.Item as CommandTreeNode;
            if (commandTreeNode != null)
            {
                var favoritesKey = commandTreeNode.FavoritesKey;
                if (favoritesKey != null)
                {
                    // A known key with a positive score gains one. A new key, or one decayed to
                    // zero or below, restarts at 3; for example, a score of 0 becomes 3 after one
                    // drag.
                    if (_favorites.ContainsKey(favoritesKey) && _favorites[favoritesKey] > 0)
                    {
                        _favorites[favoritesKey]++;
                    }
                    else
                    {
                        _favorites[favoritesKey] = 3;
                    }
                    this.TreeView.BeginUpdate();
                    this.UpdateFavorites();
                    this.TreeView.EndUpdate();
                }
            }
        }
    }
}
