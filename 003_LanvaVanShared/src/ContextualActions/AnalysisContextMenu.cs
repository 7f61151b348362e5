/*
 * Builds a right-click menu of analysis commands for one command context, offering only the
 * entries whose input signals can be found among that context's parameters. Each entry stores a
 * template command from DefaultCommandFactory in its Tag and takes its caption from that
 * template's Text. On click, a handler clones the template and links the clone's inputs to the
 * context's signals, looking them up again at that moment. It then adds the clone to the context's
 * Commands, or to the Parent's Commands for the X/Y analyses, and raises AnalysisCommandAdded.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Shared.Commands;
using LanvaVan.Shared.Commands.Editors;
using LanvaVan.Shared.FilterAndSelect;
using LanvaVan.Shared.FilterAndSelect.Filters;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ContextualActions
{
    /// <summary>
    /// Subscribers learn about newly created commands only through AnalysisCommandAdded; the menu
    /// itself keeps no record of what it added.
    /// </summary>
    internal class AnalysisContextMenu : ContextMenuStrip
    {
        /// <summary>
        /// Source of the signals that decide which entries appear, and the owner (directly or
        /// through Parent) of the commands the handlers add. All handlers dereference it, which
        /// works only because no items are created when it or its parameter collection is null.
        /// </summary>
        private readonly IExecCommand _context;

        /// <summary>
        /// Each block below checks one group of signals or filters independently, so any mix of
        /// entries can appear. An empty menu results when the context is null or has no parameter
        /// collection.
        /// </summary>
        public AnalysisContextMenu(IExecCommand context)
        {
            _context = context;
            if (_context != null)
            {
                if (_context.CommandParameters13 != null)
                {
                    // Parent must be present as well, because AddAnalysis puts its commands into
                    // the Parent's Commands rather than into the context's.
                    ICommandParameter x = _context.CommandParameters13.FindSignal("X");
                    ICommandParameter y = _context.CommandParameters13.FindSignal("Y");
                    if (x != null && y != null && _context.Parent != null)
                    {
                        ToolStripMenuItem filterMenu = new ToolStripMenuItem(Properties.Resources.ContextSmooth);
                        Items.Add(filterMenu);

                        // Items are created with an empty caption and then renamed from the
                        // template's Text. The click handler later reads the same Tag back, so Tag
                        // must hold an IExecCommand.
                        ToolStripItem filterMenuItem = filterMenu.DropDownItems.Add("", null, AddAnalysis);
                        filterMenuItem.Tag = DefaultCommandFactory.DefaultFromFactory("MathSmoothSavitzkyGolay");
                        filterMenuItem.Text = ((IExecCommand)filterMenuItem.Tag).Text;

                        filterMenuItem = filterMenu.DropDownItems.Add("", null, AddAnalysis);
                        filterMenuItem.Tag = DefaultCommandFactory.DefaultFromFactory("MathSmoothFft");
                        filterMenuItem.Text = ((IExecCommand)filterMenuItem.Tag).Text;

                        ToolStripMenuItem fitMenu = new ToolStripMenuItem(Properties.Resources.ContextBaselineCorrection);
                        Items.Add(fitMenu);

                        ToolStripItem fitMenuItem = fitMenu.DropDownItems.Add("", null, AddAnalysis);
                        fitMenuItem.Tag = DefaultCommandFactory.DefaultFromFactory("PolynomialFixedOrderFitCommand");
                        fitMenuItem.Text = ((IExecCommand)fitMenuItem.Tag).Text;

                        fitMenuItem = fitMenu.DropDownItems.Add("", null, AddAnalysis);
                        fitMenuItem.Tag = DefaultCommandFactory.DefaultFromFactory("PolynomialMaxOrderFitCommand");
                        fitMenuItem.Text = ((IExecCommand)fitMenuItem.Tag).Text;

                        fitMenuItem = fitMenu.DropDownItems.Add("", null, AddAnalysis);
                        fitMenuItem.Tag = DefaultCommandFactory.DefaultFromFactory("ExponentialFitCommand");
                        fitMenuItem.Text = ((IExecCommand)fitMenuItem.Tag).Text;

                        // Moving Average Fit Command  
                        fitMenuItem = fitMenu.DropDownItems.Add("", null, AddAnalysis);
                        fitMenuItem.Tag = DefaultCommandFactory.DefaultFromFactory("MovingAverageFitCommand");
                        fitMenuItem.Text = ((IExecCommand)fitMenuItem.Tag).Text;

                        // Peak search and the math commands below are top-level entries but share
                        // the same X/Y handler as the submenu items.
                        ToolStripItem peakMenu = Items.Add("", null, AddAnalysis);
                        peakMenu.Tag = DefaultCommandFactory.DefaultFromFactory("PeakSearchCommand");
                        peakMenu.Text = ((IExecCommand)peakMenu.Tag).Text;

                        ToolStripItem mathRegressMenu = Items.Add("", null, AddAnalysis);
                        mathRegressMenu.Tag = DefaultCommandFactory.DefaultFromFactory("MathRegression");
                        mathRegressMenu.Text = ((IExecCommand)mathRegressMenu.Tag).Text;

                        ToolStripItem mathDifferMenu = Items.Add("", null, AddAnalysis);
                        mathDifferMenu.Tag = DefaultCommandFactory.DefaultFromFactory("MathDifferentiation");
                        mathDifferMenu.Text = ((IExecCommand)mathDifferMenu.Tag).Text;

                        ToolStripItem mathIntegrMenu = Items.Add("", null, AddAnalysis);
                        mathIntegrMenu.Tag = DefaultCommandFactory.DefaultFromFactory("MathIntegration");
                        mathIntegrMenu.Text = ((IExecCommand)mathIntegrMenu.Tag).Text;

                        ToolStripItem mathFFTMenu = Items.Add("", null, AddAnalysis);
                        mathFFTMenu.Tag = DefaultCommandFactory.DefaultFromFactory("MathFft");
                        mathFFTMenu.Text = ((IExecCommand)mathFFTMenu.Tag).Text;


                        ToolStripMenuItem menuCorrosionRate = new ToolStripMenuItem(Properties.Resources.ContextCorrosionRate);
                        Items.Add(menuCorrosionRate);

                        ToolStripItem CorRateMenuItem = menuCorrosionRate.DropDownItems.Add("", null, AddAnalysis);
                        CorRateMenuItem.Tag = DefaultCommandFactory.DefaultFromFactory("CorrosionRateTafelSlopeCommand");
                        CorRateMenuItem.Text = ((IExecCommand)CorRateMenuItem.Tag).Text;

                        CorRateMenuItem = menuCorrosionRate.DropDownItems.Add("", null, AddAnalysis);
                        CorRateMenuItem.Tag = DefaultCommandFactory.DefaultFromFactory("CorrosionRateFitCommand");
                        CorRateMenuItem.Text = ((IExecCommand)CorRateMenuItem.Tag).Text;
                    }
                    // Shown only if every parameter the template marks AutoLinkNeeded finds a
                    // signal under its AutoLink name. All() on an empty sequence is true, so a
                    // template with no auto-link parameters always qualifies.
                    IExecCommand convolutionCommand = DefaultCommandFactory.DefaultFromFactory("ConvolutionCommand") as IExecCommand;
                    if (convolutionCommand.CommandParameters13.Where(cp => cp.AutoLinkNeeded).All(cp => _context.CommandParameters13.FindSignal(cp.AutoLink) != null))
                    {
                        Items.Add(convolutionCommand.Text, null, AddAnalysisAutoLink).Tag = convolutionCommand;
                    }
                    // Each lookup lists alternative signal names. AddNoiseAnalysis repeats these
                    // exact lists, so changing one without the other would show an entry whose
                    // click adds nothing.
                    var timeSignal = _context.CommandParameters13.FindSignal("CalcTime", "CorrectedTime");
                    var potentialSignal = _context.CommandParameters13.FindSignal("EI_0.CalcPotential", "Potential", "Ecn_0.CalcPotential");
                    var currentSignal = _context.CommandParameters13.FindSignal("EI_0.CalcCurrent", "Current");

                    if (timeSignal != null && potentialSignal != null && currentSignal != null)
                    {
                        ToolStripItem analysisMenuItem = Items.Add("", null, AddNoiseAnalysis);
                        analysisMenuItem.Tag = DefaultCommandFactory.DefaultFromFactory("NoiseAnalysisCommand");
                        analysisMenuItem.Text = ((IExecCommand)analysisMenuItem.Tag).Text;
                    }

                    // The impedance signals gate four entries with three different handlers, so
                    // each template must expose the input names its handler indexes.
                    var frequencySignal = _context.CommandParameters13.FindSignal("Frequency");
                    var zRealSignal = _context.CommandParameters13.FindSignal("H_Real");
                    var zImSignal = _context.CommandParameters13.FindSignal("H_Imaginary");
                    if (frequencySignal != null && zRealSignal != null && zImSignal != null)
                    {
                        // Circle fit has its own handler because it maps Frequency, H_Real and
                        // H_Imaginary onto InputZ, InputX and InputY.
                        ToolStripItem analysisMenuItemCircle = Items.Add("", null, AddAnalysisCircleFit);
                        analysisMenuItemCircle.Tag = DefaultCommandFactory.DefaultFromFactory("ElectrochemicalCircleFitCommand");
                        analysisMenuItemCircle.Text = ((IExecCommand) analysisMenuItemCircle.Tag).Text;

						ToolStripItem analysisMenuItemFra = Items.Add("", null, AddAnalysisFra);
						analysisMenuItemFra.Tag = DefaultCommandFactory.DefaultFromFactory("FitAndSimulationCommand");
						analysisMenuItemFra.Text = ((IExecCommand) analysisMenuItemFra.Tag).Text;

						// Kronig-Kramers reuses the FitAndSimulation handler, so its template must
						// have parameters named InputFrequency, InputReal and InputImaginary, or
						// the indexer lookup at click time fails.
						ToolStripItem analysisMenuItemKramer = Items.Add("", null, AddAnalysisFra);
                        analysisMenuItemKramer.Tag = DefaultCommandFactory.DefaultFromFactory("KronigKramersCommand");
                        analysisMenuItemKramer.Text = ((IExecCommand)analysisMenuItemKramer.Tag).Text;
                                               
                        // Uses the unlinked handler, so the added command gets no input links from
                        // this menu.
                        ToolStripItem analysisMenuItemNyquist = Items.Add("", null, AddAnalysisUnlinked);
						analysisMenuItemNyquist.Tag = DefaultCommandFactory.DefaultFromFactory("PlotsAllFraData");
						analysisMenuItemNyquist.Text = ((IExecCommand)analysisMenuItemNyquist.Tag).Text;
                    }

                    // The potential scan entry appears when this filter, built from the listed
                    // impedance and DC signal names, returns at least one result for the context.
                    // The display strings are only labels for the selectors.
                    var eisFilter = new ParameterProviderFilter("FRA");
                    eisFilter.Selectors.Add(new CommandParameterSelector(Properties.Resources.Frequency, "Frequency"));
                    eisFilter.Selectors.Add(new CommandParameterSelector(Properties.Resources.DisplayZReal, "H_Real"));
                    eisFilter.Selectors.Add(new CommandParameterSelector(Properties.Resources.DisplayZImaginary, "H_Imaginary"));
                    eisFilter.Selectors.Add(new CommandParameterSelector(Properties.Resources.DisplayZModulus, "H_Modulus"));
                    eisFilter.Selectors.Add(new CommandParameterSelector(Properties.Resources.DisplayZPhase, "H_Phase"));
                    eisFilter.Selectors.Add(new CommandParameterSelector(string.Format("{0} (DC)", Properties.Resources.Potential), "ChannelXDC"));
                    eisFilter.Selectors.Add(new CommandParameterSelector(string.Format("{0} (DC)", Properties.Resources.Current), "ChannelYDC"));
                    if (eisFilter.Result(_context).Count > 0)
                    {
                        var eisMenu = Items.Add("", null, AddAnalysisUnlinked);
                        eisMenu.Tag = DefaultCommandFactory.DefaultFromFactory("PotentialScanData");
                        eisMenu.Text = ((IExecCommand)eisMenu.Tag).Text;
                    }

                    // The Levich entry needs both filters to match. One looks for the omega signal
                    // or "Value", the other for the calculated current.
                    var potentialFilter = new ParameterProviderFilter(string.Empty);
                    potentialFilter.Selectors.Add(new CommandParameterSelector(string.Empty, Symbols.OmegaSmall));
                    potentialFilter.Selectors.Add(new CommandParameterSelector(string.Empty, "Value"));
                    var currentFilter = new ParameterProviderFilter(string.Empty);
                    currentFilter.Selectors.Add(new CommandParameterSelector(string.Empty, "EI_0.CalcCurrent"));
                    if(potentialFilter.Result(_context).Count > 0 && currentFilter.Result(_context).Count > 0)
                    {
                        var eisMenu = Items.Add("", null, AddAnalysisUnlinked);
                        eisMenu.Tag = DefaultCommandFactory.DefaultFromFactory("PlotsCalcLevich");
                        eisMenu.Text = ((IExecCommand)eisMenu.Tag).Text;
                    }

                    // A single filter over charge, calculated current and time gates the charge
                    // calculation. Any non-empty result is enough.
                    var currentScanFilter = new ParameterProviderFilter(string.Empty);
                    currentScanFilter.Selectors.Add(new CommandParameterSelector(string.Empty, SystemSignal.Charge.ToString()));
                    currentScanFilter.Selectors.Add(new CommandParameterSelector(string.Empty, "EI_0.CalcCurrent"));
                    currentScanFilter.Selectors.Add(new CommandParameterSelector(string.Empty, "CalcTime"));
                    if (currentScanFilter.Result(_context).Count > 0)
                    {
                        var eisMenu = Items.Add("", null, AddAnalysisUnlinked);
                        eisMenu.Tag = DefaultCommandFactory.DefaultFromFactory("CalculateCharge");
                        eisMenu.Text = ((IExecCommand)eisMenu.Tag).Text;
                    }

                    // Same auto-link test as the convolution entry. Its handler opens an editor
                    // dialog first, and the command is added only if the user confirms.
                    var irDropCorrectionCommand = DefaultCommandFactory.DefaultFromFactory("IrDropCorrection");
                    if (irDropCorrectionCommand.CommandParameters13.Where(cp => cp.AutoLinkNeeded).All(cp => _context.CommandParameters13.FindSignal(cp.AutoLink) != null))
                    {
                        Items.Add(irDropCorrectionCommand.Text, null, AddIrDropCorrection).Tag = irDropCorrectionCommand;
                    }
                }
            }
        }

        #region AddAnalysis
        /// <summary>
        /// Clones the Tag template so that the template stays unchanged and each click adds an
        /// independent command. X and Y are looked up again at click time; if either is gone or
        /// Parent is null, nothing is added and no event fires. The clone goes into the Parent's
        /// Commands, making it a sibling of the context.
        /// </summary>
        private void AddAnalysis(object sender, EventArgs e)
        {
            IExecCommand command = (sender as ToolStripMenuItem).Tag as IExecCommand;
            command = SerializeHelper.Clone(command);
            ICommandParameter x = _context.CommandParameters13.FindSignal("X");
            ICommandParameter y = _context.CommandParameters13.FindSignal("Y");
         
            if (x != null && y != null && _context.Parent != null)
            {
                command.CommandParameters13["InputX"].LinkTo(x);
                command.CommandParameters13["InputY"].LinkTo(y);

                // Settings are merged only when the context has a table. An empty table is created
                // on the clone first so MergeWithTable always has a target.
                if(_context != null && _context.GeneralSettingsTable != null)
                {
                    if(command.GeneralSettingsTable == null)
                    {
                        command.GeneralSettingsTable = new GeneralSettingsTable();
                    }
                    //if a corresponding parent context has settings stored, add them to the commands settings
                    command.GeneralSettingsTable.MergeWithTable(_context.GeneralSettingsTable);
                }

                // The command is added before the event fires, so subscribers see it already in
                // the collection.
                _context.Parent.Commands.Add(command);
                OnAnalysisCommandAdded(command);
            }
        }

        /// <summary>
        /// Unlike AddAnalysis, this adds the clone as a child of the context itself. The three
        /// signals are re-resolved with the same name lists used to decide whether the entry is
        /// shown.
        /// </summary>
        private void AddNoiseAnalysis(object sender, EventArgs e)
        {
            IExecCommand command = (sender as ToolStripMenuItem).Tag as IExecCommand;
            command = SerializeHelper.Clone(command);
            ICommandParameter timeSignal = _context.CommandParameters13.FindSignal("CalcTime", "CorrectedTime");
            ICommandParameter potentialSignal = _context.CommandParameters13.FindSignal("EI_0.CalcPotential", "Potential", "Ecn_0.CalcPotential");
            ICommandParameter currentSignal = _context.CommandParameters13.FindSignal("EI_0.CalcCurrent", "Current");

            if (timeSignal != null && potentialSignal != null && currentSignal != null)
            {
                // InputT, InputE and InputI must exist on the template; the indexer is used
                // without checking.
                command.CommandParameters13["InputT"].LinkTo(timeSignal);
                command.CommandParameters13["InputE"].LinkTo(potentialSignal);
                command.CommandParameters13["InputI"].LinkTo(currentSignal);

                _context.Commands.Add(command);
                OnAnalysisCommandAdded(command);
            }
        }

        /// <summary>
        /// Links Frequency to InputZ, the real part to InputX and the imaginary part to InputY,
        /// then adds the clone to the context. If any signal is missing, nothing is added.
        /// </summary>
        private void AddAnalysisCircleFit(object sender, EventArgs e)
        {
            var command = (sender as ToolStripMenuItem).Tag as IExecCommand;
            command = SerializeHelper.Clone(command);
            var frequencySignal = _context.CommandParameters13.FindSignal("Frequency");
            var zRealSignal = _context.CommandParameters13.FindSignal("H_Real");
            var zImSignal = _context.CommandParameters13.FindSignal("H_Imaginary");
            if (frequencySignal != null && zRealSignal != null && zImSignal != null)
            {
                command.CommandParameters13["InputZ"].LinkTo(frequencySignal);
                command.CommandParameters13["InputX"].LinkTo(zRealSignal);
                command.CommandParameters13["InputY"].LinkTo(zImSignal);

                _context.Commands.Add(command);
                OnAnalysisCommandAdded(command);
            }
        }

        /// <summary>
        /// Shared by the fit-and-simulation and Kronig-Kramers entries. Both templates are linked
        /// through the same three parameter names.
        /// </summary>
        private void AddAnalysisFra(object sender, EventArgs e)
        {
            var command = (sender as ToolStripMenuItem).Tag as IExecCommand;
            command = SerializeHelper.Clone(command);
            var frequencySignal = _context.CommandParameters13.FindSignal("Frequency");
            var zRealSignal = _context.CommandParameters13.FindSignal("H_Real");
            var zImSignal = _context.CommandParameters13.FindSignal("H_Imaginary");
            if (frequencySignal != null && zRealSignal != null && zImSignal != null)
            {
                command.CommandParameters13["InputFrequency"].LinkTo(frequencySignal);
                command.CommandParameters13["InputReal"].LinkTo(zRealSignal);
                command.CommandParameters13["InputImaginary"].LinkTo(zImSignal);

                _context.Commands.Add(command);
                OnAnalysisCommandAdded(command);
            }
        }

        /// <summary>
        /// Adds a clone with no linking at all. Any inputs the command needs must be resolved
        /// elsewhere.
        /// </summary>
        private void AddAnalysisUnlinked(object sender, EventArgs e)
        {
            var command = (sender as ToolStripMenuItem).Tag as IExecCommand;
            command = SerializeHelper.Clone(command);
            _context.Commands.Add(command);
            OnAnalysisCommandAdded(command);
        }

        /// <summary>
        /// The dialog receives the Tag template itself, not a copy, and the clone is made
        /// afterwards in AddAnalysisAutoLink. Whatever the dialog changes on that object is
        /// therefore carried into the added command and stays on the template for later clicks. Any
        /// result other than OK adds nothing.
        /// </summary>
        private void AddIrDropCorrection(object sender, EventArgs e)
        {
            // The Tag must be an IrDropCorrection here, not just an IExecCommand.
            if(new IrDropCorrectionEditorDialog((sender as ToolStripMenuItem).Tag as IrDropCorrection).ShowDialog() == DialogResult.OK)
            {
                AddAnalysisAutoLink(sender, e);
            }
        }

        /// <summary>
        /// Each auto-link parameter is linked only when its named signal is found. Missing signals
        /// leave that parameter unlinked and do not stop the command from being added, unlike the
        /// stricter check used to decide whether the entry appears.
        /// </summary>
        private void AddAnalysisAutoLink(object sender, EventArgs e)
        {
            var command = (sender as ToolStripMenuItem).Tag as IExecCommand;
            command = SerializeHelper.Clone(command);

            foreach (ICommandParameter cp in command.CommandParameters13)
            {
                if (cp.AutoLinkNeeded)
                {
                    var x = _context.CommandParameters13.FindSignal(cp.AutoLink);
                    if (x != null)
                    {
                        cp.LinkTo(x);
                    }
                }
            }

            _context.Commands.Add(command);
            OnAnalysisCommandAdded(command);
        }
        #endregion

        /// <summary>
        /// Raised once for each command actually added, with the menu as sender and the new clone
        /// as the value.
        /// </summary>
        public event ValueEventHandler<IExecCommand> AnalysisCommandAdded;

        /// <summary>
        /// Does nothing when there are no subscribers. Otherwise it passes the clone, not the Tag
        /// template, so handlers can change it freely.
        /// </summary>
        private void OnAnalysisCommandAdded(IExecCommand analysisCommand)
        {
            if (AnalysisCommandAdded != null)
            {
                AnalysisCommandAdded(this, new ValueEventArgs<IExecCommand>(analysisCommand));
            }
        }
    }
}
