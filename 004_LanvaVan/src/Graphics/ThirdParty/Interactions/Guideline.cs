/*
 * Base for guidelines drawn as reversible lines over the plot area. _barPos holds the drawn line's
 * screen coordinate, with -1 meaning none, and a repaint sets it to -1.
 */
#region Using Directives

using System.Windows.Forms;
using System.Drawing;
using LanvaVan.NPlot;

#endregion

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
    public abstract class Guideline : ExtendedInteraction
    {
        protected int _barPos = 0;
        protected Color _color = Color.Black;

        public Guideline()
        {
        }

        public Guideline(Color lineColor)
        {
            _color = lineColor;
        }

        public override void Reset()
        {
        }

        public override void DoPaint(PaintEventArgs pe, int width, int height)
        {
            _barPos = -1;
        }

        /// <summary>
        /// Converted to screen coordinates, which ControlPaint.DrawReversibleLine uses.
        /// </summary>
        protected Rectangle GetClipRectangle(Control ctr, PlotSurface2D ps)
        {
            return ctr.RectangleToScreen(new Rectangle(ps.PlotAreaBoundingBoxCache.X, ps.PlotAreaBoundingBoxCache.Y, ps.PlotAreaBoundingBoxCache.Width, ps.PlotAreaBoundingBoxCache.Height));
        }
    }
}
