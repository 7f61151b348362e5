using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// A group box whose caption is a check box; the controls in the box are enabled only while
	/// it is checked.
	/// </summary>
	public class CheckedGroupBox : GroupBox
	{
		private readonly CheckBox _checkBox;

		public CheckedGroupBox()
		{
			_checkBox = new CheckBox { AutoSize = true, Location = new Point(8, 0), Checked = true };
			_checkBox.CheckedChanged += (sender, e) =>
			{
				EnableContents();
				OnCheckedChanged(e);
			};
			Controls.Add(_checkBox);
		}

		/// <summary>
		/// Raised when the caption check box is checked or cleared.
		/// </summary>
		public event EventHandler CheckedChanged;

		[Category("Behavior")]
		[DefaultValue(true)]
		public bool Checked
		{
			get { return _checkBox.Checked; }
			set { _checkBox.Checked = value; }
		}

		/// <summary>
		/// Gets or sets the caption, shown by the check box.
		/// </summary>
		public override string Text
		{
			get { return _checkBox == null ? base.Text : _checkBox.Text; }
			set
			{
				if (_checkBox != null)
				{
					_checkBox.Text = value;
				}
			}
		}

		protected virtual void OnCheckedChanged(EventArgs e)
		{
			if (CheckedChanged != null)
			{
				CheckedChanged(this, e);
			}
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			if (e.Control != _checkBox)
			{
				e.Control.Enabled = Checked;
			}
		}

		private void EnableContents()
		{
			foreach (Control control in Controls)
			{
				if (control != _checkBox)
				{
					control.Enabled = Checked;
				}
			}
		}
	}
}
