/*
 * Modal property editor for a List<T> that lets the user edit a copy of the list in a dialog and
 * writes the changes back only when the dialog ends with OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace LanvaVan.Utils.ComponentModel
{
	public class GenericListEditor<T> : UITypeEditor
	{
		public GenericListEditor() : base() { }

		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context ) {
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value ) {
			// If the context, the provider or the editor service is missing, or the value is not a
			// List<T>, the base editor handles the value.
			if( context == null || provider == null )
				return base.EditValue( context, provider, value );

			IWindowsFormsEditorService windowsFormsEditorService =
				provider.GetService( typeof( IWindowsFormsEditorService ) ) as IWindowsFormsEditorService;

			if( windowsFormsEditorService == null )
				return base.EditValue( context, provider, value );

			List<T> list = value as List<T>;
			if( list == null )
				return base.EditValue( context, provider, value );

			List<T> sourceT = new List<T>( list );

			GenericListEditorForm<T> genericListEditorForm = new GenericListEditorForm<T>() { SourceT = sourceT };

			// On OK the original list is cleared and refilled from the copy, so the same instance
			// is kept. On any other result the list is left unchanged.
			if( genericListEditorForm.ShowDialog() == DialogResult.OK ) {
				list.Clear();
				list.AddRange( sourceT );
			}
			genericListEditorForm.Dispose();
			return list;
		}
	}
}
