/*
 * Tree node for a command description stored as a file. Tag holds the file path, which also serves
 * as the favorites key. The context menu edits the remarks and writes them back to that file,
 * exports a copy under a chosen name, or deletes the file and its favorites entry. The tooltip
 * shows the remarks, or a tooltip built from the command when the remarks are blank. Command
 * returns the result of CommandBase.Clone on the stored command.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections.Images;
using LanvaVan.Utils.Controls;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureEditor
{
    class LocationCommandTreeNode : CommandTreeNode
    {
        public LocationCommandTreeNode(CommandDescription commandDescription, string fullPath)
        {
            CommandDescription = commandDescription;
            Tag = fullPath;
            Text = commandDescription.Command.Text;
            UpdateToolTip();
            EcoImagelist imagelist = new EcoImagelist();
            ContextMenuStrip.Items.Add(Resources.EditRemarks + "...", null, ContextMenuStrip_EditRemarks);
            ContextMenuStrip.Items.Add(Resources.ExportCommand, null, ContextMenuStrip_Export);
            ContextMenuStrip.Items.Add(Resources.Delete, imagelist.Images16x16[(int)EcoImagelist.Image16x16Name.Delete], OnContextMenuDelete);
        }

        private void OnContextMenuDelete(object sender, System.EventArgs e)
        {
            // The file is deleted first. The favorites list is rebuilt only when removing this
            // path reports that an entry was found.
            File.Delete(Tag as string);
            var favoritesnode = TreeView.Nodes.OfType<FavoriteCommandsTreeNode>().FirstOrDefault();
            if (favoritesnode != null && favoritesnode.Favorites.Remove(Tag as string))
                favoritesnode.UpdateFavorites();
        }

        private void ContextMenuStrip_Export(object sender, System.EventArgs e)
        {
            var dlg = new SaveFileDialog();
            dlg.Filter = Resources.CommandFileFilter;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                var cmd = Command;
                // The exported command takes the chosen file name without its extension as its
                // text; for example, saving as Sweep plus an extension gives "Sweep". The remarks
                // are carried over.
                cmd.Text = Path.GetFileNameWithoutExtension(dlg.FileName);
                var cd = new CommandDescription(cmd, CommandDescription.Remarks);
                SerializeHelper.Serialize(dlg.FileName, cd);
            }
        }

        private void ContextMenuStrip_EditRemarks(object sender, System.EventArgs e)
        {
            var dlg = new StringCollectionDialog();
            dlg.Text = Resources.EditRemarks;
            dlg.TextStringArray = CommandDescription.Remarks;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The new remarks are written back to the same file at Tag, and the tooltip is
                // refreshed to show them.
                CommandDescription.Remarks = dlg.TextStringArray;
                UpdateToolTip();
                SerializeHelper.Serialize((string)Tag, CommandDescription);
            }
        }

        private void UpdateToolTip()
        {
            // Non-blank remarks are joined line by line. Otherwise the built command tooltip is
            // used. On an error the failure is traced and the tooltip keeps whatever text was
            // built before it.
            string desc = string.Empty;
            try
            {
                if (CommandDescription.Remarks != null && CommandDescription.Remarks.Length > 0)
                    desc = string.Join(Environment.NewLine, CommandDescription.Remarks);
                if (string.IsNullOrWhiteSpace(desc))
                    desc = LanvaVan.Shared.ViewData.ViewDataElementHelper.BuildToolTip(CommandDescription.Command, 0);
            }
            catch (Exception ex)
            {
                EcoTrace.TraceError("Error creating tooltip: " + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            ToolTipText = desc;
        }

        public CommandDescription CommandDescription { get; }

        #region CommandTreeNode Implementation
        public override ICommand Command
        {
            get { return CommandBase.Clone(CommandDescription.Command); }
        }

        public override CommandTreeNode Clone()
        {
            // The clone reuses the description and the path and copies the colour.
            return new LocationCommandTreeNode(CommandDescription, Tag as string) { ForeColor = ForeColor };
        }

        public override string FavoritesKey
        {
            get { return Tag as string; }
        }
        #endregion
    }
}
