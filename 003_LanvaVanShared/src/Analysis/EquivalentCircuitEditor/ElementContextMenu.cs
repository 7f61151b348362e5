/*
 * Context menu for one element, with a submenu to switch it to any ElementType and, when the
 * element allows it, a conversion to pseudo capacitance. Each action changes the element and then
 * invalidates the Drawing so the canvas is redrawn.
 */
namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
    using System.Windows.Controls;
    using System.ComponentModel;
    using System.Windows;

    internal class ElementContextMenu : ContextMenu
    {
        private readonly Drawing _drawing;
        private readonly Element _element;

        public ElementContextMenu(Drawing drawing, Element element)
        {
            _drawing = drawing;
            _element = element;

            MenuItem changeTypeMenuItem = new MenuItem
            {
                Header = "Change type to"
            };

            TypeConverter elementTypeConverter = TypeDescriptor.GetConverter(typeof(Element.ElementType));
            foreach (Element.ElementType type in System.Enum.GetValues(typeof(Element.ElementType)))
            {
                MenuItem item = new MenuItem
                {
                    Header = elementTypeConverter.ConvertToString(type),
                    Tag = type
                };
                item.Click += item_Click;
                changeTypeMenuItem.Items.Add(item);
            }
            this.Items.Add(changeTypeMenuItem);
            // Checked once, when the menu is built, so the item appears only if conversion was
            // possible at that moment.
            if (_element.CanConvertToCp())
            {
                MenuItem convertToCpseudo = new MenuItem
                {
                    Header = "Convert to pseudo capacitance"
                };
                convertToCpseudo.Click += ConvertToCpseudo;
                this.Items.Add(convertToCpseudo);
            }
        }

        private void item_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the ElementType chosen in the constructor.
            _element.ChangeType((Element.ElementType)((MenuItem)sender).Tag);       
            _drawing.InvalidateVisual();
        }

        private void ConvertToCpseudo(object sender, RoutedEventArgs e)
        {
            _element.ConvertToCp();
            _drawing.InvalidateVisual();
        }
    }
}
