using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// Dialog that edits a text of several lines, read and written either as one string or as
	/// its lines.
	/// </summary>
	public class StringCollectionDialog : Form
	{
		private readonly Label _promptLabel;
		private readonly TextBox _textBox;

		public StringCollectionDialog()
		{
			ClientSize = new Size(400, 300);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = false;
			_promptLabel = new Label { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(3) };
			_textBox = new TextBox
			{
				Dock = DockStyle.Fill,
				Multiline = true,
				AcceptsReturn = true,
				ScrollBars = ScrollBars.Both,
				WordWrap = false
			};
			Controls.Add(_textBox);
			Controls.Add(_promptLabel);
			DialogButtons.AddOkCancel(this, out _, out _);
			// Enter starts a new line in the text; it does not close the dialog.
			AcceptButton = null;
		}

		/// <summary>
		/// Gets or sets the text shown above the edit box.
		/// </summary>
		public string Prompt
		{
			get { return _promptLabel.Text; }
			set { _promptLabel.Text = value; }
		}

		/// <summary>
		/// Gets or sets the whole text, its lines separated by new lines.
		/// </summary>
		public string TextString
		{
			get { return _textBox.Text; }
			set { _textBox.Text = value; }
		}

		/// <summary>
		/// Gets or sets the text as its lines.
		/// </summary>
		public string[] TextStringArray
		{
			get { return _textBox.Lines; }
			set { _textBox.Lines = value ?? new string[0]; }
		}
	}
}
