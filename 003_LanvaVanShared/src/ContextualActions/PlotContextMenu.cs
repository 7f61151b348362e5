/*
 * Builds a Windows Forms menu of the default plot commands that can link automatically to the
 * context command's signals. Choosing an entry clones that template, links each dangling parameter
 * to a matching context signal, appends the clone under the context and raises PlotCommandAdded.
 * The templates are loaded once into a static list shared by every menu, and they stay unchanged
 * because only clones are modified.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using System.Windows.Forms;
using LanvaVan.Utils.Collections;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Shared.ProcedureEditor;
using System.Linq;

namespace LanvaVan.Shared.ContextualActions
{
    /// <summary>
    /// Creates a context menu of supported plots for this command. If selected the plot is added to the procedure.
    /// </summary>
    class PlotContextMenu : ContextMenuStrip
    {
        #region Members

        private readonly IExecCommand _context;
        internal static List<IExecCommand> _defaultPlots;
        internal static List<IExecCommand> DefaultPlots
        {
            get
            {
                // Loaded on first use from the "GroupPlots" and "GroupPlotsFRA" groups and then
                // reused by every menu instance.
                if (_defaultPlots == null)
                    _defaultPlots = DefaultCommandFactory.DefaultCommandsGroup(new List<string> { "GroupPlots", "GroupPlotsFRA" });
                return _defaultPlots;
            }
        }
        #endregion

        public PlotContextMenu(IExecCommand context)
        {
            _context = context;
            // An absent context, missing parameters or no linkable signals leave the menu empty,
            // and the popup hides its plot button when Items.Count is 0.
            if (_context is null || _context.CommandParameters13 is null || ContextualActions.GetAllLinkableSignals(_context).Count() == 0)
                return;

            foreach (var cmd in DefaultPlots)
            {
                if (CommandHelper.CanAutoLinkParameters(cmd, _context))
                {
                    ToolStripItem item = Items.Add(cmd.Text, null, AddPlot);
                    // The shared template rides on the item's Tag and is cloned only when the item
                    // is clicked.
                    item.Tag = cmd;
                }
            }
        }

        private void AddPlot(object sender, EventArgs e)
        {
            var item = sender as ToolStripItem;
            if (item == null)
                return;

            var cmd = item.Tag as IExecCommand;
            if (cmd is null)
                return;

                // The object self is shared with the menu. Therefore we must make a copy.
                cmd = SerializeHelper.Clone<IExecCommand>(cmd, default(System.Runtime.Serialization.StreamingContextStates), null);

                // The command has basicly parameters dangling in the void. Try to automatically link.
                foreach (var param in cmd.CommandParameters13)
                {
                    // Only parameters that ask for auto-linking and name an AutoLink target are
                    // linked; all others keep the template's settings.
                    if (param.AutoLinkNeeded && param.AutoLink != null)
                    {

                        IExecCommand src = _context;
                        ICommandParameter linkedSignal = _context.CommandParameters13.FindSignal(param.AutoLink);
                        // Follows windowed signals back to their source, moving src to each
                        // source's parent. If a source is null, the loop ends with linkedSignal
                        // null and src left at the last parent found.
                        while (linkedSignal is Windower.WindowedSignalCommandParameter)
                        {
                            linkedSignal = ((Windower.WindowedSignalCommandParameter)linkedSignal).SourceParameter;
                            if (linkedSignal is not null)
                                src = linkedSignal.Parent;
                        }

                        // some special treatment for FHCyclic voltammetry
                        if (linkedSignal != null && linkedSignal.Parent is SignalBuilderCommand)
                        {
                            // For a signal built by a signal builder, the cyclic voltammetry
                            // provider becomes the source; if several providers qualify, the last
                            // one wins.
                            foreach (ICommand c in ((SignalBuilderCommand)linkedSignal.Parent).Providers)
                            {
                                if (c is FHCyclicVoltammetry2)
                                    src = (FHCyclicVoltammetry2)c;
                            }
                        }

                        // The source only shapes the list of candidate names. The signal itself is
                        // searched again among the context's parameters.
                        List<string> filterAutoLink = CommandHelper.FilterParameterAutoLink(src, param);
                        var srcParam = _context.CommandParameters13.FindSignal(filterAutoLink);
                        // With no match the parameter stays unlinked, but the plot is still added.
                        if (srcParam != null)
                        {
                            param.LinkTo(srcParam);
                        }
                    }
                }

                // The clone is added even if some of its parameters could not be linked, and the
                // event is raised afterwards.
                _context.Commands.Add(cmd);
            OnPlotCommandAdded(cmd);
        }

        /// <summary>
        /// Occurs when a plot command has been added.
        /// </summary>
        public event ValueEventHandler<IExecCommand> PlotCommandAdded;

        private void OnPlotCommandAdded(IExecCommand plotCommand)
        {
            if (PlotCommandAdded != null)
                PlotCommandAdded(this, new ValueEventArgs<IExecCommand>(plotCommand));
        }
    }
}
