/*
 * Draws a check box as nested ellipses whose shading depends on Checked. Setting BackColor derives
 * the four shade fields that OnPaint feeds into its gradients, so colors follow whatever BackColor
 * was last assigned. OnResize clips the control's region to an ellipse, and OnPaintBackground does
 * nothing, so OnPaint alone paints every pixel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace LanvaVan.Utils.Controls
{
	public class RoundCheckBox : CheckBox
	{
		private readonly System.ComponentModel.Container components;

		private Color _controlDark;
		private Color _controlDarkDark;
		private Color _controlLight;
		private Color _controlLightLight;

		public RoundCheckBox()
		{
			InitializeComponent();
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			this.BackColor = Color.Transparent;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		private void InitializeComponent()
		{
		}


		/// <summary>
		/// Paints four ellipses from outside in: the parent's color over the whole client area, an
		/// outer gradient ring inset 1 px, an inner gradient ring inset 2 px, and a center disc
		/// inset 4 px in BackColor. When Checked, the outer ring becomes flat dark and the inner
		/// gradient is reversed.
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;


			Rectangle outerEllipse = new Rectangle(1, 1, Width - 2, Height - 2);
			Rectangle innerEllipse = new Rectangle(2, 2, Width - 4, Height - 4);
			Rectangle button = new Rectangle(4, 4, Width - 8, Height - 8);



			LinearGradientBrush outerBrush = new LinearGradientBrush(outerEllipse, Checked ? _controlDark : _controlLightLight, Checked ? _controlDark : _controlDarkDark, LinearGradientMode.ForwardDiagonal);
			LinearGradientBrush innerBrush = new LinearGradientBrush(innerEllipse, Checked ? _controlDark : _controlLight, Checked ? _controlLight : _controlDark, LinearGradientMode.ForwardDiagonal);


			e.Graphics.FillEllipse(new SolidBrush(Parent.BackColor), ClientRectangle);
			e.Graphics.FillEllipse(outerBrush, outerEllipse);
			e.Graphics.FillEllipse(innerBrush, innerEllipse);
			e.Graphics.FillEllipse(new SolidBrush(BackColor), button);
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= 0x20;
				return cp;
			}
		}


		protected override void OnMove(EventArgs e)
		{
			this.RecreateHandle();
			base.OnMove(e);
		}

		/// <summary>
		/// Base resize runs first, then the window region is set to the ellipse inscribed in the
		/// client rectangle so clicks and drawing outside the circle are clipped.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			GraphicsPath gp = new GraphicsPath();
			gp.AddEllipse(ClientRectangle);
			this.Region = new Region(gp);
		}

		public override Color BackColor
		{
			get { return base.BackColor; }
			// Each shade shifts R, G and B by 100 or 200 and clamps to 0..255; alpha is not
			// carried over. Example: value (50,150,230) gives dark (0,50,130), darkest (0,0,30),
			// light (150,250,255) and lightest (250,255,255).
			set
			{
				base.BackColor = value;
				int offset = 100;
				this._controlDark = Color.FromArgb(Math.Max(0, value.R - offset), Math.Max(0, value.G - offset), Math.Max(0, value.B - offset));
				this._controlDarkDark = Color.FromArgb(Math.Max(0, value.R - offset * 2), Math.Max(0, value.G - offset * 2), Math.Max(0, value.B - offset * 2));
				this._controlLight = Color.FromArgb(Math.Min(255, value.R + offset), Math.Min(255, value.G + offset), Math.Min(255, value.B + offset));
				this._controlLightLight = Color.FromArgb(Math.Min(255, value.R + offset * 2), Math.Min(255, value.G + offset * 2), Math.Min(255, value.B + offset * 2));
			}
		}




	}
}
