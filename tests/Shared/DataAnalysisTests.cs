/*
 * Tests of adding analyses to a measured result through the data screen's context menu. WithResult
 * writes the points to a temporary text data file and runs it through a MathSignalReader in a
 * sequence. It then saves the procedure to a second temporary file, loads it back, and opens it in
 * a DataPresentation on a shown form. The job receives the plot's CommandData and tree node, and
 * both files are deleted afterwards. The screen's private CreateContextMenu is called by
 * reflection, and an entry is found by its Tag (the analysis type) or by its text from the
 * assembly's resources. Clicking it adds the analysis next to the plot's command, and its computed
 * parameters are checked. Pick feeds chosen points to the plot as if they had been clicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LanvaVan;
using LanvaVan.Graphics;
using LanvaVan.Maths.Commands.CorrosionRate;
using LanvaVan.Maths.Commands.Filters;
using LanvaVan.Maths.Commands.Fit;
using LanvaVan.Maths.Commands.Functions;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Maths.Commands.PeakSearch;
using LanvaVan.Shared;
using LanvaVan.Shared.DataPresentation;
using LanvaVan.Shared.ProcedureEditor;
using LanvaVan.Shared.Windower;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.Shared
{
    /// <summary>
    /// The analyses of the data screen's menu (right-click on a plot, Context add analysis), added
    /// to a result opened in the screen: each computes where it is added.
    /// </summary>
    // Builds windows and controls: runs alone (see Tests.Commands.WindowTests).
    [Collection(Tests.Commands.WindowTests.Name)]
    public class DataAnalysisTests
    {
        /// <summary>
        /// Shared setup is ensured for each test instance, before any window is built.
        /// </summary>
        public DataAnalysisTests() => SharedSetup.Ensure();

        /// <summary>A result of the given points opened in the data screen, its plot's node selected.</summary>
        private static void WithPlot(double[] x, double[] y, Action<DataPresentation, CommandData> job) =>
            WithResult(x, y, (screen, plotData, plotNode) =>
            {
                // The plot's node is selected first, so menu actions apply to the plot.
                screen.CommandDataTreeView.SelectedNode = plotNode;
                job(screen, plotData);
            });

        /// <summary>A result of the given points opened in the data screen: its plot's data and tree node.</summary>
        internal static void WithResult(double[] x, double[] y, Action<DataPresentation, CommandData, TreeNode> job)
        {
            // A new GUID names the temporary files, so they clash with no other file; the .nox
            // file shares the name with another extension.
            string dataFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ocw");
            string noxFile = Path.ChangeExtension(dataFile, ".nox");
            // Two header lines, then one line per point, "x y", in round-trip format and the
            // invariant culture, so the decimal separator doesn't depend on the machine's culture.
            // y must have at least as many values as x.
            File.WriteAllLines(dataFile, new[] { "data", "E/V i/A" }.Concat(x.Select((v, i) => FormattableString.Invariant($"{v:R} {y[i]:R}"))));
            try
            {
                var reader = (MathSignalReader)DefaultCommandFactory.DefaultFromFactory("MathSignalReader");
                reader.Filename = dataFile;
                var sequence = new ExtendedSequence();
                sequence.Commands.Add(reader);
                // The sequence is run before saving, so the reader's results are part of the saved
                // procedure.
                sequence.Start();
                ProcedureDescription.UnsafeLoader.Save(new ProcedureDescription(sequence), noxFile);
                // The converter throws, so a file that needs converting fails the test instead of
                // being converted.
                ProcedureDescription loaded = ProcedureDescription.Load(noxFile, true, o => throw new ApplicationException("No converter available"));
                using (var form = new Form())
                {
                    var screen = new DataPresentation { Dock = DockStyle.Fill };
                    form.Controls.Add(screen);
                    // The form is shown so the screen's controls are created before the procedure
                    // opens.
                    form.Show();
                    screen.OpenProcedure(loaded);
                    // The procedure is the first tree item, and its reader is that item's first
                    // child.
                    CommandData readerData = screen.CommandDataTreeView.CommandDataCollection[0].CommandDataCollection[0];
                    // Exactly one child of the reader must hold a SignalSetCommand: the plot.
                    CommandData plotData = readerData.CommandDataCollection.Cast<CommandData>().Single(d => d.Command is SignalSetCommand);
                    // The tree node path mirrors the data path above, and the node holding the
                    // plot's data is chosen.
                    TreeNode plotNode = screen.CommandDataTreeView.Nodes[0].Nodes[0].Nodes.OfType<DataTreeNode>().Single(n => n.CommandData == plotData);
                    try
                    {
                        job(screen, plotData, plotNode);
                    }
                    finally
                    {
                        // The database view is closed even when the job fails, before the form is
                        // disposed.
                        screen.DatabaseViewControl.Close();
                    }
                }
            }
            finally
            {
                // Runs even if saving or the job failed; File.Delete doesn't throw for a file that
                // was never created.
                File.Delete(dataFile);
                File.Delete(noxFile);
            }
        }

        /// <summary>The screen's context menu of the selected node, as a right-click opens it.</summary>
        internal static ContextMenuStrip ContextMenu(DataPresentation screen, CommandData data) =>
            (ContextMenuStrip)typeof(DataPresentation).GetMethod("CreateContextMenu", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(CommandData) }, null)
                .Invoke(screen, new object[] { data });

        /// <summary>
        /// Searches depth-first: the first matching item at this level, otherwise the first match
        /// found in any submenu, or null if there is none.
        /// </summary>
        internal static ToolStripItem FindItem(ToolStripItemCollection items, Func<ToolStripItem, bool> match) =>
            items.Cast<ToolStripItem>().FirstOrDefault(match)
            ?? items.OfType<ToolStripMenuItem>().Select(i => FindItem(i.DropDownItems, match)).FirstOrDefault(i => i != null);

        /// <summary>Clicks the analysis menu's entry of the command T and gives the command added.</summary>
        private static T AddAnalysis<T>(DataPresentation screen, CommandData plotData) where T : IExecCommand
        {
            // A missing entry makes FindItem return null, so the click throws and the test fails.
            // Single requires exactly one command of type T beside the plot's command.
            FindItem(ContextMenu(screen, plotData).Items, i => i.Tag is T).PerformClick();
            return plotData.ExecCommand.Parent.Commands.OfType<T>().Single();
        }

        /// <summary>Picks the points on the screen's plot, as its point interaction reports a click.</summary>
        private static void Pick(DataPresentation screen, params XYPosition[] points) =>
            screen.DataDisplayControl.Plot2D.OnPointSelect(new SelectPointsEventArgs(points.ToList(), points.ToList()));

        /// <summary>
        /// For example, Range(0, 0.02, 41) gives 0, 0.02, and so on up to 0.8.
        /// </summary>
        private static double[] Range(double from, double step, int count) => Enumerable.Range(0, count).Select(i => from + i * step).ToArray();

        /// <summary>
        /// A Gaussian peak of height 1e-3 centred at 0.4 on a small rising line of slope 1e-5; at x
        /// = 0.4 the value is 1.004e-3.
        /// </summary>
        private static double[] Peak(double[] x) => x.Select(v => 1e-3 * Math.Exp(-(v - 0.4) * (v - 0.4) / 0.005) + 1e-5 * v).ToArray();

        [Fact]
        public void RegressionOfACvOnAOneKiloOhmResistorHasItsSlope()
        {
            // 0 -> 0.8 -> -0.3 -> 0 V in steps of 20 mV, i = E / 1 kOhm.
            double[] e = Range(0, 0.02, 41).Concat(Range(0.78, -0.02, 55)).Concat(Range(-0.28, 0.02, 15)).ToArray();
            // Points: 41 from 0 to 0.8, then 55 from 0.78 down to -0.3, then 15 from -0.28 back to
            // 0. A current of E / 1000 gives slope 0.001 and correlation 1.
            WithPlot(e, e.Select(v => v / 1000).ToArray(), (screen, plot) =>
            {
                var regression = AddAnalysis<MathRegression>(screen, plot);
                Assert.Equal(0.001, regression.CommandParameters13["b"].ValueAsDouble, 9);
                Assert.Equal(1, regression.CommandParameters13["CorrelationCoefficient"].ValueAsDouble, 6);
            });
        }

        [Fact]
        public void AClearedOrNonNumericBoxOfTheRegressionEditorKeepsItsValueOnLeaving()
        {
            double[] e = Range(0, 0.02, 41);
            WithPlot(e, e.Select(v => v / 1000).ToArray(), (screen, plot) =>
            {
                var regression = AddAnalysis<MathRegression>(screen, plot);
                // Find searches child controls recursively, and Single expects one box of each
                // name.
                var box = (TextBox)screen.DataDisplayControl.Controls.Find("textBoxSigDigits", true).Single();
                var orderBox = (TextBox)screen.DataDisplayControl.Controls.Find("textBoxPolynomialOrder", true).Single();
                int digits = regression.NrOfSignificants, order = regression.PolynomialOrder;
                // OnLeave is protected, so it is invoked by reflection to mimic the focus leaving
                // a box.
                var leave = typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance);

                // Cleared (as its key handler lets it be), then the focus moves on.
                box.Text = string.Empty;
                leave.Invoke(box, new object[] { EventArgs.Empty });
                // A word typed as the order, then the focus moves on.
                orderBox.Text = "two";
                leave.Invoke(orderBox, new object[] { EventArgs.Empty });

                // Both settings keep their old values, and both boxes show them again.
                Assert.Equal(digits, regression.NrOfSignificants);
                Assert.Equal(digits.ToString(), box.Text);
                Assert.Equal(order, regression.PolynomialOrder);
                Assert.Equal(order.ToString(), orderBox.Text);
            });
        }

        [Fact]
        public void SmoothingGivesACurveOfTheData()
        {
            double[] x = Range(0, 0.01, 81);
            WithPlot(x, Peak(x), (screen, plot) =>
            {
                var smooth = AddAnalysis<MathSmoothSavitzkyGolay>(screen, plot);
                // The smoothed curve has one value per input point, 81, and its top matches the
                // data's to 4 decimal places.
                var y = ((IList)smooth.CommandParameters13["SmoothResultY"].Value).Cast<double>().ToArray();
                Assert.Equal(81, y.Length);
                Assert.Equal(Peak(x).Max(), y.Max(), 4);
            });
        }

        [Fact]
        public void PeakSearchFindsThePeak()
        {
            double[] x = Range(0, 0.01, 81);
            WithPlot(x, Peak(x), (screen, plot) =>
            {
                var search = AddAnalysis<PeakSearchCommand>(screen, plot);
                // Exactly one peak is found, at 0.4 to two decimals.
                Assert.Equal(0.4, Assert.Single(search.PeakCollection).Position, 2);
            });
        }

        [Fact]
        public void FftGivesTheSpectrum()
        {
            double[] t = Range(0, 0.01, 64);
            // 64 samples 0.01 apart of a 10 Hz sine; only that the spectrum has frequencies is
            // checked.
            WithPlot(t, t.Select(v => Math.Sin(2 * Math.PI * 10 * v)).ToArray(), (screen, plot) =>
            {
                var fft = AddAnalysis<MathFft>(screen, plot);
                Assert.NotEmpty((IList)fft.CommandParameters13["FftResultX"].Value);
            });
        }

        [Fact]
        public void CorrosionRateFindsTheCorrosionPotentialOfTafelData()
        {
            // i = i0 (exp((E - Ecorr) / 0.05) - exp(-(E - Ecorr) / 0.05)), i0 = 1 uA, Ecorr = -0.053 V.
            double[] e = Range(-0.3, 0.005, 101);
            // E runs from -0.3 to 0.2 V in 101 steps of 5 mV, and the current crosses zero at
            // -0.053 V.
            WithPlot(e, e.Select(v => 1e-6 * (Math.Exp((v + 0.053) / 0.05) - Math.Exp(-(v + 0.053) / 0.05))).ToArray(), (screen, plot) =>
            {
                var rate = AddAnalysis<CorrosionRateTafelSlopeCommand>(screen, plot);
                Assert.Equal(-0.053, rate.CommandParameters13["ECorrosionObs"].ValueAsDouble, 3);
            });
        }
    
        /// <summary>
        /// Reads a string of the screen assembly's resources by reflection, so menu texts are
        /// compared in whatever language those resources hold.
        /// </summary>
        private static string Resource(string name) =>
            (string)typeof(DataPresentation).Assembly.GetType("LanvaVan.Shared.Properties.Resources").GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);

        [Fact]
        public void WindowerFromXAxisWindowsThePlotsDataToTheAxis()
        {
            double[] x = Range(0, 0.1, 11);
            WithPlot(x, x, (screen, plot) =>
            {
                // Points 0 to 1 in steps of 0.1 with the axis set to 0.25 to 0.55, so the window
                // holds 0.3, 0.4 and 0.5.
                var axis = screen.DataDisplayControl.Plot2D.InnerPlotSurface2D.XAxis;
                axis.WorldMin = 0.25;
                axis.WorldMax = 0.55;
                FindItem(ContextMenu(screen, plot).Items, i => i.Text == Resource("WindowerFromXAxis")).PerformClick();
                var windower = plot.ExecCommand.Parent.Commands.OfType<SignalWindowerCommand>().Single();
                var windowed = windower.CommandParameters13.OfType<WindowedSignalCommandParameter>().Select(p => ((IList)p.Value).Cast<double>().ToArray());
                // Values are rounded to 6 decimals because i * 0.1 isn't exact in binary (3 * 0.1
                // gives 0.30000000000000004). One windowed parameter must equal the expected three
                // values.
                Assert.Contains(new[] { 0.3, 0.4, 0.5 }, windowed.Select(v => v.Select(d => Math.Round(d, 6)).ToArray()));
            });
        }
    
        [Fact]
        public void AWindowerBoundaryLeftEmptyMatchesNothingAndStaysAsEntered()
        {
            var windower = new SignalWindowerCommand { Source = new List<double> { 0.5, 2.5 } };
            windower.Boundaries = new List<SignalBoundary> { new SignalBoundary("", "1"), new SignalBoundary("2", "3") };

            // The source is 0.5 and 2.5: the first boundary, with its begin empty, matches neither
            // value, and "2" to "3" matches 2.5.
            Assert.Equal(new[] { false, true }, windower.DistinctList.Select(d => d.Checked));
            Assert.Equal("", windower.Boundaries[0].Begin);
        }
    
        [Fact]
        public void DeleteRemovesAnAddedAnalysis()
        {
            double[] x = Range(0, 0.1, 11);
            WithPlot(x, x, (screen, plot) =>
            {
                var regression = AddAnalysis<MathRegression>(screen, plot);
                // Adding the analysis selects its data in the tree.
                CommandData regressionData = screen.CommandDataTreeView.SelectedCommandData;
                Assert.Same(regression, regressionData.Command);
                FindItem(ContextMenu(screen, regressionData).Items, i => i.Text == Resource("Delete")).PerformClick();
                // Delete removes both the command beside the plot and its data in the tree.
                Assert.DoesNotContain(regression, plot.ExecCommand.Parent.Commands.Cast<object>());
                Assert.DoesNotContain(regressionData, plot.Parent.CommandDataCollection.Cast<CommandData>());
            });
        }
    
        [Fact]
        public void UndoAndRedoOfAnAddedAnalysis()
        {
            double[] x = Range(0, 0.1, 11);
            WithPlot(x, x, (screen, plot) =>
            {
                var regression = AddAnalysis<MathRegression>(screen, plot);
                // The same command list is checked after each undo and redo.
                var commands = plot.ExecCommand.Parent.Commands;
                // Where WPF is missing (Mono) the popup for the new selection fails after each step.
                Record.Exception(() => screen.Undo());
                Assert.DoesNotContain(regression, commands.Cast<object>());
                // Each exception is recorded and dropped, so the list is checked after every step.
                Record.Exception(() => screen.Redo());
                Assert.Contains(regression, commands.Cast<object>());
                Record.Exception(() => screen.Undo());
                Assert.DoesNotContain(regression, commands.Cast<object>());
            });
        }
    
        [Fact]
        public void ChangedDataDoesNotHoldTheWindowOpenWhereTheSaveQuestionCannotShow()
        {
            double[] x = Range(0, 0.1, 11);
            WithPlot(x, x, (screen, plot) =>
            {
                // Adding an analysis leaves the loaded procedure changed, which is what triggers
                // the save question.
                AddAnalysis<MathRegression>(screen, plot);
                // The main window closes when this is true; the question is a WPF window (Mono).
                Assert.True(screen.CheckAndSaveLoadedProcedures());
            });
        }
    
        [Fact]
        public void CorrosionRateFromFourPointsPickedOnTheTafelData()
        {
            double[] e = Range(-0.3, 0.005, 101);
            WithPlot(e, e.Select(v => 1e-6 * (Math.Exp((v + 0.053) / 0.05) - Math.Exp(-(v + 0.053) / 0.05))).ToArray(), (screen, plot) =>
            {
                // The four picks are two points at 0.1 and 0.15 V on the anodic branch and two at
                // -0.2 and -0.25 V on the cathodic branch. The corrosion current must be within 3%
                // of the 1 µA used to make the data.
                var rate = AddAnalysis<CorrosionRateTafelSlopeCommand>(screen, plot);
                Pick(screen, new XYPosition(-1, 0.1, 0), new XYPosition(-1, 0.15, 0), new XYPosition(-1, -0.2, 0), new XYPosition(-1, -0.25, 0));
                Assert.InRange(rate.iCorrosion, 0.97e-6, 1.03e-6);
            });
        }
    
        [Fact]
        public void CorrosionRatePlotOfACurrentThroughZeroHasItsLogarithmicAxis()
        {
            double[] e = Range(-0.3, 0.01, 61);
            // Rounding makes the middle point exactly 0 A. The smallest non-zero current magnitude
            // is then 0.01 / 1000 = 1e-5 A, and the logarithmic axis must start above zero,
            // between 1e-6 and 1e-5.
            WithPlot(e, e.Select(v => Math.Round(v, 6) / 1000).ToArray(), (screen, plot) =>
            {
                AddAnalysis<CorrosionRateTafelSlopeCommand>(screen, plot);
                Assert.InRange(screen.DataDisplayControl.Plot2D.InnerPlotSurface2D.YAxis.WorldMin, 1e-6, 1e-5);
            });
        }
    
        [Fact]
        public void BaselineFitThroughTwoPointsPickedOnTheData()
        {
            double[] x = Range(0, 0.01, 81);
            WithPlot(x, x.Select(v => 2e-3 * v + 1e-4).ToArray(), (screen, plot) =>
            {
                var fit = AddAnalysis<PolynomialFixedOrderFitCommand>(screen, plot);
                // Both picks lie on the line: 2e-3 * 0.1 + 1e-4 = 3e-4 and 2e-3 * 0.7 + 1e-4 =
                // 1.5e-3, so the fitted slope b is 2e-3.
                Pick(screen, new XYPosition(-1, 0.1, 3e-4), new XYPosition(-1, 0.7, 1.5e-3));
                Assert.Equal(2e-3, fit.CommandParameters13["b"].ValueAsDouble, 9);
            });
        }
    }
}
