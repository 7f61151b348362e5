// Stand-in for Accordion of the RalraLio.UI.Controls library, which is not in the repository:
// an items control that shows each item under a header that expands or collapses it.
using System.Windows;
using System.Windows.Controls;

namespace RalraLio.UI.Controls
{
    /// <summary>
    /// A headered, collapsible items control. Each item is wrapped in an <see cref="AccordionItem"/>
    /// (an expander); an item that is already an AccordionItem is used as it is.
    /// </summary>
    public class Accordion : ItemsControl
    {
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is AccordionItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new AccordionItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            // The base puts the item in the header; an element can have one parent only, so it
            // moves into the content and the header stays empty.
            var accordionItem = (AccordionItem)element;
            if (accordionItem != item && item is UIElement)
            {
                accordionItem.ClearValue(HeaderedContentControl.HeaderProperty);
                accordionItem.Content = item;
            }
        }
    }

    /// <summary>
    /// One section of an <see cref="Accordion"/>: a header that expands or collapses its content.
    /// </summary>
    public class AccordionItem : Expander
    {
        public AccordionItem()
        {
            IsExpanded = true;
        }
    }
}
