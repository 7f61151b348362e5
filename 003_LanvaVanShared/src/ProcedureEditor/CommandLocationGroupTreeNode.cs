/*
 * Shows the command descriptions kept in one location folder as a tree node. Its context menu can
 * sort them ascending or descending, and it can import a command file into that folder. Each sort
 * entry sets SortOrder and calls the base ShowNodes to rebuild the children. Import copies the
 * chosen file into Manager.Location. It asks before replacing an existing file, and it skips the
 * copy when the source and the destination are the same file. CreateNode and Equals give the base
 * class LocationCommandTreeNode children, matched by their command.
 */
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using LanvaVan.Shared.Database;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections.Images;
using LanvaVan.Utils.Controls;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureEditor
{
    class CommandLocationGroupTreeNode : LocationGroupTreeNode<CommandDescription>
    {
        public CommandLocationGroupTreeNode(LocationManager<CommandDescription> manager, string text)
            : base(manager, text)
        {
            SortField = "Name";
            EcoImagelist imagelist = new EcoImagelist();
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Opening += ContextMenuStrip_Opening;
            // The order of the items matters: ContextMenuStrip_Opening casts Items[0] and Items[1]
            // to menu items to set their check marks, so the two sort entries must stay first.
            ContextMenuStrip.Items.Add(Resources.ProcedureSortAscending,
                                       imagelist.Images16x16[(int) EcoImagelist.Image16x16Name.OrderAZ],
                                       OnContextMenuSortAscending);
            ContextMenuStrip.Items.Add(Resources.ProcedureSortDescending,
                                       imagelist.Images16x16[(int) EcoImagelist.Image16x16Name.OrderZA],
                                       OnContextMenuSortDescending);
            ContextMenuStrip.Items.Add(new ToolStripSeparator());
            ContextMenuStrip.Items.Add(Resources.ImportCommand, null, ContextMenuStrip_Import);
        }

        private void OnContextMenuSortAscending(object sender, System.EventArgs e)
        {
            SortOrder = SortOrder.Ascending;
            ShowNodes();
        }

        private void OnContextMenuSortDescending(object sender, System.EventArgs e)
        {
            SortOrder = SortOrder.Descending;
            ShowNodes();
        }

        /// <summary>
        /// Check marks are refreshed each time the menu opens, so they always match the current
        /// SortOrder; any other order leaves both unchecked.
        /// </summary>
        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ((ToolStripMenuItem) ContextMenuStrip.Items[0]).Checked = SortOrder == SortOrder.Ascending;
            ((ToolStripMenuItem) ContextMenuStrip.Items[1]).Checked = SortOrder == SortOrder.Descending;
        }

        private void ContextMenuStrip_Import(object sender, System.EventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.Filter = Resources.CommandFileFilter;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The destination keeps the chosen file's name but moves it into the location
                // folder, e.g. picking C:\in\Sweep with location D:\cmds gives D:\cmds\Sweep.
                string cmdpath = Manager.Location + Path.DirectorySeparatorChar + Path.GetFileName(dlg.FileName);
                bool overwrite = true;
                if (File.Exists(cmdpath))
                    overwrite =
                        MessageBox.Show(Resources.OverwriteCommandQuestion, Path.GetFileNameWithoutExtension(cmdpath),
                                        MessageBoxButtons.OKCancel) == DialogResult.OK;
                // Cancel in the overwrite prompt skips the copy. So does importing a file already
                // in the folder, which is caught by comparing full paths without regard to case.
                if (overwrite && !string.Equals(Path.GetFullPath(dlg.FileName), Path.GetFullPath(cmdpath),
                                                System.StringComparison.OrdinalIgnoreCase))
                    File.Copy(dlg.FileName, cmdpath, true);
            }
        }

        /// <summary>
        /// fullPath becomes the child node's Tag, which later serves as its file path and favorites
        /// key.
        /// </summary>
        protected override TreeNode CreateNode(CommandDescription value, string fullPath)
        {
            return new LocationCommandTreeNode(value, fullPath);
        }

        /// <summary>
        /// A node matches a description when their commands are equal; a null description never
        /// matches.
        /// </summary>
        protected override bool Equals(TreeNode node, CommandDescription value)
        {
            var commandnode = node as LocationCommandTreeNode;
            return value != null && value.Command.Equals(commandnode.CommandDescription.Command);
        }
    }
}
