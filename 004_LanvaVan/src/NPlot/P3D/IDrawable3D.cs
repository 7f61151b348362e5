using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.NPlot.P3D
{
    /// <summary>
    /// This interface is fundamental to all items that can be plotted on a 3D PlotSurface.
    /// </summary>
    public interface IDrawable3D : IDrawable
    {
        /// <summary>
        /// Returns the drawn area. projectionAlphaValue sets how opaque the projected copy on a
        /// plane is drawn.
        /// </summary>
        Rectangle Draw(System.Drawing.Graphics graphics, Transform3D.ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue);

        /// <summary>
        /// Draw a (fast) wire frame for the 3D item.
        /// </summary>
        /// <param name="graphics">Where the control has to be drawn on</param>
        /// <param name="transformation">The current transformation pipeline</param>
        /// <remarks>This is handy if the boundingbox of the item is as a whole to large to be considered on screen</remarks>
        Rectangle DrawFast(System.Drawing.Graphics graphics, Transform3D.ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue);
    }
}
