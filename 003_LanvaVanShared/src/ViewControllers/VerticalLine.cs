using System;
using System.Drawing;
using LanvaVan.NPlot;
using LanvaVan.NPlot.P3D;
using LanvaVan.NPlot.P3D.Transform3D;

namespace LanvaVan.Shared
{
    /// <summary>
    /// Drawable item of a result plot: a line over the whole height of the plot area at one X
    /// value (e.g. the cut-off frequency a filter command reports).
    /// </summary>
    [Serializable]
    public class VerticalLine : Drawable
    {
        private Pen _pen = new Pen(Color.Black);

        public double X { get; set; }

        public Pen Pen
        {
            get { return _pen; }
            set { _pen = value; }
        }

        public override Rectangle Draw(System.Drawing.Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis)
        {
            _boundingBox = Rectangle.Empty;
            double x = xAxis.Axis.IsAbsolute ? Math.Abs(X) : X;
            if (double.IsNaN(x))
            {
                return _boundingBox;
            }
            float physicalX = xAxis.WorldToPhysical(x, false).X;
            float y1 = yAxis.PhysicalMin.Y;
            float y2 = yAxis.PhysicalMax.Y;
            LanvaVan.NPlot.Utils.DrawLine(g, _pen, physicalX, y1, physicalX, y2);
            _boundingBox = Rectangle.FromLTRB((int)physicalX, (int)Math.Min(y1, y2), (int)physicalX + 1, (int)Math.Max(y1, y2) + 1);
            return _boundingBox;
        }

        /// <summary>
        /// A 3D plot has no single plot height to span, so nothing is drawn there.
        /// </summary>
        public override Rectangle Draw(System.Drawing.Graphics g, ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue)
        {
            _boundingBox = Rectangle.Empty;
            return _boundingBox;
        }
    }
}
