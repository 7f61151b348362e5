/*
 * Context menu for empty canvas space, offering to add an element of any type, to add a serial or
 * parallel connection, or to paste, each placed at the clicked point. Each menu item carries its
 * enum value in Tag, and the shared click handlers read that value back and forward the request to
 * the Drawing.
 */
namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    using System.Windows.Controls;
    using System.ComponentModel;
    using System.Windows;

    internal class DrawingContextMenu : ContextMenu
    {
        private readonly Drawing _drawing;
        private readonly Point _point;

        public DrawingContextMenu(Drawing drawing, Point point)
        {
            _drawing = drawing;
            _point = point;

            MenuItem addElementMenuItem = new MenuItem
            {
                Header = "Add element"
            };

            // One sub-item per ElementType value, labelled through the enum's TypeConverter, with
            // the value itself stored in Tag for the handler.
            TypeConverter elementTypeConverter = TypeDescriptor.GetConverter(typeof(Element.ElementType));
            foreach (Element.ElementType type in System.Enum.GetValues(typeof(Element.ElementType)))
            {
                MenuItem item = new MenuItem
                {
                    Header = elementTypeConverter.ConvertToString(type),
                    Tag = type
                };
                item.Click += elementItem_Click;
                addElementMenuItem.Items.Add(item);
            }
            this.Items.Add(addElementMenuItem);

            // This parent item has the Multi tag but no Click handler, so only the three sub-items
            // below add connections.
            MenuItem addConnectionMenuItem = new MenuItem
            {
                Header = "Add connection",
                Tag = Connection.ConnectionType.Multi
            };

            MenuItem connectionItem = new MenuItem
            {
                Header = "Serial",
                Tag = Connection.ConnectionType.Serial
            };
            connectionItem.Click += connectionItem_Click;
            addConnectionMenuItem.Items.Add(connectionItem);

            connectionItem = new MenuItem
            {
                Header = "Parallel split",
                Tag = Connection.ConnectionType.ParallelSplit
            };
            connectionItem.Click += connectionItem_Click;
            addConnectionMenuItem.Items.Add(connectionItem);

            connectionItem = new MenuItem
            {
                Header = "Parallel join",
                Tag = Connection.ConnectionType.ParallelJoin
            };
            connectionItem.Click += connectionItem_Click;
            addConnectionMenuItem.Items.Add(connectionItem);

            this.Items.Add(addConnectionMenuItem);

            this.Items.Add(new Separator());

            // The enabled state is read once, when the menu is built; the paste lands at the
            // clicked point.
            MenuItem pasteMenuItem = new MenuItem
            {
                Header = "Paste",
                InputGestureText = "Ctrl+V",
                IsEnabled = _drawing.IsClipboardFilled
            };
            pasteMenuItem.Click += (c, d) => _drawing.Paste(_point);
            this.Items.Add(pasteMenuItem);
        }

        /// <summary>
        /// Tag holds an ElementType set in the constructor; the cast fails for any other sender.
        /// </summary>
        private void elementItem_Click(object sender, RoutedEventArgs e)
        {
            _drawing.AddElement((Element.ElementType)((MenuItem)sender).Tag, _point);
        }

        private void connectionItem_Click(object sender, RoutedEventArgs e)
        {
            // Passes the clicked point on so the new connection's first input sits there, as laid
            // out by CreateMultiAt.
            _drawing.AddConnection((Connection.ConnectionType)((MenuItem)sender).Tag, _point);
        }
    }
}
