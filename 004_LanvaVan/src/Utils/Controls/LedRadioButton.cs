/*
 * Draws a radio button as its text alone, coloured ActivatedColor while Checked and ForeColor
 * otherwise, with no round glyph. OnPaint takes its text placement from GetAlignedStringFormat,
 * which converts TextAlign. OnTextChanged measures the text whenever it changes and stores the
 * size for PreferredWidth and PreferredHeight.
 */
#region Using Directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

//'// LanvaVan.Utils.Controls.LedRadioButton：Radio Button in LED form

namespace LanvaVan.Utils.Controls
{
	public class LedRadioButton:System.Windows.Forms.RadioButton
	{
		private System.ComponentModel.Container components = null;//'// Required designer variable.
		protected Color _activatedColor = Color.Yellow; 	//'// 激活时的颜色
		/// <summary>
		/// Both values stay -1 until Text changes for the first time after construction.
		/// </summary>
		private int _preferredWidth = -1, _preferredHeight = -1;

		public LedRadioButton()
		{
			//'// 该调用是 Windows.Forms 窗体设计器所必需的。
			InitializeComponent();
		}

		//'// 清理所有正在使用的资源。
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

		[Category("Appearance")]
		public Color ActivatedColor 
		{
			get
			{
				return(this._activatedColor);
			}
			set 
			{ 
				this._activatedColor = value;
				// Repainting here means the new colour shows at once if the button is checked.
				this.Invalidate(); 
			}
		}
		
		public int PreferredWidth
		{
			get
			{
				return(this._preferredWidth);
			}
		}
		
		public int PreferredHeight
		{
			get
			{
				return(this._preferredHeight);
			}
		}

		/// <summary>
		/// 在设置属性 Text 后激活。
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
			// The size is measured with a Graphics from CreateGraphics and the current Font. A
			// later Font change does not update the stored size.
			SizeF size = this.CreateGraphics().MeasureString(this.Text, this.Font);
			// The float width is rounded to the nearest integer, so 40.3 becomes 40.
			this._preferredWidth = Convert.ToInt32(size.Width);
			this._preferredHeight = Convert.ToInt32(size.Height);

			base.OnTextChanged(e);
		}

		/// <summary>
		/// The nine cases cover every ContentAlignment value. For example, MiddleRight gives
		/// Alignment Far and LineAlignment Center. The starting values apply only when TextAlign
		/// matches no case.
		/// </summary>
		protected StringFormat GetAlignedStringFormat()
		{
			StringFormat strft = new StringFormat();
			strft.Alignment = StringAlignment.Center;
			strft.LineAlignment = StringAlignment.Near;
			
			switch(this.TextAlign)
			{
				case ContentAlignment.BottomLeft:
					strft.Alignment = StringAlignment.Near;
					strft.LineAlignment = StringAlignment.Far;
					break;
				
				case ContentAlignment.BottomCenter:
					strft.Alignment = StringAlignment.Center;
					strft.LineAlignment = StringAlignment.Far;
					break;
				
				case ContentAlignment.BottomRight:
					strft.Alignment = StringAlignment.Far;
					strft.LineAlignment = StringAlignment.Far;
					break;

				case ContentAlignment.MiddleLeft:
					strft.Alignment = StringAlignment.Near;
					strft.LineAlignment = StringAlignment.Center;
					break;

				case ContentAlignment.MiddleCenter:
					strft.Alignment = StringAlignment.Center;
					strft.LineAlignment = StringAlignment.Center;
					break;

				case ContentAlignment.MiddleRight:
					strft.Alignment = StringAlignment.Far;
					strft.LineAlignment = StringAlignment.Center;
					break;

				case ContentAlignment.TopLeft:
					strft.Alignment = StringAlignment.Near;
					strft.LineAlignment = StringAlignment.Near;
					break;

				case ContentAlignment.TopCenter:
					strft.Alignment = StringAlignment.Center;
					strft.LineAlignment = StringAlignment.Near;
					break;

				case ContentAlignment.TopRight:
					strft.Alignment = StringAlignment.Far;
					strft.LineAlignment = StringAlignment.Near;
					break;
			}
			
			return( strft );
		}
		
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			StringFormat strft = GetAlignedStringFormat();

			//'// Paint the LED-RadioButton
			e.Graphics.FillRectangle(new SolidBrush(this.BackColor), e.ClipRectangle);
			// BackColor first wipes the clip area, then the text is drawn into DisplayRectangle. A
			// change of Checked recolours the text because the brush is chosen on each paint.
			e.Graphics.DrawString(Text, Font, new SolidBrush(Checked? this._activatedColor : this.ForeColor), DisplayRectangle, strft);
		}
	}
}
