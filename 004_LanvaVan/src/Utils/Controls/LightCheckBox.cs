/*
 * Draws a checkbox as a round LED at the left edge, with its text to the right. The LED is four
 * nested gradient-filled ellipses, and the innermost one turns LedColor while Checked. The
 * TextAlign setter stores a horizontal and a vertical StringAlignment. OnPaint uses the pair both
 * to lay out the text and to place the LED vertically. Until TextAlign is assigned, both fields
 * keep Near, the enum's zero value, whatever base.TextAlign reports. Setting LedSize also resizes
 * the control's Height to fit the LED.
 */
#region Using Directives

using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

//'// LanvaVan.Utils.Controls.LightCheckBox：Use different gradient brush in drawing LED checkbox

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// LightCheckBox의 요약 설명입니다.
	/// </summary>
	[
	ToolboxBitmap (typeof( LightCheckBox ), "Icons.LightCheckBox.ico")
	]
	public class LightCheckBox : System.Windows.Forms.CheckBox
	{
		private Color _ledColor = Color.Red;			//'// The default LED color is red
		private int   _ledSize  = 15;					//'// LedSize默认为15个点
		/// <summary>
		/// This field and the one below are written only by the TextAlign setter and read only by
		/// OnPaint.
		/// </summary>
		private StringAlignment _text_H_Alignment;		//'// Horizontal alignment of string
		private StringAlignment _text_V_Alignment;		//'// Vertical alignment of string

		private System.ComponentModel.Container components = null;//'// Required designer variable.

		public LightCheckBox()
		{
			//'// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		
		/// <summary>
		/// Clean any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
		}
		
		#region 属性
		[Category("Appearance")]
		public Color LedColor 
		{
			get
			{
				return this._ledColor;
			}
			set 
			{ 
				this._ledColor = value;
				// Invalidate makes the next paint use the new colour for a checked LED.
				this.Invalidate();
			}
		}

		/// <summary>
		/// Set the text-alignment
		/// </summary>
		override public ContentAlignment TextAlign
		{
			get
			{
				return base.TextAlign;
			}
			set
			{
				// The vertical part of the value sets _text_V_Alignment and the horizontal part
				// sets _text_H_Alignment. For example, BottomCenter gives Far and Center.
				switch(value)
				{
					case ContentAlignment.BottomLeft:
						_text_V_Alignment = StringAlignment.Far;
						_text_H_Alignment = StringAlignment.Near;
						break;
				
					case ContentAlignment.BottomCenter:
						_text_V_Alignment = StringAlignment.Far;
						_text_H_Alignment = StringAlignment.Center;
						break;
				
					case ContentAlignment.BottomRight:
						_text_V_Alignment = StringAlignment.Far;
						_text_H_Alignment = StringAlignment.Far;
						break;

					case ContentAlignment.MiddleLeft:
						_text_V_Alignment = StringAlignment.Center;
						_text_H_Alignment = StringAlignment.Near;
						break;

					case ContentAlignment.MiddleCenter:
						_text_V_Alignment = StringAlignment.Center;
						_text_H_Alignment = StringAlignment.Center;
						break;

					case ContentAlignment.MiddleRight:
						_text_V_Alignment = StringAlignment.Center;
						_text_H_Alignment = StringAlignment.Far;
						break;

					case ContentAlignment.TopLeft:
						_text_V_Alignment = StringAlignment.Near;
						_text_H_Alignment = StringAlignment.Near;
						break;

					case ContentAlignment.TopCenter:
						_text_V_Alignment = StringAlignment.Near;
						_text_H_Alignment = StringAlignment.Center;
						break;

					case ContentAlignment.TopRight:
						_text_V_Alignment = StringAlignment.Near;
						_text_H_Alignment = StringAlignment.Far;
						break;
				}
				// The base property is assigned too, so reading TextAlign returns the value just
				// set.
				base.TextAlign = value;
			}
		}

		/// <summary>
		///		The size of the LED, the LED is drawn as a circle
		/// </summary>
		[Category("Appearance")]
		public int LedSize
		{
      		get
      		{
				return(_ledSize);
      		}
      		set
      		{
				// Only positive sizes are kept, so _ledSize never drops to zero or below. Zero or
				// negative values are ignored, yet the control still repaints.
				if( value >0 )
				{
					_ledSize = value;
					// This leaves one pixel above and below the LED; a size of 20 gives a Height
					// of 22.
					Height = _ledSize + 2; //'// adjust the height    
				}
                Invalidate();
      		}
   		}
		#endregion 属性
		
		//'// Paint the LED
		//'// 绘制LED
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Graphics g = e.Graphics;

			StringFormat strft = new StringFormat();
			strft.Alignment = _text_H_Alignment;
			strft.LineAlignment = _text_V_Alignment;

			int LedY = 2;
			int LedX = 2;//2点开始
			// The LED's vertical position follows the text's vertical alignment. For example, with
			// a DisplayRectangle height of 30 and size 15, Center gives 30/2 - 7 - 1 = 7 and Far
			// gives 30 - 15 - 1 = 14.
			switch(_text_V_Alignment)
			{
				case StringAlignment.Near:
					LedY = 2;
					break;
				
				case StringAlignment.Center:
					LedY = DisplayRectangle.Height / 2 - (_ledSize/2) - 1;
					break;
				
				case StringAlignment.Far:
					LedY = DisplayRectangle.Height - _ledSize - 1;
					break;
			}

			// The outer ring extends one pixel beyond the LED on each side; with LedX 2 and size
			// 15 it covers x 1 to 17.
			Rectangle ledBoundary = new Rectangle(LedX-1, LedY-1, _ledSize+2, _ledSize+2);
			
			Rectangle LedRect_1 = new Rectangle(LedX, LedY, _ledSize, _ledSize);
			// Each inner ellipse is inset by one more pixel per side. Math.Max keeps widths at
			// least 1 for small LEDs, so with size 2 the third rectangle becomes 1 by 1 instead of
			// -2 by -2.
			Rectangle LedRect_2 = new Rectangle(LedX+1, LedY+1, System.Math.Max(1, _ledSize-2), System.Math.Max(1, _ledSize-2));
			Rectangle LedRect_3 = new Rectangle(LedX+2, LedY+2, System.Math.Max(1, _ledSize-4), System.Math.Max(1, _ledSize-4));

			// The text starts LedSize plus 4 pixels to the right of the LED's origin, for example
			// 19 pixels for size 15, and its width shrinks by the same amount.
			Rectangle strRect = new Rectangle(DisplayRectangle.X+_ledSize+4, DisplayRectangle.Y, DisplayRectangle.Width - _ledSize - 4, DisplayRectangle.Height);

			
			LinearGradientBrush brushLedBorder = new LinearGradientBrush(LedRect_1, SystemColors.ControlLight, SystemColors.ControlDarkDark, LinearGradientMode.ForwardDiagonal);
			LinearGradientBrush brushLedBg = new LinearGradientBrush(LedRect_1, SystemColors.ControlLightLight, SystemColors.ControlDark, LinearGradientMode.ForwardDiagonal);
			LinearGradientBrush brushLed = new LinearGradientBrush(LedRect_2, SystemColors.ControlDark, Color.White, LinearGradientMode.ForwardDiagonal);
			// The innermost gradient runs from ControlLightLight to LedColor while Checked, and to
			// ControlDark otherwise.
			LinearGradientBrush brushLedLight = new LinearGradientBrush(LedRect_3, SystemColors.ControlLightLight, Checked? LedColor : SystemColors.ControlDark, LinearGradientMode.ForwardDiagonal);

			//'// fill the backgound
			//'// 填充背景
			g.FillRectangle(new SolidBrush(this.BackColor), DisplayRectangle);

			// The smoothing mode is saved so anti-aliasing applies only to the ellipses, and the
			// text below is drawn in the caller's mode.
			SmoothingMode oldMode = g.SmoothingMode; //'// 为更好绘图
			g.SmoothingMode = SmoothingMode.AntiAlias;
			// The ellipses go from outermost to innermost. Each one covers the centre of the one
			// before, leaving rings of differing gradients.
			g.FillEllipse(brushLedBorder, ledBoundary);
			g.FillEllipse(brushLedBg, LedRect_1);
			g.FillEllipse(brushLed, LedRect_2);
			g.FillEllipse(brushLedLight, LedRect_3);
			g.SmoothingMode = oldMode;
			g.DrawString(Text, Font, new SolidBrush(ForeColor), strRect, strft);
		}
	}
}
