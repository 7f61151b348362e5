using System;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// Base of the message and input windows: a fixed dialog that closes itself after TimeOut
	/// seconds when TimeOut is set.
	/// </summary>
	public class FormThread : Form
	{
		private readonly Timer _timer = new Timer();

		public FormThread()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			_timer.Tick += (sender, e) =>
			{
				_timer.Stop();
				Close();
			};
		}

		/// <summary>
		/// Gets or sets the seconds after which the window closes by itself (0: it stays open).
		/// </summary>
		public int TimeOut { get; set; }

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (TimeOut > 0)
			{
				_timer.Interval = TimeOut * 1000;
				_timer.Start();
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			_timer.Stop();
			base.OnFormClosed(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_timer.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
