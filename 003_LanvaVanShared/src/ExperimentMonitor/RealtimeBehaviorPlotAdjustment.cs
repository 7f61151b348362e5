/*
 * Adds context menu entries to procedure tree nodes so that the user can add realtime plots to one
 * of four measurement plots, and can change options for or delete signal set commands. Attach
 * builds a PlotContextMenu for each collected command that has a tree node and hangs four numbered
 * items on that node, all sharing the same menu as their dropdown. When a dropdown opens, the
 * item's plot number is copied to the shared menu. When that menu then adds a signal set command,
 * the command is marked as a realtime plot with that number, a RealtimeBehaviorPlot provider is
 * created through Parent, and the node gets its options and delete entries. Release leaves all
 * menu items and subscriptions in place.
 */
namespace LanvaVan.Shared.ExperimentMonitor
{
    using LanvaVan.Overall.Settings;
    using LanvaVan.Shared.ContextualActions;
    using LanvaVan.Shared.Properties;
    using LanvaVan.Shared.ViewControllers;
    using LanvaVan.Utils;
    using LanvaVan.Utils.Controls.ProcedureTreeview;
    using LanvaVan.Utils.Datastore;
    using LanvaVan.Utils.Sequencer;
    using LanvaVan.Utils.Sequencer.Controllers;
    using System;
    using System.Linq;
    using System.Windows.Forms;

    internal class RealtimeBehaviorPlotAdjustment : RealtimeBehaviorProvider
    {
        public RealtimeBehaviorPlotAdjustment(IExecCommand command)
            : base(command)
        {
        }

        public new static RealtimeBehaviorDescriptor Descriptor
        {
            get
            {
                RealtimeBehaviorDescriptor descriptor = new RealtimeBehaviorDescriptor { RealtimeBehaviorProviderType = typeof(RealtimeBehaviorPlotAdjustment) };

                // One shared tree view control is requested; it is read back as the first attached
                // control.
                descriptor.RealtimeBehaviorControls.Add(new RealtimeBehaviorControl { Type = typeof(IEcoTreeview), Role = "TreeView", CanShare = true });

                return descriptor;
            }
        }

        private ProcedureTreeview TreeView
        {
            get
            {
                // The cast returns null when the first control is not a ProcedureTreeview.
                return this.Controls[0] as ProcedureTreeview;
            }
        }

        protected override void Attach()
        {
            // Only commands that already have a node in the tree get the Add Plot entries.
            foreach (IExecCommand command in CommandModel.CollectCommands<IExecCommand>(this.Command))
            {
                EcoTreeNode node = this.TreeView.FindTreeNode(command);
                if (node != null)
                {
                    PlotContextMenu contextMenu = new PlotContextMenu(command);
                    // A leading item with the text Custom is removed from the menu before the
                    // items are counted.
                    if (contextMenu.Items.Count > 0 && contextMenu.Items[0].Text == "Custom")
                    {
                        contextMenu.Items.RemoveAt(0);
                    }

                    // Commands whose menu is empty after that removal get no Add Plot entries.
                    if (contextMenu.Items.Count > 0)
                    {
                        contextMenu.PlotCommandAdded += this.AddPlot_PlotCommandAdded;

                        // add context menu with possibility to attach command to RealtimeBehaviorPlot
                        if (node.ContextMenuStrip == null)
                        {
                            // A strip is created only when the node has none, so these items are
                            // appended to any existing menu.
                            node.ContextMenuStrip = new ContextMenuStrip();
                        }

                        // Items 1 to 4 share one dropdown menu, and each item's Tag holds its plot
                        // number; AddPlot_DropDownOpening moves that number onto the shared menu.
                        for (int i = 1; i <= 4; i++)
                        {
                            var item = new ToolStripMenuItem(string.Format("Add Plot to Measurement Plot {0}", i));
                            item.Tag = i;
                            item.DropDown = contextMenu;
                            item.DropDownOpening += this.AddPlot_DropDownOpening;

                            node.ContextMenuStrip.Items.Add(item);
                        }
                    }
                }
            }

            foreach (SignalSetCommand signalSetCommand in CommandModel.CollectCommands<SignalSetCommand>(this.Command))
            {
                // Option and delete entries are added only for signal set commands that report
                // they will be executed.
                if (signalSetCommand.WillBeExecuted())
                {
                    this.AttachSignalSetCommand(signalSetCommand);
                }
            }
        }

        private void AttachSignalSetCommand(SignalSetCommand command)
        {
            // When the tree has no node for the command, one is created under its parent's node;
            // if the parent has no node either, the command gets no entries.
            EcoTreeNode node = this.TreeView.FindTreeNode(command);
            if (node == null)
            {
                EcoTreeNode parentNode = this.TreeView.FindTreeNode(command.Parent);
                if (parentNode != null)
                {
                    node = this.TreeView.TreenodeFactory.CreateEcoTreeNode(command, false, false, false);
                    parentNode.EcoTreeNodes.Add(node);
                }
            }

            if (node != null)
            {
                if (node.ContextMenuStrip == null)
                {
                    node.ContextMenuStrip = new ContextMenuStrip();
                }

                // The menu item's Tag carries the command so the click handlers know which command
                // to act on.
                var item = new ToolStripMenuItem(LanvaVan.Shared.Properties.Resources.PlotOptions + "...", null, this.PlotOptionsClick);
                item.Tag = command;

                node.ContextMenuStrip.Items.Add(item);

                var itemDelete = new ToolStripMenuItem(LanvaVan.Shared.Properties.Resources.Delete, LanvaVan.Shared.Properties.Resources.DeleteHS, this.DeleteClick);
                itemDelete.Tag = command;

                node.ContextMenuStrip.Items.Add(itemDelete);
            }
        }

        protected override void Release()
        {
        }

        private void PlotOptionsClick(object sender, EventArgs e)
        {
            SignalSetCommand command = (SignalSetCommand)((ToolStripMenuItem)sender).Tag;
            // A new settings table is used when the command has none; the table is assigned to the
            // command only when the dialog returns OK.
            var parameters = command.GeneralSettingsTable ?? new GeneralSettingsTable();
            OptionsDialog form = GeneralSettingsTableEditorHelper.CreateDialog(parameters);
            if (form.ShowDialog() == DialogResult.OK)
            {
                GeneralSettingsTableEditorHelper.ApplyGraphicalSettings(parameters, form);
                command.GeneralSettingsTable = parameters;

                // The plot provider bound to this command, if any, is told to apply the new
                // options.
                RealtimeBehaviorPlot provider = Parent.Providers.OfType<RealtimeBehaviorPlot>().Where(p => p.Command == command).FirstOrDefault();

                if (provider != null)
                {
                    provider.ApplyPlotOptions();
                }
            }
        }

        private void DeleteClick(object sender, EventArgs e)
        {
            SignalSetCommand command = (SignalSetCommand)((ToolStripMenuItem)sender).Tag;

            // The provider's data is removed and the provider released before the command is taken
            // out of its parent's command list and its tree node is removed.
            RealtimeBehaviorPlot provider = Parent.Providers.OfType<RealtimeBehaviorPlot>().Where(p => p.Command == command).FirstOrDefault();

            if (provider != null)
            {
                provider.RemoveData();
                Parent.ReleaseProvider(provider);
            }

            command.Parent.Commands.Remove(command);
            EcoTreeNode node = this.TreeView.FindTreeNode(command);

            if (node != null)
            {
                node.Remove();
            }
        }

        private void AddPlot_DropDownOpening(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            // Because all four items share one dropdown, this copies the number of the item being
            // opened; for example, opening item 3 makes a plot added from it get RealtimePlot 3.
            item.DropDown.Tag = item.Tag;
        }

        private void AddPlot_PlotCommandAdded(object sender, ValueEventArgs<IExecCommand> e)
        {
            int index = (int)((PlotContextMenu)sender).Tag; // remember from where the call comes
            // Added commands that are not signal set commands are ignored.
            SignalSetCommand signalSetCommand = e.Value as SignalSetCommand;

            if (signalSetCommand != null)
            {
                signalSetCommand.IsRealtimePlot = true;
                signalSetCommand.RealtimePlot = index;
                // A plot provider is created and attached through Parent, and the command's node
                // then gets its options and delete entries.
                Parent.CreateAndAttachProvider(signalSetCommand, RealtimeBehaviorPlot.Descriptor);
                this.AttachSignalSetCommand(signalSetCommand);
            }
        }
    }
}
