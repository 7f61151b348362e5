/*
 * Drives the Start program's main window through MainWindowTests helpers: InConnectedWindow
 * supplies a connected form and a cyclic voltammetry command, Complete ends a run task, and
 * Descendants walks child controls. Most tests swap in a standard procedure and shorten it, then
 * run it. Each then finds the single new file in the data database folder by comparing folder
 * listings taken before and after. That file is loaded back with Program.Convert, and the tests
 * assert on what was saved. Other tests click menus by index, start runs from the multi-instrument
 * tab, open the Signals window or read a live plot. The environment variable and
 * EcoEnvironment.MainForm are changed by some tests and restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LanvaVan.Graphics;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Shared;
using LanvaVan.Shared.Database;
using LanvaVan.Shared.MultiAutolabConfiguration;
using LanvaVan.Utils.Sequencer;
using Start;
using Xunit;
using static Tests.Start.MainWindowTests;

namespace Tests.Start
{
    /// <summary>
    /// Runs from the main window: abort, the galvanostatic cyclic voltammetry, the
    /// potentiometric stripping, two instruments.
    /// </summary>
    [Collection("Console")]
    public class MainWindowRunTests
    {
        [Fact]
        public void AnAbortedRunEndsAndKeepsWhatItMeasured() =>
            // Measurement > Abort
            AssertARunEndedByTheMenuKeepsWhatItMeasured(1, 1);

        [Fact]
        public void ADisconnectDuringARunEndsAndKeepsTheRun() =>
            // Instrument > Disconnect
            AssertARunEndedByTheMenuKeepsWhatItMeasured(2, 1);

        [Fact]
        public void ADisconnectDuringAMultiInstrumentRunEndsAndKeepsTheRun() =>
            // Instrument > Disconnect
            AssertARunEndedByTheMenuKeepsWhatItMeasured(2, 1, StartInTheMultiInstrumentTab);

        /// <summary>
        /// menu and item are indexes into the main menu strip and its drop-down, so reordering the
        /// menus changes what gets clicked. Callers pass (1,1) for Measurement &gt; Abort and (2,1)
        /// for Instrument &gt; Disconnect. A null start runs through form.Run.
        /// </summary>
        private static void AssertARunEndedByTheMenuKeepsWhatItMeasured(int menu, int item, Func<MainForm, Task> start = null)
        {
            InConnectedWindow((form, cv) =>
            {
                form.Editor.ProcedureDescription = DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.ChronoGalvanostaticChargeDischarge);
                // 500 repeats keep the charge and discharge running well past the five-second
                // wait, so the click always lands mid-run; Single requires exactly one repeat
                // command.
                CommandModel.CollectCommands<ExecCommandRepeatCount>(form.Editor.ProcedureDescription.ExecCommand, null, null).Single().CommandParameters13["NrOfRepeats"].Value = 500;
                // A snapshot of the data folder before the run; the result is the one file missing
                // from it afterwards.
                var earlier = new HashSet<string>(Directory.GetFiles(DataDatabase.Instance.Location));

                var run = start == null ? form.Run() : start(form);
                // Pumps the message loop for five seconds on the test thread so the run and its UI
                // updates can progress, which a plain sleep would block.
                var until = DateTime.Now.AddSeconds(5);
                while (DateTime.Now < until)
                    Application.DoEvents();
                // If the run had already ended, the menu click would test nothing.
                Assert.False(run.IsCompleted);
                ((ToolStripMenuItem)form.MainMenuStrip.Items[menu]).DropDownItems[item].PerformClick();
                // After the abort or disconnect, the test waits for the run to end before it looks
                // for the saved file.
                Complete(run);

                // Single requires exactly one new file, so a run that is cut short must still be
                // saved exactly once.
                string saved = Directory.GetFiles(DataDatabase.Instance.Location).Single(f => !earlier.Contains(f));
                var result = ProcedureDescription.Load(saved, true, Program.Convert);
                // The first FHLevel's calculated potentials must be non-empty, which shows the
                // points measured before the interruption were kept.
                var charge = CommandModel.CollectCommands<FHLevel>(result.ExecCommand, null, null).First();
                Assert.NotEmpty((IList<double>)charge.CommandParameters13["EI_0.CalcPotential"].Value);
            });
        }

        [Fact]
        public void TheStandardGalvanostaticCyclicVoltammetryGivesTheCellsPotential()
        {
            InConnectedWindow((form, cv) =>
            {
                form.Editor.ProcedureDescription = DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.CyclicVoltGalv);
                var galv = CommandModel.CollectCommands<FHCyclicVoltammetryGalvanostatic>(form.Editor.ProcedureDescription.ExecCommand, null, null).Single();
                // Vertices of ±2e-4 with a 5e-5 step give a scan of only a few points.
                galv.CommandParameters13["Upper vertex"].Value = 2e-4;
                galv.CommandParameters13["Lower vertex"].Value = -2e-4;
                galv.CommandParameters13["Step"].Value = 5e-5;
                var earlier = new HashSet<string>(Directory.GetFiles(DataDatabase.Instance.Location));

                Complete(form.Run());

                // Saved: its validation found no errors.
                string saved = Directory.GetFiles(DataDatabase.Instance.Location).Single(f => !earlier.Contains(f));
                var measured = CommandModel.CollectCommands<FHCyclicVoltammetryGalvanostatic>(ProcedureDescription.Load(saved, true, Program.Convert).ExecCommand, null, null).Single();
                var potentials = (IList<double>)measured.CommandParameters13["EI_0.CalcPotential"].Value;
                var currents = (IList<double>)measured.CommandParameters13["EI_0.CalcCurrent"].Value;
                // At least one current must exceed 1.9e-4, so the comparison below covers points
                // near the 2e-4 vertex and not only points near zero.
                Assert.Contains(currents, i => i > 1.9e-4);
                // The stand-in's 1 kOhm cell: E = I R.
                Assert.Equal(currents.Select(i => Math.Round(i * 1000, 3)), potentials.Select(e => Math.Round(e, 3)));
            });
        }

        [Fact]
        public void TheStandardPotentiometricStrippingAnalysesValidate()
        {
            InConnectedWindow((form, cv) =>
            {
                // Both stripping variants are validated directly, each in a fresh engine
                // instrument so errors do not carry over; the window only supplies the connected
                // instrument.
                foreach (var sequence in new[] { DefaultSequences.SupportedSequences.PotentiometricStrippingAnalysis, DefaultSequences.SupportedSequences.CCPotentiometricStrippingAnalysis })
                {
                    var instrument = new MeasurementEngine2.MeasurementEngineInstrument { Instrument = TheRenteria.DefaultInstance.GetInstrument() };
                    instrument.ProcedureDescriptions.Add(DefaultSequences.GetStandardProcedureDescription(sequence));
                    Assert.DoesNotContain(instrument.Validate().ResultInfoList, r => r.Level == ResultInfo.ResultLevel.Error);
                }
            });
        }

        [Fact]
        public void TheStandardHydrodynamicLinearSweepPlotsLevichAtItsRotationRates()
        {
            InConnectedWindow((form, cv) =>
            {
                form.Editor.ProcedureDescription = DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.HydrodymamicLSV);
                // Every wait is cut to 0.1 so that the run finishes quickly.
                foreach (var wait in CommandModel.CollectCommands<FHWait>(form.Editor.ProcedureDescription.ExecCommand, null, null))
                    wait.CommandParameters13["Time"].Value = 0.1;
                var earlier = new HashSet<string>(Directory.GetFiles(DataDatabase.Instance.Location));

                Complete(form.Run());

                string saved = Directory.GetFiles(DataDatabase.Instance.Location).Single(f => !earlier.Contains(f));
                var result = ProcedureDescription.Load(saved, true, Program.Convert).ExecCommand;
                // Single requires exactly one signal set with the ViewDataID PlotsLevich.
                var levich = CommandModel.CollectCommands<SignalSetCommand>(result, null, null).Single(c => c.ViewDataID == "PlotsLevich");
                // √ω of the standard rotation rates (RPM), one point each.
                var expected = new[] { 500, 831.92, 1247.9, 1747.9, 2331.9, 3000 }.Select(rpm => Math.Round(Math.Sqrt(2 * Math.PI * rpm / 60), 3));
                // The expected X is √ω with ω = 2π·rpm/60. For 500 rpm, ω is about 52.36 and √ω
                // about 7.236. The values are compared in rotation-rate order after rounding to
                // three decimals.
                Assert.Equal(expected, ((IList<double>)levich.CommandParameters13["X"].Value).Select(x => Math.Round(x, 3)));
            });
        }

        [Fact]
        public void AProcedureRunsOnTwoInstrumentsFromTheMultiInstrumentTab()
        {
            InConnectedWindow((form, cv) =>
            {
                // The variable is set to "2" before form.Connect(1) connects a second instrument,
                // and set back to "1" in finally so that later tests see one instrument.
                Environment.SetEnvironmentVariable("RENTERIA_STANDIN", "2");
                form.Connect(1);
                try
                {
                    // A ±0.2 scan with a 0.1 step keeps both runs short.
                    cv.CommandParameters13["Upper vertex"].Value = 0.2;
                    cv.CommandParameters13["Lower vertex"].Value = -0.2;
                    cv.CommandParameters13["Step"].Value = 0.1;
                    var earlier = new HashSet<string>(Directory.GetFiles(DataDatabase.Instance.Location));

                    Complete(StartInTheMultiInstrumentTab(form));

                    // Where rather than Single, because each instrument saves its own file.
                    var saved = Directory.GetFiles(DataDatabase.Instance.Location).Where(f => !earlier.Contains(f));
                    var instruments = saved.Select(f => ((LanvaVan.ExtendedSequence)ProcedureDescription.Load(f, true, Program.Convert).ExecCommand).Instrument);
                    // The runs can finish in either order, so the instrument names are sorted
                    // before they are compared.
                    Assert.Equal(new[] { "AUT81000", "AUT81001" }, instruments.OrderBy(i => i));
                }
                finally
                {
                    // Cleared here too, in case the finished event never fired, so later tests do
                    // not find this form as the main window.
                    LanvaVan.Utils.EcoEnvironment.MainForm = null;
                    form.Disconnect();
                    Environment.SetEnvironmentVariable("RENTERIA_STANDIN", "1");
                }
            });
        }

        /// <summary>
        /// The Multi instrument tab's Start on its default configuration (each instrument connected
        /// runs the editor's procedure); the task ends with the tab's engine.
        /// </summary>
        private static Task StartInTheMultiInstrumentTab(MainForm form)
        {
            // Single requires exactly one MAConfigurationControl under the form; selecting tab
            // index 3 brings it into view.
            var multi = Descendants(form).OfType<MAConfigurationControl>().Single();
            form.Controls.OfType<TabControl>().Single().SelectedIndex = 3;
            // The completion source turns the engine's finished event into the returned Task;
            // TrySetResult tolerates the event firing more than once.
            var finished = new TaskCompletionSource<bool>();
            // The engine shows its validation over the program's main window.
            LanvaVan.Utils.EcoEnvironment.MainForm = form;
            // The handler is attached before Start is clicked, so a finish raised during the click
            // is not missed.
            multi.MAMeasurementEngineFinished += (s, e) =>
            {
                LanvaVan.Utils.EcoEnvironment.MainForm = null;
                finished.TrySetResult(true);
            };
            // The buttons are found by their captions, so a changed caption breaks the lookup. The
            // default configuration is generated first, then named, then started.
            Descendants(multi).OfType<Button>().Single(b => b.Text == "Generate default configuration").PerformClick();
            Descendants(multi).OfType<TextBox>().Single(t => t.Name == "nameTextBox").Text = "Stand-ins";
            Descendants(multi).OfType<Button>().Single(b => b.Text == "Start").PerformClick();
            return finished.Task;
        }

        [Fact]
        public void TheSignalsWindowShowsTheCalculatedPropertyOfACalculatedSignal()
        {
            InConnectedWindow((form, cv) =>
            {
                // Instrument > Signals
                ((ToolStripMenuItem)((ToolStripMenuItem)form.MainMenuStrip.Items[2]).DropDownItems[4]).PerformClick();
                // The Signals window opens as a form owned by the main window; using disposes of
                // it once the checks are done.
                using (var explorer = form.OwnedForms.OfType<LanvaVan.Shared.ElectroChemicalInterface.PropertyExplorer>().Single())
                {
                    var tree = Descendants(explorer).OfType<LanvaVan.Shared.ElectroChemicalInterface.EIsoTreeview>().Single();
                    // The first root node that has an HCalcProperty is selected, and the grid is
                    // expected to follow that selection.
                    var node = tree.Nodes.OfType<LanvaVan.Shared.ElectroChemicalInterface.PropertyTreenode>().First(n => n.HCalcProperty != null);
                    tree.SelectedNode = node;

                    var grid = Descendants(explorer).OfType<PropertyGrid>().Single(g => g.Name == "propertyGridCalcProperty");
                    Assert.IsAssignableFrom<HCalcProperty>(grid.SelectedObject);
                    // Matching the name ties the grid's object to the selected node, not to just
                    // any calculated property.
                    Assert.Equal(node.Text, ((HCalcProperty)grid.SelectedObject).Name);
                }
            });
        }

        [Fact]
        public void TheTopLeftLivePlotShowsTheLevelsOfARepeatedChargeDischarge()
        {
            InConnectedWindow((form, cv) =>
            {
                form.Editor.ProcedureDescription = DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.ChronoGalvanostaticChargeDischarge);
                // Two repeats keep the run short while still producing several levels.
                CommandModel.CollectCommands<ExecCommandRepeatCount>(form.Editor.ProcedureDescription.ExecCommand, null, null).Single().CommandParameters13["NrOfRepeats"].Value = 2;

                Complete(form.Run());

                // The first NPlot2DPlot on tab page 1 is the plot checked; at least one of its
                // datasets must hold X values.
                var plot = Descendants(form.Controls.OfType<TabControl>().Single().TabPages[1]).OfType<NPlot2DPlot>().First();
                Assert.NotEmpty(plot.Datasets.Cast<IDataset>().Where(d => d.X.Values.Count > 0));
            });
        }
    }
}
