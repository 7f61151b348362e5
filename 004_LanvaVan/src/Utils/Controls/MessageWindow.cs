using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// A window that shows a message with an OK button; it can close itself after TimeOut seconds.
	/// </summary>
	public class MessageWindow : FormThread
	{
		private readonly TextBox _messageBox;

		public MessageWindow()
		{
			ClientSize = new Size(400, 200);
			_messageBox = new TextBox
			{
				Multiline = true,
				ReadOnly = true,
				BorderStyle = BorderStyle.None,
				ScrollBars = ScrollBars.Vertical,
				Dock = DockStyle.Fill,
				BackColor = SystemColors.Control,
				TabStop = false
			};
			Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
			// Shown modeless, the window is not closed by the button's DialogResult alone.
			okButton.Click += (sender, e) => Close();
			FlowLayoutPanel buttons = new FlowLayoutPanel
			{
				Dock = DockStyle.Bottom,
				FlowDirection = FlowDirection.RightToLeft,
				AutoSize = true
			};
			buttons.Controls.Add(okButton);
			Controls.Add(_messageBox);
			Controls.Add(buttons);
			AcceptButton = okButton;
			CancelButton = okButton;
		}

		public string MessageText
		{
			get { return _messageBox.Text; }
			set { _messageBox.Text = value; }
		}
	}
}
