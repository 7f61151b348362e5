/*
 * Base for command nodes in the procedure editor tree. Each node gets a context menu, and when the
 * node sits under a favorites node the menu gains a remove-from-favorites entry. Subclasses supply
 * the command, a copy of the node and the key under which the node is stored in favorites.
 */
using System.Windows.Forms;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureEditor
{
    public abstract class CommandTreeNode : TreeNode
    {
        protected CommandTreeNode()
        {
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Opening += (sender, e) =>
                                            {
                                                // The entry is named after its own resource text, so
                                                // later openings find it by key and don't add it
                                                // again; inserting at index 0 puts it first in the
                                                // menu.
                                                if ((Parent is FavoriteCommandsTreeNode) &&
                                                    !ContextMenuStrip.Items.ContainsKey(Resources.RemoveFromFavorites))
                                                {
                                                    var item = new ToolStripMenuItem(Resources.RemoveFromFavorites, null, RemoveFromFavorites);
                                                    item.Name = Resources.RemoveFromFavorites;
                                                    ContextMenuStrip.Items.Insert(0, item);
                                                }
                                                e.Cancel = false;
                                            };
        }

        /// <summary>
        /// Removes this node's FavoritesKey from the parent's collection and has the parent
        /// rebuild; does nothing once the node no longer sits under a favorites node.
        /// </summary>
        private void RemoveFromFavorites(object sender, System.EventArgs e)
        {
            var favoritesNode = Parent as FavoriteCommandsTreeNode;
            if (favoritesNode != null)
            {
                favoritesNode.Favorites.Remove(FavoritesKey);
                favoritesNode.UpdateFavorites();
            }
        }

        #region Abstract members
        /// <summary>
        /// ICommand.
        /// </summary>
        public abstract ICommand Command { get; }

        public abstract CommandTreeNode Clone();

        public abstract string FavoritesKey { get; }
        #endregion
    }
}
