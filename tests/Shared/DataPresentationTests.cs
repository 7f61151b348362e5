/*
 * Drives the data screen and its signal-building dialogs through real WinForms controls, then
 * checks what the plot, the data grid, the CSV export and the dialogs' filters end up holding. The
 * private helpers stand in for a user. They find controls by type or by name, and they call
 * Control's protected On... handlers through reflection to raise input events. InDialog runs a job
 * against a modal dialog from an Application.Idle handler, because the call that shows the dialog
 * does not return until the dialog closes. Several tests start from DataAnalysisTests.WithResult,
 * which hands over a screen, its plot data and the plot's tree node.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infralution.Controls.VirtualTree;
using LanvaVan;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Shared;
using LanvaVan.Shared.DataPresentation;
using LanvaVan.Shared.DataPresentation.Expressions;
using LanvaVan.Shared.FilterAndSelect;
using LanvaVan.Shared.FilterAndSelect.Filters;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.Shared
{
    /// <summary>A data file of a procedure with results, opened in the data screen.</summary>
    // Builds windows and controls: runs alone (see Tests.Commands.WindowTests).
    [Collection(Tests.Commands.WindowTests.Name)]
    public class DataPresentationTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so Ensure is called before every test in the
        /// class.
        /// </summary>
        public DataPresentationTests() => SharedSetup.Ensure();

        /// <summary>
        /// Takes the first direct child of type T; failing that, it searches each child's subtree
        /// in turn and returns the first hit, or null. A match among the direct children therefore
        /// beats a deeper one, while below that the earliest child's subtree wins.
        /// </summary>
        private static T Find<T>(Control parent) where T : Control =>
            parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);

        /// <summary>
        /// Searches the whole subtree by control name. Single throws when no control or more than
        /// one control has the name, and the cast throws when the control is of another type, so a
        /// renamed or retyped control fails the test here.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        /// <summary>
        /// The method is looked up on Control itself, so only On... handlers declared there can be
        /// named (OnMouseDown, OnLeave, OnClick, OnValidated, OnMouseDoubleClick). Invoke calls
        /// them virtually, so overrides in the control's own class run. An unknown name gives a
        /// null MethodInfo and the Invoke call throws.
        /// </summary>
        private static void Raise(Control control, string method, EventArgs e) =>
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });

        /// <summary>Opens the dialog T by open and does the job on it once its modal loop shows it.</summary>
        internal static void InDialog<T>(Action open, Action<T> job) where T : Form
        {
            // Stays false unless the dialog was seen, so a dialog that never appeared fails the
            // final assertion instead of passing silently.
            bool shown = false;
            // An exception thrown by the job is caught inside the dialog's message loop. It is
            // captured here with its stack trace so that it can be rethrown after open returns.
            System.Runtime.ExceptionServices.ExceptionDispatchInfo failure = null;
            // Declared before it is assigned so that the lambda can unsubscribe itself.
            EventHandler idle = null;
            idle = (s, e) =>
            {
                // Idle can fire before the dialog is up, so the handler does nothing until a
                // visible form of type T exists.
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog == null)
                    return;
                // Unsubscribes before the job runs, because the job clicks buttons and pumps
                // messages, which would otherwise raise Idle again and run the job a second time.
                Application.Idle -= idle;
                shown = true;
                try
                {
                    job(dialog);
                }
                catch (Exception ex)
                {
                    failure = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex);
                    dialog.Close();
                }
            };
            // Must be subscribed before open is called, because a modal open does not return until
            // the dialog is closed.
            Application.Idle += idle;
            try
            {
                open();
            }
            finally
            {
                // Removes the handler even if the dialog never appeared, so it cannot fire during
                // a later test.
                Application.Idle -= idle;
            }
            // Rethrows the job's own exception, with its original stack, ahead of the shown check.
            failure?.Throw();
            Assert.True(shown);
        }

        [Fact]
        public void ANoxDataFileOpensWithItsPointsInTheDataGridAndThePlot()
        {
            // The X and Y arrays given here are the values the assertions below expect to read
            // back unchanged.
            DataAnalysisTests.WithResult(new[] { 0.1, 0.2, 0.3 }, new[] { 1e-6, 2e-6, 3e-6 }, (screen, plotData, plotNode) =>
            {
                // A click on the plot's node in the tree, as the user opens it. Where WPF is
                // missing (Mono) the tree's popup fails after the selection is reported.
                plotNode.EnsureVisible();
                // Aims one pixel inside the node's bounds, so the tree's hit test lands on the
                // node. EnsureVisible has first scrolled the node into view so that its bounds are
                // on screen.
                var click = new MouseEventArgs(MouseButtons.Left, 1, plotNode.Bounds.X + 1, plotNode.Bounds.Y + 1, 0);
                // Record.Exception keeps the popup failure from ending the test; the selection the
                // click made still stands.
                Record.Exception(() => typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen.CommandDataTreeView, new object[] { click }));
                screen.DataDisplayControl.SelectedViewMode = DataDisplayControl.enumSelectedViewMode.DataGrid;
                // Runs the messages queued by the click and by the mode switch before anything is
                // read.
                Application.DoEvents();

                // The plot's first dataset must hold the result's points as given.
                var dataset = screen.DataDisplayControl.Plot2D.Datasets[0];
                Assert.Equal(new[] { 0.1, 0.2, 0.3 }, dataset.X.Values);
                Assert.Equal(new[] { 1e-6, 2e-6, 3e-6 }, dataset.Y.Values);
                // One grid row per point. Find takes the first DataGridView anywhere under the
                // display control.
                Assert.Equal(3, Find<DataGridView>(screen.DataDisplayControl).RowCount);
            });
        }

        [Fact]
        public void TheDataGridsCsvExportLeavesTheCellsPastAShorterSignalBlank()
        {
            // As the data grid shows a 3-point and a 2-point signal: the shorter column's last
            // cell has no value.
            using (var grid = new DataGridView { Name = "gridSignals", AllowUserToAddRows = false })
            {
                grid.Columns.Add("E", "E");
                grid.Columns.Add("i", "i");
                grid.Rows.Add("0.1", "1E-06");
                grid.Rows.Add("0.2", "2E-06");
                // The null cell plays the missing third point of the shorter signal.
                grid.Rows.Add("0.3", null);
                // GetTempFileName creates an empty file. The export writes to it, and the finally
                // block deletes it whatever the outcome.
                string file = System.IO.Path.GetTempFileName();
                try
                {
                    new DataGridViewExporter().Export(grid, DataTableExporter.ExportFormat.CSV, file, 5);

                    // Empty lines are dropped, so a trailing newline does not change the result.
                    // Every field, headers included, is expected in quotes, and the null cell is
                    // expected as an empty quoted field.
                    var lines = System.IO.File.ReadAllLines(file).Where(l => l.Length > 0).ToArray();
                    Assert.Equal(new[] { "\"E\",\"i\"", "\"0.1\",\"1E-06\"", "\"0.2\",\"2E-06\"", "\"0.3\",\"\"" }, lines);
                }
                finally
                {
                    System.IO.File.Delete(file);
                }
            }
        }

        [Fact]
        public void ACalculatedSignalAddedFromAPlotIsComputedAndPlotted()
        {
            DataAnalysisTests.WithResult(new[] { 0.1, 0.2, 0.3 }, new[] { 1e-6, 2e-6, 3e-6 }, (screen, plotData, plotNode) =>
            {
                // A click on the plot's node (its WPF popup fails where WPF is missing).
                Record.Exception(() => Raise(screen.CommandDataTreeView, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, plotNode.Bounds.X + 1, plotNode.Bounds.Y + 1, 0)));
                // The calculated signals' Add... opens the expression editor: E2 = E * 2, its E
                // linked (a double-click) to the result's potential.
                var add = Find<ExpressionColumnEditor>(screen.DataDisplayControl).Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().First();
                // The editor's Add... button is taken to be the first button in its only
                // FlowLayoutPanel. PerformClick shows the expression editor modally, so the job
                // runs from InDialog's Idle handler.
                InDialog<MathParserEditorEnhanced>(add.PerformClick, editor =>
                {
                    editor.DestinationName = "E2";
                    editor.Expression = "E*2";
                    // No focus moves in a test, so the Leave event is raised by hand after the
                    // expression is set and before E is picked from the parameter list.
                    Raise(Find<TextBox>(editor, "txtExpression"), "OnLeave", EventArgs.Empty);
                    Find<ListBox>(editor, "listBoxParameters").SelectedItem = "E";
                    var signals = Find<TreeView>(editor, "treeSignals");
                    // The signal node must be the only child titled "Calc potential" under the
                    // first root node; Single throws otherwise.
                    signals.SelectedNode = signals.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Calc potential");
                    // The double-click on the selected signal is what links the selected parameter
                    // E to that signal.
                    Raise(signals, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
                    Find<Button>(editor, "cmdOK").PerformClick();
                });

                // The plot's Y takes the new signal from its node's menu.
                var yNode = plotNode.Nodes.OfType<ParameterDataTreeNode>().Single(n => n.Text.StartsWith("Y = "));
                // The Y node is selected in the tree before its menu is built, as a right-click
                // would leave it.
                screen.CommandDataTreeView.SelectedNode = yNode;
                // CreateContextMenu is not public. It is fetched by reflection with its exact
                // parameter type, so the overload taking a CommandParameterData is chosen.
                var menu = (ContextMenuStrip)typeof(DataPresentation).GetMethod("CreateContextMenu", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(CommandParameterData) }, null)
                    .Invoke(screen, new object[] { yNode.ParameterData });
                // Clicking the E2 item puts the new signal on the plot's Y.
                DataAnalysisTests.FindItem(menu.Items, i => i.Text == "E2").PerformClick();
                Application.DoEvents();

                // Doubling 0.1, 0.2 and 0.3 gives 0.2, 0.4 and 0.6. Rounding to 12 places keeps
                // the comparison from depending on the last bits of the computed values.
                Assert.Equal(new[] { 0.2, 0.4, 0.6 }, screen.DataDisplayControl.Plot2D.Datasets[0].Y.Values.Cast<double>().Select(v => Math.Round(v, 12)));
            });
        }

        [Fact]
        public void TheBuildSignalActionAddsTheSignalBuilderItsDialogSetsUp()
        {
            // The reader is built from the catalogue by name and placed in a new ExtendedSequence
            // before the action runs on it.
            var reader = (IExecCommand)LanvaVan.Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("MathSignalReader");
            new ExtendedSequence().Commands.Add(reader);
            var filter = new CommandTypeFilter("Math signal reader", reader.GetType());
            SignalBuilderCommand added = null;

            // As the contextual actions popup's build-signal button: a filter chosen (as a
            // double-click in the dialog's tree chooses it), two levels up, OK.
            InDialog<SignalBuilderDialog>(() => added = (SignalBuilderCommand)typeof(SignalBuilderDialog).Assembly
                .GetType("LanvaVan.Shared.ContextualActions.ContextualActions").GetMethod("AddBuildSignal").Invoke(null, new object[] { reader }), dialog =>
            {
                // Setting Filter and SearchDepth directly stands for the choices the dialog's tree
                // and depth controls make.
                dialog.Filter = filter;
                dialog.SearchDepth = 2;
                Find<Button>(dialog, "cmdOK").PerformClick();
            });

            // The command AddBuildSignal returns must be the same object as the reader's only
            // SignalBuilderCommand child, carrying the filter and depth chosen in the dialog.
            Assert.Same(added, reader.Commands.OfType<SignalBuilderCommand>().Single());
            Assert.Same(filter, added.Filter);
            Assert.Equal(2, added.SearchDepth);
        }

        [Fact]
        public void TheBuildSignalDialogListsTheMeasurementsOfAStandardProcedureWithTheirSignals()
        {
            // The hydrodynamic RRDE standard procedure supplies a command tree with measurement
            // groups for the dialog to list.
            var rrde = DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.HydrodynamicLsvRrde).ExecCommand;
            using (var dialog = new SignalBuilderDialog())
            {
                dialog.Commands.Add(rrde);
                // Show and DoEvents let the dialog build its tree from Commands before the nodes
                // are read.
                dialog.Show();
                Application.DoEvents();
                var tree = Find<FilterBrowserTreeview>(dialog);
                // Nodes are looked up by key, first the group and then the sweep under it; a
                // missing key gives null, and the next line then throws.
                var sweep = tree.Nodes["GroupMeasCV"].Nodes["FHLinearSweep"];
                Assert.Equal("FH linear sweep", sweep.Text);

                // Two of its signals double-clicked: the sweep's filter with their selectors.
                foreach (string signal in new[] { "EI_0.CalcPotential", "EI_0.CalcCurrent" })
                    typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(sweep.Nodes[signal], MouseButtons.Left, 2, 0, 0) });

                // The double-clicks leave a CommandTypeFilter on the dialog that names the sweep's
                // handler type by its full name.
                Assert.Equal(typeof(LanvaVan.Renteria.FunctionHandlers.FHLinearSweep).FullName, ((CommandTypeFilter)dialog.Filter).CommandFullName);
                // The selectors follow the order in which the signals were double-clicked.
                Assert.Equal(new[] { "EI_0.CalcPotential", "EI_0.CalcCurrent" }, dialog.Filter.Selectors.Cast<CommandParameterSelector>().Select(s => s.ParameterName));
            }
        }

        [Fact]
        public void TheSegmentEditorOfASelectorInTheBuildSignalDialogSetsItsIndices()
        {
            // The segment starts at 1 to 1, so a change to 2 to 5 shows in the final assertion.
            var selector = new IndexedCommandParameterSegmentSelector("Calc potential", "CalcPotential") { Segment = new IndexedCommandParameterSegment { StartIndex = 1, EndIndex = 1 } };
            var filter = new CommandTypeFilter("Math signal reader", typeof(MathSignalReader));
            filter.Selectors.Add(selector);
            // The object initializer sets Filter before Show, so the setup tree is built with the
            // selector in it.
            using (var dialog = new SignalBuilderDialog { Filter = filter })
            {
                dialog.Show();
                Application.DoEvents();
                var tree = Find<VirtualTree>(dialog, "filterSetupControl");
                // GetCellWidget is not public. It gives the widget of the selector's row in column
                // 1, where the segment cell sits.
                var cell = (CellWidget)typeof(VirtualTree).GetMethod("GetCellWidget", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(tree, new object[] { tree.FindRow(selector), tree.Columns[1] });
                // StartEdit creates the cell's editor control; its only button is the one clicked
                // below.
                cell.StartEdit();

                // The segment cell's editor button opens the segment editor: from 2 to 5.
                InDialog<SegmentEditorDialog>(() => Raise(cell.EditorControl.Controls.OfType<Button>().Single(), "OnClick", EventArgs.Empty), editor =>
                {
                    Find<RadioButton>(editor, "radioSegment").PerformClick();
                    Find<TextBox>(editor, "txtFrom").Text = "2";
                    // The Validated event is raised by hand after each text change, standing for
                    // the box losing focus, so that the editor takes the value in.
                    Raise(Find<TextBox>(editor, "txtFrom"), "OnValidated", EventArgs.Empty);
                    Find<TextBox>(editor, "txtTo").Text = "5";
                    Raise(Find<TextBox>(editor, "txtTo"), "OnValidated", EventArgs.Empty);
                    Find<Button>(editor, "cmdOK").PerformClick();
                });
                // Commits the cell edit so that the segment chosen in the dialog reaches the
                // selector.
                tree.CompleteEdit();

                // Both indices go into one string, so a failure message shows both of them at
                // once.
                Assert.Equal("2 5", selector.Segment.StartIndex + " " + selector.Segment.EndIndex);
            }
        }
    }
}
