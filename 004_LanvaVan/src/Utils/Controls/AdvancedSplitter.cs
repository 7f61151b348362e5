/*
 * Paints a grip across the splitter's middle: a two-pixel light band with a dark line on its first
 * row, horizontal when docked top or bottom and vertical when docked left or right.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace LanvaVan.Utils.Controls
{
    public class AdvancedSplitter : System.Windows.Forms.Splitter
    {
        [Category("Advanced")]
        public Color GriplineColor { get; set; } = SystemColors.ControlDark;

        protected override void OnPaint(PaintEventArgs e)
        {
            Pen cPen = new Pen(GriplineColor);
            // A 6-pixel-high splitter gives Height / 2 = 3, so the band covers rows 3 and 4 with
            // the line on row 3; other dock styles draw no grip.
            if (Dock == DockStyle.Top || Dock == DockStyle.Bottom)
            {
                e.Graphics.FillRectangle(SystemBrushes.ControlLightLight, 0, Height / 2, Width, 2);
                e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height / 2, Width, Height / 2);
            }
            if (Dock == DockStyle.Left || Dock == DockStyle.Right)
            {
                e.Graphics.FillRectangle(SystemBrushes.ControlLightLight, Width / 2, 0, 2, Height);
                e.Graphics.DrawLine(SystemPens.ControlDark, Width / 2, 0, Width / 2, Height);
            }

            base.OnPaint(e);
        }
    }
}
