using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using LanvaVan.Renteria;

namespace LanvaVan.Shared.Commands
{
	/// <summary>
	/// Editor that shows a list of signals.
	/// </summary>
	internal class SystemSignalTypeEditor : System.Drawing.Design.UITypeEditor
	{
		/// <summary>
		/// See base implementation.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// Edits the value of the specified object using the editor style indicated
		/// by the <see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle"></see> method.
		/// </summary>
		/// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that can be used to gain addtional context information.</param>
		/// <param name="provider">An <see cref="T:System.IServiceProvider"></see> that this editor can use to obtain services.</param>
		/// <param name="value">The object to edit.</param>
		/// <returns>
		/// The new value of the object. If the value of the object has not changed,
		/// this should return the same object it was passed.
		/// </returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Without the editor service, such as outside a property grid, the base behavior is
			// used.
			IWindowsFormsEditorService service = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (service != null)
			{
				SystemSignalTypeConverter converter = new SystemSignalTypeConverter();
				ListBox box = new ListBox();
				box.BorderStyle = BorderStyle.None;
				// The list is built from the main electrochemical interface's instrument, which
				// may differ from the default instrument.
				Instrument instrument = TheRenteria.GetInstrument(TheRenteria.DefaultInstance.GetMainElectrochemicalInterface());

				foreach (SystemSignal signal in Enum.GetValues(typeof(SystemSignal)))
				{
					// Only signals this hardware provides and that are not on the excluded
					// visibility list are offered.
					if (instrument.Signals.CalcProperties.Contains(signal) && !Signals.ExcludedVisibleList().Contains(signal.ToString()))
					{
						box.Items.Add(converter.ConvertToString(signal));
					}
				}

				// Resize the listbox to the number of properties
				box.Height = box.Items.Count * box.ItemHeight;

				// Choosing an item closes the drop-down at once, so a single click commits the
				// choice.
				box.SelectedIndexChanged += delegate
				{
					service.CloseDropDown();
				};

				service.DropDownControl(box);
				if (box.SelectedItem == null)
				{
					// Closing without a selection returns the original value unchanged.
					return value;
				}
				return converter.ConvertFromString((string)box.SelectedItem);
			}

			return base.EditValue(context, provider, value);
		}
	}
}
