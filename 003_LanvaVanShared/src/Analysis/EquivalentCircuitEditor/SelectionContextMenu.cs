/*
 * Builds the right-click menu for a selection on the drawing, offering Cut and Copy that forward
 * straight to the drawing.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    internal class SelectionContextMenu : ContextMenu
    {
        private readonly Drawing _drawing;

        public SelectionContextMenu(Drawing drawing)
        {
            _drawing = drawing;

            // InputGestureText only shows the shortcut label in the menu and does not bind the key
            // itself.
            var cut = new MenuItem { Header = "Cut", InputGestureText = "Ctrl+X" };
            cut.Click += (c, d) => _drawing.Cut();
            this.Items.Add(cut);

            var copy = new MenuItem { Header = "Copy", InputGestureText = "Ctrl+C" };
            copy.Click += (c, d) => _drawing.Copy();
            this.Items.Add(copy);
        }
    }
}
