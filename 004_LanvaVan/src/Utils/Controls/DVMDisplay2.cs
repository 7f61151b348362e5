/*
 * Shows a signed number on a seven-segment-style display built from a minus position, four digit
 * positions and three decimal-point LEDs, each hosted in its own docked panel. Setting Value
 * rounds the magnitude, picks a multiplier of 1000, 100, 10 or 1 that scales it to a four-digit
 * integer, lights the matching point, and splits that integer across the digits. With AutoActivate
 * on, a mouse wheel over a digit adds or subtracts that digit's place value back through the Value
 * setter. RedrawDVM divides the width among the panels on resize and after spacing, size or weight
 * changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{

	[ToolboxBitmap(typeof(DVMDisplay2), "Icons.DVMDisplay.ico")]
	public class DVMDisplay2 : UserControl
	{
		private int _charspace;
		private Panel panel1;
		private DVMDigit dvmDigit1;
		private DVMDigit dvmDigit2;
		private DVMDigit dvmDigit3;
		private DVMDigit dvmDigit4;
		private DVMDigit _dvmLedMinus;
		private DVMLed _dvmLedPoint1;
		private DVMLed _dvmLedPoint2;
		private DVMLed _dvmLedPoint3;
		private double _value;
		/// <summary>
		/// Scale factor from the last Value set; the wheel handlers divide by it to get each
		/// digit's step.
		/// </summary>
		private int _multiplier;
		private bool _autoactivate;
		private Panel panelPoint2;
		private Panel panelPoint1;
		private Panel panelPoint3;
		private Panel panelDigit3;
		private Panel panelDigit2;
		private Panel panelDigit1;
		private Panel panelDigit4;
		private Panel panelMinus;
		private readonly System.ComponentModel.Container components;
		private Color _activatedcolor = SystemColors.ActiveCaption;
		private bool _showInactiveLedSegments = true;

		#region Constructor

		/// <summary>
		/// CharacterSpacing triggers a first RedrawDVM, and _multiplier starts at 1, so wheel steps
		/// before any Value is set are 1000, 100, 10 and 1.
		/// </summary>
		public DVMDisplay2()
		{
			InitializeComponent();
			this.CharacterSpacing = 4;
			this.AutoActivate = false;
			_multiplier = 1;
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.panel1 = new Panel();
			this.panelDigit3 = new Panel();
			this.dvmDigit3 = new DVMDigit();
			this.panelPoint2 = new Panel();
			this._dvmLedPoint2 = new DVMLed();
			this.panelDigit2 = new Panel();
			this.dvmDigit2 = new DVMDigit();
			this.panelPoint1 = new Panel();
			this._dvmLedPoint1 = new DVMLed();
			this.panelDigit1 = new Panel();
			this.dvmDigit1 = new DVMDigit();
			this.panelPoint3 = new Panel();
			this._dvmLedPoint3 = new DVMLed();
			this.panelDigit4 = new Panel();
			this.dvmDigit4 = new DVMDigit();
			this.panelMinus = new Panel();
			this._dvmLedMinus = new DVMDigit();
			this.panel1.SuspendLayout();
			this.panelDigit3.SuspendLayout();
			this.panelPoint2.SuspendLayout();
			this.panelDigit2.SuspendLayout();
			this.panelPoint1.SuspendLayout();
			this.panelDigit1.SuspendLayout();
			this.panelPoint3.SuspendLayout();
			this.panelDigit4.SuspendLayout();
			this.panelMinus.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.panelDigit4);
			this.panel1.Controls.Add(this.panelPoint3);
			this.panel1.Controls.Add(this.panelDigit3);
			this.panel1.Controls.Add(this.panelPoint2);
			this.panel1.Controls.Add(this.panelDigit2);
			this.panel1.Controls.Add(this.panelPoint1);
			this.panel1.Controls.Add(this.panelDigit1);
			this.panel1.Controls.Add(this.panelMinus);
			this.panel1.Location = new Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(445, 86);
			this.panel1.TabIndex = 0;
			this.panel1.Padding = new Padding(1, 5, 1, 5);
			// 
			// panelDigit3
			// 
			this.panelDigit3.Controls.Add(this.dvmDigit3);
			this.panelDigit3.Dock = DockStyle.Left;
			this.panelDigit3.Location = new Point(360, 0);
			this.panelDigit3.Name = "panelDigit3";
			this.panelDigit3.Size = new Size(82, 86);
			this.panelDigit3.TabIndex = 5;
			// 
			// dvmDigit3
			// 
			this.dvmDigit3.ActivatedColor = SystemColors.ActiveCaption;
			this.dvmDigit3.Dock = DockStyle.Fill;
			this.dvmDigit3.LedSpace = 2;
			this.dvmDigit3.LedWidth = 10;
			this.dvmDigit3.Location = new Point(0, 0);
			this.dvmDigit3.Name = "dvmDigit3";
			this.dvmDigit3.Padding = new Padding(1);
			this.dvmDigit3.ShowInactiveLedSegments = true;
			this.dvmDigit3.Size = new Size(82, 86);
			this.dvmDigit3.TabIndex = 0;
			this.dvmDigit3.Value = -1;
			this.dvmDigit3.MouseWheel += new MouseEventHandler(this.dvmDigit3_MouseWheel);
			this.dvmDigit3.MouseEnter += new EventHandler(this.dvmDigit_MouseEnter);
			this.dvmDigit3.MouseLeave += new EventHandler(this.dvmDigit_MouseLeave);
			// 
			// panelPoint2
			// 
			this.panelPoint2.Controls.Add(this._dvmLedPoint2);
			this.panelPoint2.Dock = DockStyle.Left;
			this.panelPoint2.Location = new Point(350, 0);
			this.panelPoint2.Name = "panelPoint2";
			this.panelPoint2.Size = new Size(10, 86);
			this.panelPoint2.TabIndex = 8;
			// 
			// _dvmLedPoint2
			// 
			this._dvmLedPoint2.ActivatedColor = Color.Empty;
			this._dvmLedPoint2.Active = false;
			this._dvmLedPoint2.Dock = DockStyle.Bottom;
			this._dvmLedPoint2.LedType = DVMLedType.Point;
			this._dvmLedPoint2.Location = new Point(0, 78);
			this._dvmLedPoint2.Name = "_dvmLedPoint2";
			this._dvmLedPoint2.Padding = new Padding(1, 0, 0, 1);
			this._dvmLedPoint2.ShowInactiveLedSegments = true;
			this._dvmLedPoint2.Size = new Size(10, 10);
			this._dvmLedPoint2.TabIndex = 3;
			// 
			// panelDigit2
			// 
			this.panelDigit2.Controls.Add(this.dvmDigit2);
			this.panelDigit2.Dock = DockStyle.Left;
			this.panelDigit2.Location = new Point(266, 0);
			this.panelDigit2.Name = "panelDigit2";
			this.panelDigit2.Size = new Size(84, 86);
			this.panelDigit2.TabIndex = 5;
			// 
			// dvmDigit2
			// 
			this.dvmDigit2.ActivatedColor = SystemColors.ActiveCaption;
			this.dvmDigit2.Dock = DockStyle.Fill;
			this.dvmDigit2.LedSpace = 2;
			this.dvmDigit2.LedWidth = 10;
			this.dvmDigit2.Location = new Point(0, 0);
			this.dvmDigit2.Name = "dvmDigit2";
			this.dvmDigit2.Padding = new Padding(1);
			this.dvmDigit2.ShowInactiveLedSegments = true;
			this.dvmDigit2.Size = new Size(84, 86);
			this.dvmDigit2.TabIndex = 0;
			this.dvmDigit2.Value = -1;
			this.dvmDigit2.MouseWheel += new MouseEventHandler(this.dvmDigit2_MouseWheel);
			this.dvmDigit2.MouseEnter += new EventHandler(this.dvmDigit_MouseEnter);
			this.dvmDigit2.MouseLeave += new EventHandler(this.dvmDigit_MouseLeave);
			// 
			// panelPoint1
			// 
			this.panelPoint1.Controls.Add(this._dvmLedPoint1);
			this.panelPoint1.Dock = DockStyle.Left;
			this.panelPoint1.Location = new Point(256, 0);
			this.panelPoint1.Name = "panelPoint1";
			this.panelPoint1.Size = new Size(10, 86);
			this.panelPoint1.TabIndex = 7;
			// 
			// _dvmLedPoint1
			// 
			this._dvmLedPoint1.ActivatedColor = Color.Empty;
			this._dvmLedPoint1.Active = false;
			this._dvmLedPoint1.Dock = DockStyle.Bottom;
			this._dvmLedPoint1.LedType = DVMLedType.Point;
			this._dvmLedPoint1.Location = new Point(0, 78);
			this._dvmLedPoint1.Name = "_dvmLedPoint1";
			this._dvmLedPoint1.Padding = new Padding(1, 0, 0, 1);
			this._dvmLedPoint1.ShowInactiveLedSegments = true;
			this._dvmLedPoint1.Size = new Size(10, 10);
			this._dvmLedPoint1.TabIndex = 2;
			// 
			// panelDigit1
			// 
			this.panelDigit1.Controls.Add(this.dvmDigit1);
			this.panelDigit1.Dock = DockStyle.Left;
			this.panelDigit1.Location = new Point(178, 0);
			this.panelDigit1.Name = "panelDigit1";
			this.panelDigit1.Size = new Size(78, 86);
			this.panelDigit1.TabIndex = 5;
			// 
			// dvmDigit1
			// 
			this.dvmDigit1.ActivatedColor = SystemColors.ActiveCaption;
			this.dvmDigit1.Dock = DockStyle.Fill;
			this.dvmDigit1.LedSpace = 2;
			this.dvmDigit1.LedWidth = 10;
			this.dvmDigit1.Location = new Point(0, 0);
			this.dvmDigit1.Name = "dvmDigit1";
			this.dvmDigit1.Padding = new Padding(1);
			this.dvmDigit1.ShowInactiveLedSegments = true;
			this.dvmDigit1.Size = new Size(78, 86);
			this.dvmDigit1.TabIndex = 0;
			this.dvmDigit1.Value = -1;
			this.dvmDigit1.MouseWheel += new MouseEventHandler(this.dvmDigit1_MouseWheel);
			this.dvmDigit1.MouseEnter += new EventHandler(this.dvmDigit_MouseEnter);
			this.dvmDigit1.MouseLeave += new EventHandler(this.dvmDigit_MouseLeave);
			// 
			// panelPoint3
			// 
			this.panelPoint3.Controls.Add(this._dvmLedPoint3);
			this.panelPoint3.Dock = DockStyle.Left;
			this.panelPoint3.Location = new Point(168, 0);
			this.panelPoint3.Name = "panelPoint3";
			this.panelPoint3.Size = new Size(10, 86);
			this.panelPoint3.TabIndex = 6;
			// 
			// _dvmLedPoint3
			// 
			this._dvmLedPoint3.ActivatedColor = Color.Empty;
			this._dvmLedPoint3.Active = false;
			this._dvmLedPoint3.Dock = DockStyle.Bottom;
			this._dvmLedPoint3.LedType = DVMLedType.Point;
			this._dvmLedPoint3.Location = new Point(0, 78);
			this._dvmLedPoint3.Name = "_dvmLedPoint3";
			this._dvmLedPoint3.Padding = new Padding(1, 0, 0, 1);
			this._dvmLedPoint3.ShowInactiveLedSegments = true;
			this._dvmLedPoint3.Size = new Size(10, 10);
			this._dvmLedPoint3.TabIndex = 3;
			// 
			// panelDigit4
			// 
			this.panelDigit4.Controls.Add(this.dvmDigit4);
			this.panelDigit4.Dock = DockStyle.Left;
			this.panelDigit4.Location = new Point(84, 0);
			this.panelDigit4.Name = "panelDigit4";
			this.panelDigit4.Size = new Size(84, 86);
			this.panelDigit4.TabIndex = 5;
			// 
			// dvmDigit4
			// 
			this.dvmDigit4.ActivatedColor = SystemColors.ActiveCaption;
			this.dvmDigit4.Dock = DockStyle.Fill;
			this.dvmDigit4.LedSpace = 2;
			this.dvmDigit4.LedWidth = 10;
			this.dvmDigit4.Location = new Point(0, 0);
			this.dvmDigit4.Name = "dvmDigit4";
			this.dvmDigit4.Padding = new Padding(1);
			this.dvmDigit4.ShowInactiveLedSegments = true;
			this.dvmDigit4.Size = new Size(84, 86);
			this.dvmDigit4.TabIndex = 0;
			this.dvmDigit4.Value = -1;
			this.dvmDigit4.MouseWheel += new MouseEventHandler(this.dvmDigit4_MouseWheel);
			this.dvmDigit4.MouseEnter += new EventHandler(this.dvmDigit_MouseEnter);
			this.dvmDigit4.MouseLeave += new EventHandler(this.dvmDigit_MouseLeave);
			// 
			// panelMinus
			// 
			this.panelMinus.Controls.Add(this._dvmLedMinus);
			this.panelMinus.Dock = DockStyle.Left;
			this.panelMinus.Location = new Point(0, 0);
			this.panelMinus.Name = "panelMinus";
			this.panelMinus.Size = new Size(84, 86);
			this.panelMinus.TabIndex = 4;
			// 
			// _dvmLedMinus
			// 
			this._dvmLedMinus.ActivatedColor = SystemColors.ActiveCaption;
			this._dvmLedMinus.Dock = DockStyle.Fill;
			this._dvmLedMinus.LedSpace = 2;
			this._dvmLedMinus.LedWidth = 10;
			this._dvmLedMinus.Location = new Point(3, 41);
			this._dvmLedMinus.Name = "_dvmLedMinus";
			this._dvmLedMinus.Padding = new Padding(1);
			this._dvmLedMinus.ShowInactiveLedSegments = true;
			this._dvmLedMinus.Size = new Size(75, 7);
			this._dvmLedMinus.TabIndex = 1;
			this._dvmLedMinus.Value = 16;
			// 
			// DVMDisplay2
			// 
			this.Controls.Add(this.panel1);
			this.Name = "DVMDisplay2";
			this.Size = new Size(445, 86);
			this.panel1.ResumeLayout(false);
			this.panelDigit3.ResumeLayout(false);
			this.panelPoint2.ResumeLayout(false);
			this.panelDigit2.ResumeLayout(false);
			this.panelPoint1.ResumeLayout(false);
			this.panelDigit1.ResumeLayout(false);
			this.panelPoint3.ResumeLayout(false);
			this.panelDigit4.ResumeLayout(false);
			this.panelMinus.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#region Appearance

		[Category("Appearance"),
		DefaultValue(typeof(Color), "ActiveCaption")]
		public Color ActivatedLedColor
		{
			get { return _activatedcolor; }
			set
			{
				// The point LEDs start with Color.Empty from InitializeComponent and only get a
				// color once this setter runs.
				_activatedcolor = value;
				_dvmLedPoint1.ActivatedColor = value;
				_dvmLedPoint2.ActivatedColor = value;
				_dvmLedPoint3.ActivatedColor = value;
				_dvmLedMinus.ActivatedColor = value;
				dvmDigit1.ActivatedColor = value;
				dvmDigit2.ActivatedColor = value;
				dvmDigit3.ActivatedColor = value;
				dvmDigit4.ActivatedColor = value;
			}
		}

		public bool ShowInactiveLedSegments
		{
			get { return _showInactiveLedSegments; }
			set
			{
				_showInactiveLedSegments = value;
				dvmDigit1.ShowInactiveLedSegments = value;
				dvmDigit2.ShowInactiveLedSegments = value;
				dvmDigit3.ShowInactiveLedSegments = value;
				dvmDigit4.ShowInactiveLedSegments = value;
				_dvmLedMinus.ShowInactiveLedSegments = value;
				_dvmLedPoint1.ShowInactiveLedSegments = value;
				_dvmLedPoint2.ShowInactiveLedSegments = value;
				_dvmLedPoint3.ShowInactiveLedSegments = value;
			}
		}

		[Category("Appearance")]
		public int CharacterSpacing
		{
			get { return _charspace; }
			set
			{
				_charspace = value;
				RedrawDVM();
			}
		}

		[Category("Appearance")]
		public Size CharacterSize
		{
			get { return dvmDigit1.Size; }
			set
			{
				_dvmLedMinus.Size = value;
				dvmDigit1.Size = value;
				dvmDigit2.Size = value;
				dvmDigit3.Size = value;
				dvmDigit4.Size = value;
				RedrawDVM();
			}
		}

		[Category("Appearance")]
		public int CharacterWeight
		{
			get { return dvmDigit1.LedWidth; }
			set
			{
				// Point LEDs become squares of the weight, and the point panels take the same
				// width, which RedrawDVM subtracts before sizing the digits.
				_dvmLedPoint1.Size = new Size(value, value);
				_dvmLedPoint2.Size = new Size(value, value);
				_dvmLedPoint3.Size = new Size(value, value);
				_dvmLedMinus.LedWidth = value;
				dvmDigit1.LedWidth = value;
				dvmDigit2.LedWidth = value;
				dvmDigit3.LedWidth = value;
				dvmDigit4.LedWidth = value;
				panelPoint1.Width = value;
				panelPoint2.Width = value;
				panelPoint3.Width = value;
				RedrawDVM();
			}
		}
		#endregion

		[Category("Appearance")]
		public double Value
		{
			get { return _value; }
			set
			{
				// Only this rounded copy drives the digits; _value keeps the caller's unrounded
				// number, so the getter returns it unchanged.
				double absValue = Math.Abs( value );			
				if (!Double.IsNaN(value))
				{
					if (absValue < 1)
						absValue = Math.Round(absValue, 3);
					else 
						absValue = Round.RoundSignificant(absValue, 4);
				}
	
				_value = value;

				// A NaN or the -99999 value switches every position off with -1, the same value
				// SetAll_LEDS uses for off.
				if (Double.IsNaN(value) || value == -99999)
				{
					dvmDigit1.Value = -1;
					dvmDigit2.Value = -1;
					dvmDigit3.Value = -1;
					dvmDigit4.Value = -1;

					_dvmLedPoint1.Active = false;
					_dvmLedPoint2.Active = false;
					_dvmLedPoint3.Active = false;
					_dvmLedMinus.Value = -1;
					return;
				}

				// A magnitude that cannot fit in four digits shows a fixed pattern in place of
				// digits, with no point or minus lit.
				if (absValue > 9999.9)
				{
					dvmDigit1.Value = -1;
					dvmDigit2.Value = 14;
					dvmDigit3.Value = 27;
					dvmDigit4.Value = 27;

					_dvmLedPoint1.Active = false;
					_dvmLedPoint2.Active = false;
					_dvmLedPoint3.Active = false;
					_dvmLedMinus.Value = -1;
					return;
				}

				if (Math.Sign(_value) < 0 )
					_dvmLedMinus.Value = -2;
				else
					_dvmLedMinus.Value = -1;

				// The multiplier is the largest that keeps the scaled value below 10000; for
				// example, -0.1234 rounds to 0.123, takes multiplier 1000, lights the minus and
				// point1, and gives val 123 and digits 0, 1, 2, 3.
				if (absValue < 10)
				{
					_multiplier = 1000;
				}
				else if (absValue < 100)
				{
					_multiplier = 100;
				}
				else if (absValue < 1000)
				{
					_multiplier = 10;
				}
				else
				{
					_multiplier = 1;
				}

				// Exactly one point lights for multipliers 1000, 100 and 10; with 1 none does.
				_dvmLedPoint1.Active = _multiplier == 1000;
				_dvmLedPoint2.Active = _multiplier == 100;
				_dvmLedPoint3.Active = _multiplier == 10;

				// Convert.ToInt32 rounds to the nearest integer, so scaling float error such as
				// 122.99999 still yields 123.
				int val = System.Convert.ToInt32(absValue * _multiplier);
				
				dvmDigit1.Value = val / 1000;
				dvmDigit2.Value = (val % 1000) / 100;
				dvmDigit3.Value = (val % 100) / 10;
				dvmDigit4.Value = val % 10;
			}
		}

		[Category("Behavior"),
		Description("Enables adjusting the value of the DVM Display with the mouse.")]
		public bool AutoActivate
		{
			get { return _autoactivate; }
			set
			{
				_autoactivate = value;
				Cursor desiredCursor = _autoactivate ? Cursors.NoMoveVert : Cursors.Default;

				dvmDigit1.Cursor = desiredCursor;
				dvmDigit2.Cursor = desiredCursor;
				dvmDigit3.Cursor = desiredCursor;
				dvmDigit4.Cursor = desiredCursor;

				_dvmLedMinus.Cursor = desiredCursor;
			}
		}

		#region Redefined methods
		protected override void OnResize(EventArgs e)
		{
			RedrawDVM();
		}
		#endregion

		private void RedrawDVM()
		{
			this.SuspendLayout();
			int width = this.Width - (this.Padding.Left + this.Padding.Right);
			int height = this.Height - (this.Padding.Top + this.Padding.Bottom);
			// Five character panels share the width left after the three point panels; for
			// example, width 445 and point width 10 give (445 - 30) / 5 = 83 per digit.
			int digitWidth = (width - 3 * panelPoint1.Width) / 5;

			panelDigit1.Width = digitWidth;
			panelDigit2.Width = digitWidth;
			panelDigit3.Width = digitWidth;
			panelDigit4.Width = digitWidth;
			panelMinus.Width = digitWidth;

			panelDigit1.Height = height;
			panelDigit2.Height = height;
			panelDigit3.Height = height;
			panelDigit4.Height = height;
			panelMinus.Height = height;

			panel1.Height = this.Height;
			panel1.Width = this.Width;
			this.ResumeLayout();
		}

		#region Selftest Functions
		public void SetAll_LEDS(bool on)
		{
			_dvmLedPoint1.Active = on;
			_dvmLedPoint2.Active = on;
			_dvmLedPoint3.Active = on;
			// Lights every segment, showing 8 in each digit plus the minus and points; switching
			// off re-runs the Value setter on _value to restore the real reading.
			_dvmLedMinus.Value = on ? -2 : -1;
			dvmDigit1.Value = on ? 8 : -1;
			dvmDigit2.Value = on ? 8 : -1;
			dvmDigit3.Value = on ? 8 : -1;
			dvmDigit4.Value = on ? 8 : -1;
			if (!on)
				Value = _value;
		}
		#endregion

		#region Handling Mouse Event

		/// <summary>
		/// A wheel step changes the digit's place value; at multiplier 1000 digit1 is the ones
		/// place, so each notch adds or subtracts 1, while on dvmDigit4 it moves 0.001.
		/// </summary>
		private void dvmDigit1_MouseWheel(object sender, MouseEventArgs e)
		{
			if (_autoactivate)
				this.Value += (1000.0 / (double)_multiplier) * (e.Delta > 0 ? 1 : -1);
		}

		private void dvmDigit2_MouseWheel(object sender, MouseEventArgs e)
		{
			if (_autoactivate)
				this.Value += (100.0 / (double)_multiplier) * ((e.Delta > 0) ?  1: - 1);
		}

		private void dvmDigit3_MouseWheel(object sender, MouseEventArgs e)
		{
			if (_autoactivate)
				this.Value += (10.0 / (double)_multiplier) * ((e.Delta > 0) ? 1 : -1);
		}

		private void dvmDigit4_MouseWheel(object sender, MouseEventArgs e)
		{
			if (_autoactivate)
				this.Value += (1.0 / (double)_multiplier) * ((e.Delta > 0) ? 1 : -1);
		}

		/// <summary>
		/// Registered for all four digits in InitializeComponent but left without a body.
		/// </summary>
		private void dvmDigit_MouseEnter(object sender, EventArgs e)
		{
		}

		private void dvmDigit_MouseLeave(object sender, EventArgs e)
		{
		}
		#endregion
	}
}
