/*
 * Draws one segment of a seven-segment style display as a filled polygon, shaped by the segment
 * kind and fitted to the control size minus padding. OnPaint picks the polygon from the LedType
 * and fills it with ActivatedColor when active, otherwise ForeColor or BackColor. Changing LedType
 * between the horizontal kinds and the four side kinds swaps Width and Height around the control's
 * centre. Background painting is skipped and the window carries WS_EX_TRANSPARENT, so only the
 * polygon is drawn by this control; property setters invalidate so the next paint shows the
 * change.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	///     Represents a 7-segment style led control.
	/// </summary>    
	[ToolboxBitmap(typeof(DVMLed), "Icons.DVMLed.ico")]
	public class DVMLed : Control
	{
		private Color _activatedColor = Color.Red;
		private bool _activated;

		// Required designer variable.
		private readonly System.ComponentModel.Container components;
		private DVMLedType _ledType = DVMLedType.Middle;

		public DVMLed()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;

			Active = false;
			// _ledType already holds Middle here, so this assignment never triggers Rotate.
			LedType = DVMLedType.Middle;

			// These sizes replace the 200x176 set by InitializeComponent.
			Width = 30;
			Height = 10;
            Padding = new Padding(0);
		}

        /// <summary>
        /// When true, an inactive segment is filled with ForeColor so it stays visible; when false
        /// it is filled with BackColor.
        /// </summary>
        public bool ShowInactiveLedSegments { get; set; } = true;
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Point[] ledShape = new Point[4];
			int halfHeight = 0;

			int left = 0;
			int right = 0;
			int top = 0;
			int bottom = 0;
			
			int contentWidth = 0;
			int contentHeight = 0;
			left = Padding.Left;
            right = Padding.Right;
            top = Padding.Top;
            bottom = Padding.Bottom;

            // With Width 30, Height 10 and zero padding the content area is 30x10, and every shape
            // below is built from these two values.
            contentWidth = Width - left - right;
            contentHeight = Height - top - bottom;
			switch (_ledType)
			{
				// A trapezoid wide at the top: for 30x10 the points are (0,0), (30,0), (20,10),
				// (10,10).
				case DVMLedType.Top:
					ledShape[0] = new Point(left, top);
					ledShape[1] = new Point(left + contentWidth, top);
					ledShape[2] = new Point(left + contentWidth - contentHeight, top + contentHeight);
					ledShape[3] = new Point(left + contentHeight, top + contentHeight);
					break;
				case DVMLedType.Middle:
					ledShape = new Point[6];
					// A hexagon with pointed ends; for 30x10 halfHeight is 5, giving (0,5),
					// (10,0), (20,0), (30,5), (20,10), (10,10).
					halfHeight = Height / 2;
					ledShape[0] = new Point(left, top + halfHeight);
					ledShape[1] = new Point(left + contentHeight, top);
					ledShape[2] = new Point(left + contentWidth - contentHeight, top);
					ledShape[3] = new Point(left + contentWidth, top + halfHeight);
					ledShape[4] = new Point(left + contentWidth - contentHeight, top + contentHeight);
					ledShape[5] = new Point(left + contentHeight, top + contentHeight);
					break;
				case DVMLedType.Bottom:
					ledShape[0] = new Point(left + contentHeight, top);
					ledShape[1] = new Point(left + contentWidth - contentHeight, top);
					ledShape[2] = new Point(left + contentWidth, top + contentHeight);
					ledShape[3] = new Point(left, top + contentHeight);
					break;
				// The side kinds expect a tall control; for 10x30 TopLeft gives (0,0), (10,10),
				// (10,25), (0,30), since 30 - 10/2 = 25.
				case DVMLedType.TopLeft:
					ledShape[0] = new Point(left, top);
					ledShape[1] = new Point(left + contentWidth, top + contentWidth);
					ledShape[2] = new Point(left + contentWidth, top + contentHeight - contentWidth / 2);
					ledShape[3] = new Point(left, top + contentHeight);
					break;
				case DVMLedType.TopRight:
					ledShape[0] = new Point(left, top + contentWidth);
					ledShape[1] = new Point(left + contentWidth, top);
					ledShape[2] = new Point(left + contentWidth, top + contentHeight);
					ledShape[3] = new Point(left, top + contentHeight - contentWidth / 2);
					break;
				case DVMLedType.BottomLeft:
					ledShape[0] = new Point(left, top);
					ledShape[1] = new Point(left + contentWidth, top + contentWidth / 2);
					ledShape[2] = new Point(left + contentWidth, top + contentHeight - contentWidth);
					ledShape[3] = new Point(left, top + contentHeight);
					break;
				case DVMLedType.BottomRight:
					ledShape[0] = new Point(left, top + contentWidth / 2);
					ledShape[1] = new Point(left + contentWidth, top);
					ledShape[2] = new Point(left + contentWidth, top + contentHeight);
					ledShape[3] = new Point(left, top + contentHeight - contentWidth);
					break;
				// Fills the whole content rectangle.
				case DVMLedType.Point:
					ledShape[0] = new Point(left, top);
					ledShape[1] = new Point(left + contentWidth, top);
					ledShape[2] = new Point(left + contentWidth, top + contentHeight);
					ledShape[3] = new Point(left, top + contentHeight);
					break;
			}

            if(ShowInactiveLedSegments)
			    e.Graphics.FillPolygon(new SolidBrush(_activated ? _activatedColor : ForeColor), ledShape);
            else
                e.Graphics.FillPolygon(new SolidBrush(_activated ? _activatedColor : this.BackColor), ledShape);
		}

		/// <summary>
		/// Leaving the background unpainted lets whatever lies under the control show around the
		/// polygon.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// Do nothing
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Sets the WS_EX_TRANSPARENT extended window style bit on top of the base styles.
				cp.ExStyle = cp.ExStyle | 0x20; // WS_EX_TRANSPARENT
				return cp;
			}
		}

		protected override void OnMove(EventArgs e)
		{
			// The native window is rebuilt on every move, before the base handler raises Move.
			RecreateHandle();
			base.OnMove(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Properties

		public override Color ForeColor
		{
			set
			{
				base.ForeColor = value;
				Invalidate();
			}
			get
			{
				return base.ForeColor;
			}
		}

		[Category("Appearance")]
		[DefaultValue(typeof (Color), "Red")]
		public Color ActivatedColor
		{
			set
			{
				_activatedColor = value;
				Invalidate();
			}
			get
			{
				return _activatedColor;
			}
		}

		[Browsable(false)]
		public override Color BackColor
		{
			set
			{
				// We need our back to be transparent, so don't change this.
			}
			get
			{
				return base.BackColor;
			}
		}

		[Category("Appearance"), Description("Indicates the shape of this Led"), Editor(typeof(DVMLedTypeUITypeEditor), typeof(UITypeEditor))]
		public DVMLedType LedType
		{
			set
			{
				// The switch tests the old type: Rotate runs only when moving between
				// Top/Bottom/Middle and the four side kinds, so Middle 30x10 set to TopLeft
				// becomes 10x30. Changes to or from Point, or within one group, keep the size.
				switch (_ledType)
				{
					case DVMLedType.Top:
					case DVMLedType.Bottom:
					case DVMLedType.Middle:
						_ledType = value;
						if (_ledType == DVMLedType.TopLeft || _ledType == DVMLedType.TopRight ||
						    _ledType == DVMLedType.BottomLeft || _ledType == DVMLedType.BottomRight)
						{
							Rotate();
						}
						break;
					case DVMLedType.TopLeft:
					case DVMLedType.TopRight:
					case DVMLedType.BottomLeft:
					case DVMLedType.BottomRight:
						_ledType = value;
						if (_ledType == DVMLedType.Bottom ||
						    _ledType == DVMLedType.Middle ||
						    _ledType == DVMLedType.Top)
						{
							Rotate();
						}
						break;
					default:
						_ledType = value;
						break;
				}
				Invalidate();
			}
			get
			{
				return _ledType;
			}
		}

		void Rotate()
		{
			// Rotates about the centre in parent coordinates with integer division: a 30x10
			// control at (0,0) has centre (15,5) and becomes 10x30 at (10,-10).
			Point center = new Point(Location.X + Width / 2, Location.Y + Height / 2);
			int oldWidth = Width;
			Width = Height;
			Height = oldWidth;
			Location = new Point(center.X - Width / 2, center.Y - Height / 2);
		}

		[Category("Behavior")]
		public bool Active
		{
			set
			{
				// Activating a disabled control stores false, and enabling it later does not bring
				// back the requested value.
				if (Enabled)
				{
					_activated = value;
				}
				else
				{
					_activated = false;
				}
				Invalidate();
			}
			get
			{
				return _activated;
			}
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			Name = "Anuator";
			Size = new Size(200, 176);
		}
		#endregion
	}
}
