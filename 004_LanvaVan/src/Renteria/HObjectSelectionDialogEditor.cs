using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Property grid editor for a reference to a host object (a property, a module, ...): lists the
	/// objects of the property's type registered with the instrument and returns the one picked.
	/// </summary>
	public class HObjectSelectionDialogEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (service == null || context == null || context.PropertyDescriptor == null)
			{
				return base.EditValue(context, provider, value);
			}

			Type propertyType = context.PropertyDescriptor.PropertyType;
			HEIObjectBase current = value as HEIObjectBase;
			TheRenteria renteria = (current != null ? TheRenteria.FindInstance(current) : null) ?? TheRenteria.DefaultInstance;

			ListBox listBox = new ListBox();
			listBox.BorderStyle = BorderStyle.None;
			foreach (HEIObjectBase registered in renteria.RegisterTable.Values)
			{
				if (propertyType.IsInstanceOfType(registered))
				{
					listBox.Items.Add(registered);
				}
			}
			if (value != null && listBox.Items.Contains(value))
			{
				listBox.SelectedItem = value;
			}
			// A click picks the object and closes the drop-down.
			listBox.Click += delegate { service.CloseDropDown(); };
			service.DropDownControl(listBox);

			return listBox.SelectedItem ?? value;
		}
	}
}
