using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// The row of OK and Cancel buttons at the bottom of the small dialogs.
	/// </summary>
	public static class DialogButtons
	{
		/// <summary>
		/// Adds the row to form, after the controls it already holds (so they fill the rest), and
		/// makes its buttons the form's accept and cancel buttons; more buttons stand to their right.
		/// </summary>
		public static void AddOkCancel(Form form, out Button okButton, out Button cancelButton, params Button[] more)
		{
			okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
			cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel buttons = new FlowLayoutPanel
			{
				Dock = DockStyle.Bottom,
				FlowDirection = FlowDirection.RightToLeft,
				AutoSize = true
			};
			buttons.Controls.AddRange(more);
			buttons.Controls.Add(cancelButton);
			buttons.Controls.Add(okButton);
			form.Controls.Add(buttons);
			form.AcceptButton = okButton;
			form.CancelButton = cancelButton;
		}
	}
}
