using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// A window that asks for one line of text, with OK and Cancel; it can close itself after
	/// TimeOut seconds (as a cancel).
	/// </summary>
	public class InputBox : FormThread
	{
		private readonly Label _messageLabel;
		private readonly TextBox _inputTextBox;

		public InputBox()
		{
			ClientSize = new Size(400, 140);
			_messageLabel = new Label { Dock = DockStyle.Fill, Padding = new Padding(6) };
			_inputTextBox = new TextBox { Dock = DockStyle.Bottom };
			Controls.Add(_messageLabel);
			Controls.Add(_inputTextBox);
			DialogButtons.AddOkCancel(this, out Button okButton, out Button cancelButton);
			// Shown modeless, the box is not closed by a button's DialogResult alone; the result is
			// set before Click, so the closing handlers read it.
			okButton.Click += (sender, e) => Close();
			cancelButton.Click += (sender, e) => Close();
		}

		/// <param name="message">The question shown above the text box.</param>
		/// <param name="inputText">The text the box starts with.</param>
		/// <param name="caption">The window title.</param>
		public InputBox(string message, string inputText, string caption)
			: this()
		{
			Message = message;
			InputText = inputText;
			Text = caption;
		}

		public string Message
		{
			get { return _messageLabel.Text; }
			set { _messageLabel.Text = value; }
		}

		public string InputText
		{
			get { return _inputTextBox.Text; }
			set { _inputTextBox.Text = value; }
		}
	}
}
