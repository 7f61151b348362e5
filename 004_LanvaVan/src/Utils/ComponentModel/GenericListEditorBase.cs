/*
 * Abstract modal property editor for any IList that passes its Types list to the editing dialog.
 * Subclasses add entries to Types, and only the constructor can replace the list itself.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace LanvaVan.Utils.ComponentModel
{
	public abstract class GenericListEditorBase : UITypeEditor
	{
		List<Type> _types;

		protected GenericListEditorBase() : base() {
			Types = new List<Type>();
		}

		public List<Type> Types {
			get { return _types; }
			private set { _types = value; }
		}

		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context ) {
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value ) {
			if( context == null || provider == null )
				return base.EditValue( context, provider, value );

			IWindowsFormsEditorService windowsFormsEditorService =
				provider.GetService( typeof( IWindowsFormsEditorService ) ) as IWindowsFormsEditorService;
			
			if( windowsFormsEditorService == null )
				return base.EditValue( context, provider, value );

			// A value that is not an IList, or a missing context, provider or editor service, is
			// left to the base editor.
			IList list = value as IList;
			if( list == null )
				return base.EditValue( context, provider, value );

			GenericListEditorForm genericListEditorForm = new GenericListEditorForm( Types );

			// The items are copied into a separate list so that a cancelled dialog leaves the
			// original untouched.
			List<object> source = new List<object>();
			foreach( object obj in list ) {
				source.Add( obj );
			}
			genericListEditorForm.Source = source;

			if( genericListEditorForm.ShowDialog() == DialogResult.OK ) {
				// On OK the original list is emptied and refilled in the edited order, and the
				// same instance is returned to the caller.
				list.Clear();
				foreach( object obj in source ) {
					list.Add( obj );
				}
			}
			// Note that we are responsible for cleaning up the collection form since we created it,
			// instead of it being passed in as a parameter.
			genericListEditorForm.Dispose();

			return list;
		}
	}
}
