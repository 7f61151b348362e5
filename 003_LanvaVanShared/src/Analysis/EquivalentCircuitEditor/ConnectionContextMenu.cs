/*
 * Builds the right-click menu for a multi-connection shape, with items that add or remove its
 * inputs and outputs. Each click handler asks the connection for the change, mirrors it in the
 * drawing's Shapes collection, then repaints. Removals call BeforeDelete on the returned shape
 * before it leaves Shapes.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    internal class ConnectionContextMenu : ContextMenu
    {
        private readonly Drawing _drawing;
        private readonly MultiConnection _connection;

        public ConnectionContextMenu(Drawing drawing, MultiConnection connection)
        {
            _drawing = drawing;
            _connection = connection;

            var addInput = new MenuItem { Header = "Add input" };
            addInput.Click += (c, d) =>
                                  {
                                      // The connection creates the new input shape, but it is
                                      // drawn only once it is also added to Shapes;
                                      // InvalidateVisual then forces the repaint.
                                      var input = _connection.AddInput();
                                      _drawing.Shapes.Add(input);
                                      _drawing.InvalidateVisual();
                                  };

            var removeInput = new MenuItem { Header = "Remove input" };
            removeInput.Click += (c, d) =>
                                     {
                                         var input = _connection.RemoveInput();
                                         // BeforeDelete runs while the removed shape is still in
                                         // Shapes, and only after that is it taken off the
                                         // drawing.
                                         input.BeforeDelete();
                                         _drawing.Shapes.Remove(input);
                                         _drawing.InvalidateVisual();
                                     };
            // Evaluated once, when the menu is built: a connection with 1 input gets a disabled
            // item and one with 2 gets an enabled one, so this menu never removes the last input.
            removeInput.IsEnabled = _connection.Inputs.Count > 1;

            var addOutput = new MenuItem { Header = "Add output" };
            addOutput.Click += (c, d) =>
                                   {
                                       var output = _connection.AddOutput();
                                       _drawing.Shapes.Add(output);
                                       _drawing.InvalidateVisual();
                                   };

            var removeOutput = new MenuItem { Header = "Remove output" };
            removeOutput.Click += (c, d) =>
                                      {
                                          var output = _connection.RemoveOutput();
                                          output.BeforeDelete();
                                          _drawing.Shapes.Remove(output);
                                          _drawing.InvalidateVisual();
                                      };
            // Same rule for outputs, checked against the output count at construction time.
            removeOutput.IsEnabled = _connection.Outputs.Count > 1;

            this.Items.Add(addInput);
            this.Items.Add(removeInput);
            this.Items.Add(new Separator());
            this.Items.Add(addOutput);
            this.Items.Add(removeOutput);
        }
    }
}
