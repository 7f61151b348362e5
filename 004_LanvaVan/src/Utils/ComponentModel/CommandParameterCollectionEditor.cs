/*
 * Collection editor whose new items are always CommandParameter instances, whatever collection
 * type the editor is built for.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Utils.ComponentModel
{
	public class CommandParameterCollectionEditor : CollectionEditor
	{
		readonly Type[] _types;

		public CommandParameterCollectionEditor(Type type) : base( type ) {
			_types = new Type[] { typeof( CommandParameter ) };
		}

		protected override Type[] CreateNewItemTypes() {
			return _types;
		}
	}
}
