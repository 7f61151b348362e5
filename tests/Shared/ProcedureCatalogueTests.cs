/*
 * Checks what the command factory and the standard procedures build. Commands must come with plots
 * linked to the right signals, the catalogue must group commands as expected, and the view data
 * must list each command's parameters. Building every command and procedure must trace no link
 * message, and the procedure browser and hardware profile must offer the expected procedures. A
 * link is checked by reference: a plot's X or Y is linked when it holds the very same Parameter
 * object as the signal. Tests that need a particular instrument setup replace
 * TheRenteria.DefaultInstance with one built from the embedded module definitions and put the old
 * one back in finally, since other tests use it too.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Levels;
using LanvaVan.Shared;
using LanvaVan.Shared.ProcedureBrowserTreeview;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Shared.ViewData;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.Shared
{
    /// <summary>The command catalogue and the standard procedures the procedure editor builds.</summary>
    [Collection(SharedSetup.Collection)]
    public class ProcedureCatalogueTests
    {
        public ProcedureCatalogueTests() => SharedSetup.Ensure();

        [Fact]
        public void TheFactoryBuildsACyclicVoltammetryStaircaseAndAChronoProcedureWithTheirPlots()
        {
            // DefaultFromFactory builds a command from its catalogue name; the cast throws if that
            // name gives another type.
            var cv = (FHCyclicVoltammetry2)DefaultCommandFactory.DefaultFromFactory("FHCyclicVoltammetry2");
            // Single requires exactly one child command, the command's plot.
            var plot = cv.Commands.OfType<ICommand>().Single();
            Assert.Equal("FHCyclicVoltammetry2", cv.ViewDataID);
            // The plot's Y holds the current signal's own Parameter object, not a copy with equal
            // values.
            Assert.Same(cv.CommandParameters13["EI_0.CalcCurrent"].Parameter, plot.CommandParameters13["Y"].Parameter);
            Assert.True(cv.CommandParameters13.Contains("Scanrate"));
            Assert.True(cv.CommandParameters13.Contains("Upper vertex"));

            var chrono = (RecordLevelsContainer)DefaultCommandFactory.DefaultFromFactory("Levels");
            var chronoPlot = chrono.Commands.OfType<ICommand>().Single();
            Assert.Same(chrono.CommandParameters13["EI_0.CalcCurrent"].Parameter, chronoPlot.CommandParameters13["Y"].Parameter);
        }

        [Fact]
        public void TheGalvanostaticLinearSweepPlotsThePotentialAgainstTheCurrent()
        {
            var sweep = (FHLinearSweepGalvanostatic)DefaultCommandFactory.DefaultFromFactory("FHLinearSweepGalvanostatic");
            var plot = sweep.Commands.OfType<ICommand>().Single();
            // The galvanostatic sweep turns the usual axes around: X is the current and Y is the
            // potential.
            Assert.Same(sweep.CommandParameters13["EI_0.CalcCurrent"].Parameter, plot.CommandParameters13["X"].Parameter);
            Assert.Same(sweep.CommandParameters13["EI_0.CalcPotential"].Parameter, plot.CommandParameters13["Y"].Parameter);
        }

        [Fact]
        public void TheBodePlotsOfTheImpedanceMeasurementHaveTheFrequencyOnALogarithmicX()
        {
            var measurement = (ExecCommandSequence)DefaultCommandFactory.DefaultFromFactory("FIAMeasPotentiostatic");
            // Two plots in the measurement must have a ViewDataID that starts with PlotsBode.
            var plots = CommandModel.CollectCommands<SignalSetCommand>(measurement, p => p.ViewDataID.StartsWith("PlotsBode"));
            Assert.Equal(2, plots.Count);
            foreach (var plot in plots)
            {
                // The signal the data screen and the live plot label the X axis with.
                Assert.Equal("Frequency", CommandModel.FindAllDataProviderCommandParameters(plot, plot.CommandParameters13["X"]).First().Name);
                // The axis type is read from the plot's 2D settings table; the cast throws if the
                // table is of another kind.
                Assert.Equal(LanvaVan.Graphics.AxisType.LogarithmicAbsolute, ((LanvaVan.Graphics.Settings.NPlotSettingsTable2D)plot.GeneralSettingsTable.NPlotSettingsTable2D).Axis_X.AxisType);
            }
        }

        [Fact]
        public void TheCatalogueHoldsTheDeviceAndAnalysisCommandsInTheirGroups()
        {
            var tree = new TreeView();
            // The TreeView is never shown; it only collects the nodes DefaultCommandsNodes makes,
            // one top node per group.
            DefaultCommandFactory.DefaultCommandsNodes(tree.Nodes);

            // Maps each group's text to the names of its command nodes, cut at the first '+': a
            // node named "A+B" is compared as "A". ToDictionary throws if two groups have the same
            // text.
            var groups = tree.Nodes.Cast<TreeNode>().ToDictionary(g => g.Text, g => g.Nodes.Cast<TreeNode>().Select(n => n.Name.Split('+')[0]).ToList());
            Assert.Contains("ExecCommandWelderenStart", groups["External devices"]);
            Assert.Contains("BrilatoSetTemperatureCommand", groups["External devices"]);
            // Single throws unless exactly one group holds FitAndSimulationCommand; that group
            // must also hold the Kramers-Kronig command.
            Assert.Contains("KronigKramersCommand", groups.Values.Single(g => g.Contains("FitAndSimulationCommand")));
            Assert.Contains("FHCyclicVoltammetry2", groups.Values.Single(g => g.Contains("FHLinearSweep")));
        }

        /// <summary>
        /// The editor shows a command's parameters only where its view data lists them (signals and
        /// dynamic parameters aside): a command lists what the entry of its class lists, and one
        /// whose class has no such entry lists its class's parameters, as the view data editor's
        /// Generate gives them.
        /// </summary>
        [Fact]
        public void TheViewDataListsTheParametersOfEachRegisteredCommand()
        {
            var tree = new TreeView();
            DefaultCommandFactory.DefaultCommandsNodes(tree.Nodes);
            var missing = new List<string>();
            foreach (var node in tree.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<DefaultCommandTreeNode>()))
            {
                var vde = node.ClassViewDataElement;
                // Every catalogue entry is resolved to its type and instantiated through a
                // parameterless constructor to get its full parameter set.
                var type = ExecCommandBase.GetTypeFromFullyQualifiedName(vde.FullyQualifiedName);
                var command = (ICommand)Activator.CreateInstance(type);
                var listed = vde.SubViewDataElements.Select(Listed).ToList();
                // Among the view data entries with the same fully qualified name and at least one
                // sub-entry, one keyed by the type's own name sorts first, since false orders
                // before true. When there is no such entry, classEntry is null.
                var classEntry = ViewDataElementHelper.Instance.ViewData.OfType<ClassViewDataElement>()
                    .Where(e => e.FullyQualifiedName == vde.FullyQualifiedName && e.SubViewDataElements.Count > 0)
                    .OrderBy(e => e.Key != type.Name).FirstOrDefault();
                foreach (ICommandParameter cp in command.CommandParameters13)
                {
                    // Parameters flagged as a signal or as dynamic are not checked.
                    if ((cp.ParameterType & (ParameterType.Signal | ParameterType.Dynamic)) != 0)
                        continue;
                    // A parameter is expected when there is no class entry, or when the class
                    // entry lists it by parameter name or by property name.
                    bool expected = classEntry == null || classEntry.SubViewDataElements.Select(Listed).Any(l => l == "Par:" + cp.Name || l == "Pro:" + cp.PropertyName);
                    // It counts as missing only when the node's own list has neither form.
                    if (expected && !listed.Contains("Par:" + cp.Name) && !listed.Contains("Pro:" + cp.PropertyName))
                        missing.Add(vde.Key + "." + cp.Name);
                }
            }
            // All missing parameters are gathered first, as Key.Name, so a single failure lists
            // every one of them.
            Assert.Empty(missing);
        }

        /// <summary>
        /// The factory's links, those of each command of the catalogue and of each standard
        /// procedure, name parameters both commands have and give the value the way it flows (the
        /// link helper traces one it cannot make or makes the wrong way round).
        /// </summary>
        [Fact]
        public void EveryLinkOfTheCatalogueAndTheStandardProceduresNamesParametersThatExistTheRightWayRound()
        {
            // Kept so that the finally block can restore it.
            TheRenteria defaultInstance = TheRenteria.DefaultInstance;
            // The default setup with the I20 ticked: the integrator drift step samples and links
            // the integrator only where the setup has it.
            var modules = LanvaVan.Renteria.RenteriaHardware.RenteriaModules.LoadFromEmbeddedResource();
            // DefaultInstance is cleared, and the instrument built from these modules is
            // registered on it.
            modules.FindRenteriaModule(RenteriaModule.I20, 0).Available.BoolValue = true;
            TheRenteria.DefaultInstance = null;
            TheRenteria.DefaultInstance.RegisterInstrument(RenteriaFactory.CreateInstrument(modules));
            var tree = new TreeView();
            DefaultCommandFactory.DefaultCommandsNodes(tree.Nodes);
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            // Captures Trace output while every command and procedure is built; the link helper
            // writes its messages there.
            Trace.Listeners.Add(listener);
            try
            {
                // The scan selector's plot links to its windower's outputs, which it has only once
                // its source is linked in a procedure.
                foreach (var node in tree.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<DefaultCommandTreeNode>()).Where(n => n.ViewData != "ScanSelector"))
                    Assert.NotNull(node.Command);
                // The CP and CR procedures are built only with hidden modules.
                foreach (var sequence in Enum.GetValues(typeof(DefaultSequences.SupportedSequences)).Cast<DefaultSequences.SupportedSequences>().Where(s => !s.ToString().EndsWith("CP") && !s.ToString().EndsWith("CR")))
                    Assert.NotNull(DefaultSequences.GetStandardProcedureDescription(sequence));
            }
            finally
            {
                // The listener is removed and the instance restored even when an assertion above
                // threw.
                Trace.Listeners.Remove(listener);
                TheRenteria.DefaultInstance = defaultInstance;
            }
            // Each traced line is checked alone; any line containing "Link " fails the test.
            Assert.Empty(trace.ToString().Split('\n').Where(line => line.Contains("Link ")));
        }

        private static string Listed(ViewDataElement e) =>
            e is PropertyViewDataElement p ? "Pro:" + p.PropertyName : "Par:" + ((ParameterViewDataElement)e).ParameterName;

        [Fact]
        public void TheProcedureBrowserListsTheStandardProceduresOfModulesTheSetupLacksToTheLast()
        {
            // Lists the standard procedure of each node the browser builds for the profile name
            // given.
            var listed = ProcedureBrowserTreenodeFactory.CreateFactoryDefaults("Autolab").Nodes.Cast<DefaultProcedureTreeNode>().Select(n => n.SupportedSequence).ToList();
            // The browser stops at the first procedure that fails to build: the linear polarization and the current interrupt come after a surrogate module's, the stripping analysis last.
            Assert.Contains(DefaultSequences.SupportedSequences.LSVOCP, listed);
            Assert.Contains(DefaultSequences.SupportedSequences.CCPotentiometricStrippingAnalysis, listed);
        }

        [Fact]
        public void TheProcedureBrowserOffersTheModuleCyclicVoltammetriesTheProfileHasRulesFor()
        {
            // The profile item IDs are compared with their brackets, as the browser gives them.
            var listed = ProcedureBrowserTreenodeFactory.CreateFactoryDefaults("Autolab").Nodes.Cast<DefaultProcedureTreeNode>().Select(n => n.ProfileItemID);
            Assert.Contains("[CyclicVoltECD]", listed);
            Assert.Contains("[CyclicVoltBA]", listed);
            Assert.Contains("[CyclicVoltEQCM]", listed);
        }

        [Fact]
        public void TheModuleCyclicVoltammetriesSampleThePotentialTheirPlotsXIsLinkedTo()
        {
            foreach (var sequence in new[] { DefaultSequences.CyclicVoltECD(), DefaultSequences.CyclicVoltBA(false), DefaultSequences.CyclicVoltEQCM(false) })
            {
                // Each of the three sequences must hold exactly one cyclic voltammetry command.
                var cv = CommandModel.CollectCommands<FHCyclicVoltammetry2>(sequence, null, null).Single();
                // Every child plot of that command must take its X from the command's own
                // potential signal.
                Assert.All(cv.Commands.OfType<ICommand>(), plot => Assert.Same(cv.CommandParameters13["EI_0.CalcPotential"].Parameter, plot.CommandParameters13["X"].Parameter));
            }
        }

        [Fact]
        public void TheModuleEfmAndSpectroStandardProceduresBuild()
        {
            // Building each of these five must give a description, not null.
            foreach (var sequence in new[] { DefaultSequences.SupportedSequences.CyclicVoltEQCM, DefaultSequences.SupportedSequences.CyclicVoltBA, DefaultSequences.SupportedSequences.CyclicVoltECD, DefaultSequences.SupportedSequences.EfmMeasurement, DefaultSequences.SupportedSequences.SpectroElectrochemistry })
                Assert.NotNull(DefaultSequences.GetStandardProcedureDescription(sequence));
        }

        [Fact]
        public void TheHardwareProfileListsTheLinearScansWithAScanGeneratorAndTheDropElectrodeProceduresOnlyWithTheDropElectrode()
        {
            TheRenteria defaultInstance = TheRenteria.DefaultInstance;
            try
            {
                // The default setup with the scan generator (SCAN250) and the ADC750 ticked: no bipotentiostat, no drop electrode.
                var modules = LanvaVan.Renteria.RenteriaHardware.RenteriaModules.LoadFromEmbeddedResource();
                // Only these two modules are marked available, on top of the embedded default
                // setup.
                modules.FindRenteriaModule(RenteriaModule.SCAN250, 0).Available.BoolValue = true;
                modules.FindRenteriaModule(RenteriaModule.ADC750, 0).Available.BoolValue = true;
                TheRenteria.DefaultInstance = null;
                TheRenteria.DefaultInstance.RegisterInstrument(RenteriaFactory.CreateInstrument(modules));
                var profile = new LanvaVan.Shared.Profiles.HardwareProfile();

                // IsVisible returns a nullable bool, and null and false are distinct results here:
                // the two linear scans give null, and the drop electrode procedure gives false.
                Assert.Null(profile.IsVisible("[LinearScanAdc164]"));
                Assert.Null(profile.IsVisible("[LinearScanHighSpeed]"));
                Assert.False(profile.IsVisible("[SampledDCPolarography]"));
            }
            finally
            {
                // Restores the shared default instance whatever the outcome.
                TheRenteria.DefaultInstance = defaultInstance;
            }
        }

        [Fact]
        public void TheRingCurrentPlotOfTheHydrodynamicLsvRrdeIsAgainstTheSweepsPotential()
        {
            IExecCommand rrde = DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.HydrodynamicLsvRrde).ExecCommand;
            // Single throws unless the procedure holds exactly one plot with this ViewDataID.
            var plot = CommandModel.CollectCommands<SignalSetCommand>(rrde, null, null).Single(p => p.ViewDataID == "PlotsIWE2vsE");

            // plot.Parent is the command holding the plot; its potential must be the very object
            // on the plot's X.
            Assert.Same(plot.Parent.CommandParameters13["EI_0.CalcPotential"].Parameter, plot.CommandParameters13["X"].Parameter);
        }
    }
}
