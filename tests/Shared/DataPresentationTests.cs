using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LanvaVan;
using LanvaVan.Maths.Commands.Generators;
using LanvaVan.Shared;
using LanvaVan.Shared.DataPresentation;
using LanvaVan.Shared.ProcedureEditor;
using Xunit;

namespace Tests.Shared
{
    /// <summary>A data file of a procedure with results, opened in the data screen.</summary>
    // Builds windows and controls: runs alone (see Tests.Commands.WindowTests).
    [Collection(Tests.Commands.WindowTests.Name)]
    public class DataPresentationTests
    {
        public DataPresentationTests() => SharedSetup.Ensure();

        private static T Find<T>(Control parent) where T : Control =>
            parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);

        [Fact]
        public void ANoxDataFileOpensWithItsPointsInTheDataGridAndThePlot()
        {
            string dataFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ocw");
            string noxFile = Path.ChangeExtension(dataFile, ".nox");
            File.WriteAllLines(dataFile, new[] { "CV data", "E/V i/A", "0.1 1E-06", "0.2 2E-06", "0.3 3E-06" });
            try
            {
                var reader = (MathSignalReader)DefaultCommandFactory.DefaultFromFactory("MathSignalReader");
                reader.Filename = dataFile;
                var sequence = new ExtendedSequence();
                sequence.Commands.Add(reader);
                sequence.Start();
                ProcedureDescription.UnsafeLoader.Save(new ProcedureDescription(sequence), noxFile);
                ProcedureDescription loaded = ProcedureDescription.Load(noxFile, true, o => throw new ApplicationException("No converter available"));

                using (var form = new Form())
                {
                    var screen = new DataPresentation { Dock = DockStyle.Fill };
                    form.Controls.Add(screen);
                    form.Show();
                    screen.OpenProcedure(loaded);

                    CommandData readerData = screen.CommandDataTreeView.CommandDataCollection[0].CommandDataCollection[0];
                    CommandData plotData = readerData.CommandDataCollection.Cast<CommandData>().Single(d => d.Command is SignalSetCommand);
                    // A click on the plot's node in the tree, as the user opens it. Where WPF is
                    // missing (Mono) the tree's popup fails after the selection is reported.
                    TreeNode plotNode = screen.CommandDataTreeView.Nodes[0].Nodes[0].Nodes.OfType<DataTreeNode>().Single(n => n.CommandData == plotData);
                    plotNode.EnsureVisible();
                    var click = new MouseEventArgs(MouseButtons.Left, 1, plotNode.Bounds.X + 1, plotNode.Bounds.Y + 1, 0);
                    Record.Exception(() => typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen.CommandDataTreeView, new object[] { click }));
                    screen.DataDisplayControl.SelectedViewMode = DataDisplayControl.enumSelectedViewMode.DataGrid;
                    Application.DoEvents();

                    var dataset = screen.DataDisplayControl.Plot2D.Datasets[0];
                    Assert.Equal(new[] { 0.1, 0.2, 0.3 }, dataset.X.Values);
                    Assert.Equal(new[] { 1e-6, 2e-6, 3e-6 }, dataset.Y.Values);
                    Assert.Equal(3, Find<DataGridView>(screen.DataDisplayControl).RowCount);
                    // The database view follows the data database until it is closed, as the
                    // main window closes it.
                    screen.DatabaseViewControl.Close();
                }
            }
            finally
            {
                File.Delete(dataFile);
                File.Delete(noxFile);
            }
        }
    }
}
