using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	///     A level bar: fills the part Level (0 to 100 percent) of its width from the left.
	/// </summary>
	public class VuMeter : Control
	{
		private int _level;

		public VuMeter()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			ForeColor = Color.LimeGreen;
		}

		/// <summary>
		/// Gets or sets the level in percent; values outside 0 to 100 are shown as 0 or 100.
		/// </summary>
		[Category("Behavior")]
		public int Level
		{
			get { return _level; }
			set
			{
				_level = value;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int percent = Math.Max(0, Math.Min(100, _level));
			int width = ClientSize.Width * percent / 100;
			using (Brush brush = new SolidBrush(ForeColor))
			{
				e.Graphics.FillRectangle(brush, 0, 0, width, ClientSize.Height);
			}
		}
	}
}
