using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using LanvaVan.Renteria.Forms;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// UITypeEditor for a property buffer container: shows its buffers and settings in a dialog.
	/// </summary>
	public class PropertyBufferContainerEditorHelper : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			HPropertyBufferContainer container = value as HPropertyBufferContainer;
			if (context == null || provider == null || container == null)
			{
				return base.EditValue(context, provider, value);
			}

			IWindowsFormsEditorService editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (editorService == null)
			{
				return base.EditValue(context, provider, value);
			}

			using (PropertyGridEditorDialog dialog = new PropertyGridEditorDialog(container, container.ToString()))
			{
				editorService.ShowDialog(dialog);
			}
			return value;
		}
	}
}
