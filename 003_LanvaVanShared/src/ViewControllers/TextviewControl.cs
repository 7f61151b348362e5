/*
 * Wraps a WinForms control as an IViewtext text view. Reads come straight from the control; writes
 * go through Threadsafe.SetControlText and then raise TextChanged.
 */
using System;
using System.Windows.Forms;

using LanvaVan.Utils.Controls;

namespace LanvaVan.Shared.ViewControllers
{
	/// <summary>
	/// Ein Control, was dem Anwender als Textanzeiger dient.
	/// </summary>
	public class TextviewControl : IViewtext
	{
		readonly Control _control;
		public event EventHandler TextChanged;

		public TextviewControl(Control control)
		{
			_control = control;
		}

		public string Text
		{
			get
			{
				return _control.Text;
			}

			set
			{
				Threadsafe.SetControlText(_control, value);
				// TextChanged is raised on each assignment, even when the text stays the same.
				if (TextChanged != null)
				{
					TextChanged(this, EventArgs.Empty);
				}
			}
		}
	}
}
