using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LanvaVan.Shared;
using LanvaVan.Shared.DataPresentation;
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
            DataAnalysisTests.WithResult(new[] { 0.1, 0.2, 0.3 }, new[] { 1e-6, 2e-6, 3e-6 }, (screen, plotData, plotNode) =>
            {
                // A click on the plot's node in the tree, as the user opens it. Where WPF is
                // missing (Mono) the tree's popup fails after the selection is reported.
                plotNode.EnsureVisible();
                var click = new MouseEventArgs(MouseButtons.Left, 1, plotNode.Bounds.X + 1, plotNode.Bounds.Y + 1, 0);
                Record.Exception(() => typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen.CommandDataTreeView, new object[] { click }));
                screen.DataDisplayControl.SelectedViewMode = DataDisplayControl.enumSelectedViewMode.DataGrid;
                Application.DoEvents();

                var dataset = screen.DataDisplayControl.Plot2D.Datasets[0];
                Assert.Equal(new[] { 0.1, 0.2, 0.3 }, dataset.X.Values);
                Assert.Equal(new[] { 1e-6, 2e-6, 3e-6 }, dataset.Y.Values);
                Assert.Equal(3, Find<DataGridView>(screen.DataDisplayControl).RowCount);
            });
        }
    }
}
