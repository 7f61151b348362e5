/*
 * Runs the procedure editor's tree and a foreach step's table editor on the standard procedure
 * descriptions. Each tree test goes through InEditor, which shows the control in a form, loads the
 * standard cyclic voltammetry and expands two levels before the test body runs. RowOf then finds
 * the shown row whose node is a given step or parameter. Non-public members of the tree, Control,
 * the editor control and DataGridView are reached by reflection to drive clicks, keys and link
 * checks directly. For the table test, EditorDialog stands in as the editor service, running the
 * dialog's part itself and answering OK.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Infralution.Controls.VirtualTree;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Shared;
using LanvaVan.Shared.ProcedureSetup;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.Shared
{
    /// <summary>The procedure editor's tree: a step's value cell and the undo of a link; the table editor of its property grid.</summary>
    // Builds windows and controls: runs alone (see Tests.Commands.WindowTests).
    [Collection(Tests.Commands.WindowTests.Name)]
    public class ProcedureEditorTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the shared setup is ensured before every
        /// test in the class.
        /// </summary>
        public ProcedureEditorTests() => SharedSetup.Ensure();

        [Fact]
        public void AClickOnAStepsValueCellOpensItsEditor()
        {
            InEditor(editor =>
            {
                var switchCell = CommandModel.CollectCommands<FHSwitchCell>(editor.ExecCommand, null, null).First();
                // RowOf throws if no shown row matches, so the first switch cell step has to lie
                // within the two expanded levels.
                Row row = RowOf(editor, r => editor.GetItemNodeExecCommand(r) == switchCell);
                // GetCellWidget is non-public; its widget's bounds give a point 5 pixels inside
                // the value column's cell for the click.
                var cell = (CellWidget)typeof(VirtualTree).GetMethod("GetCellWidget", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(editor, new object[] { row, editor.Columns["_colValues"] });

                // The click selects the step's row, whose contextual actions popup (WPF) cannot
                // open under Mono, and then opens the cell's editor.
                var click = new MouseEventArgs(MouseButtons.Left, 1, cell.Bounds.X + 5, cell.Bounds.Y + 5, 0);
                // OnMouseDown is called directly, so the press reaches the tree without going
                // through the window's message queue.
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, new object[] { click });

                Assert.True(row.Editing);
            });
        }

        [Fact]
        public void UndoOfALinkRestoresTheValueBeforeTheLink()
        {
            InEditor(editor =>
            {
                var cv = CommandModel.CollectCommands<FHCyclicVoltammetry2>(editor.ExecCommand, null, null).Single();
                ICommandParameter scanrate = cv.CommandParameters13["Scanrate"], step = cv.CommandParameters13["Step"];
                object before = step.Value;
                // Three levels bring the voltammetry step's own parameters into view, so their
                // rows can be selected.
                editor.Expand(3);
                RowOf(editor, r => editor.GetItemNodeCommandParameter(r) == scanrate).Selected = true;
                RowOf(editor, r => editor.GetItemNodeCommandParameter(r) == step).Selected = true;
                // The selection order makes the step parameter take the scan rate's value, which
                // the next assertion checks.
                editor.LinkSelectedRows();
                Assert.Equal(scanrate.Value, step.Value);

                editor.Undo();

                // After undo the two parameters no longer share one Parameter object.
                Assert.NotSame(scanrate.Parameter, step.Parameter);
                Assert.Equal(before, step.Value);
            });
        }

        [Fact]
        public void AnInputLinksToAnOutputSelectedWithAnInputAlreadyLinkedToIt()
        {
            InEditor(editor =>
            {
                var cv = CommandModel.CollectCommands<FHCyclicVoltammetry2>(editor.ExecCommand, null, null).Single();
                var plot = CommandModel.CollectCommands<SignalSetCommand>(editor.ExecCommand, null, null).Single();
                ICommandParameter potential = cv.CommandParameters13["EI_0.CalcPotential"], x = plot.CommandParameters13["X"], z = plot.CommandParameters13["Z"];
                // Four levels show the plot step's X and Z inputs next to the voltammetry's
                // outputs.
                editor.Expand(4);
                RowOf(editor, r => editor.GetItemNodeCommandParameter(r) == z).Selected = true;
                // Z is unlinked first, so the selection below holds one unlinked input beside an
                // input already linked to the output.
                editor.UnlinkSelectedRows();
                editor.SelectedRows.Clear();

                // The unlinked input first, then the output and the input already linked to it.
                foreach (var parameter in new[] { z, potential, x })
                    RowOf(editor, r => editor.GetItemNodeCommandParameter(r) == parameter).Selected = true;
                // The overload taking a RowSelectionList and a bool is chosen by its parameter
                // types; it must allow the link before LinkSelectedRows is tried.
                Assert.True((bool)typeof(ProcedureSetupControl).GetMethod("CanLinkRowSelectionList", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(RowSelectionList), typeof(bool) }, null)
                    .Invoke(editor, new object[] { editor.SelectedRows, false }));
                editor.LinkSelectedRows();

                // Both inputs end on the output's Parameter: Z joins it, and X keeps its existing
                // link.
                Assert.Same(potential.Parameter, z.Parameter);
                Assert.Same(potential.Parameter, x.Parameter);
            });
        }

        [Fact]
        public void RowsTypedIntoTheNewRowOfTheTableEditorAreKeptInTheTable()
        {
            var scan = CommandModel.CollectCommands<ExecCommandMultiParamForeach>(
                DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.FRAPotentialscan).ExecCommand, null, null).First();
            // This is the same editor the property grid opens for the Table property.
            var editor = (UITypeEditor)TypeDescriptor.GetProperties(scan)["Table"].GetEditor(typeof(UITypeEditor));

            // As the property grid's "..." opens it: one row typed and ended with Enter, one typed and left to OK.
            scan.Table = (DataTable)editor.EditValue(null, new EditorDialog(dialog =>
            {
                dialog.Show();
                var grid = dialog.Controls.OfType<DataGridView>().Single();
                foreach (string potential in new[] { "0.05", "0.02" })
                {
                    // Each value is typed into the grid's new row, in its first column.
                    grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells[0];
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = potential;
                    // Only the first value is committed with Enter through ProcessDialogKey; the
                    // second stays in the editing control and must still be kept when OK ends the
                    // dialog.
                    if (potential == "0.05")
                        typeof(DataGridView).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { Keys.Enter });
                }
            }), scan.Table);

            // Skip(12) matching exactly two values means the table has 14 rows, the two typed ones
            // last.
            Assert.Equal(14, scan.NrOfRepeats);
            Assert.Equal(new[] { 0.05, 0.02 }, scan.Table.Rows.Cast<DataRow>().Skip(12).Select(r => (double)r[0]));
        }

        /// <summary>The editor service of a property grid or an editor cell: the user's part on the dialog it opens, then OK.</summary>
        internal sealed class EditorDialog : IServiceProvider, IWindowsFormsEditorService
        {
            private readonly Action<Form> _user;
            public EditorDialog(Action<Form> user) { _user = user; }
            /// <summary>
            /// Answers every service type with itself, so the editor finds the
            /// IWindowsFormsEditorService it asks for.
            /// </summary>
            public object GetService(Type serviceType) => this;
            public DialogResult ShowDialog(Form dialog)
            {
                // The action runs on the dialog in place of a modal loop, and the result is always
                // OK, so the editor returns the table as the dialog left it.
                _user(dialog);
                return DialogResult.OK;
            }
            public void CloseDropDown() { }
            public void DropDownControl(Control control) { }
        }

        private static Row RowOf(ProcedureSetupControl editor, System.Func<Row, bool> match)
        {
            // Indexes 0 through LastRowIndex are scanned; null rows are skipped, and First throws
            // when no row matches.
            return Enumerable.Range(0, editor.LastRowIndex + 1).Select(editor.GetRow).First(r => r != null && match(r));
        }

        /// <summary>The editor in a shown window, with the standard cyclic voltammetry's steps in view.</summary>
        private static void InEditor(System.Action<ProcedureSetupControl> test)
        {
            // The using block disposes the form, and with it the editor, after each test.
            using (var form = new Form { Width = 800, Height = 600 })
            {
                var editor = new ProcedureSetupControl { Dock = DockStyle.Fill };
                form.Controls.Add(editor);
                form.Show();
                editor.ProcedureDescription = DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.CyclicVoltammetry);
                editor.Expand(2);
                // Pending messages are handled here, before the test reads rows and cell bounds.
                Application.DoEvents();
                test(editor);
            }
        }
    }
}
