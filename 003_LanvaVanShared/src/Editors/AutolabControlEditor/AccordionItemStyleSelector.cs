/*
 * Picks MultiStyle for a container whose owning ItemsControl holds more than one item, and
 * SingleStyle when it holds one item or none.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanvaVan.Shared.Editors.AutolabControlEditor
{
	internal class AccordionItemStyleSelector : StyleSelector
	{
		public Style SingleStyle { get; set; }
		public Style MultiStyle { get; set; }

		public override Style SelectStyle( object item, DependencyObject container )
		{
			var accordionItem = ItemsControl.ItemsControlFromItemContainer( container );

			if( accordionItem.Items.Count > 1 )
			{
				return this.MultiStyle;
			}

			return this.SingleStyle;
		}
	}
}
