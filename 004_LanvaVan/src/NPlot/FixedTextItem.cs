using System;
using System.Drawing;
using LanvaVan.NPlot.P3D.Transform3D;

namespace LanvaVan.NPlot
{
    using Graphics = System.Drawing.Graphics;

  /// <summary>
  /// TextItem that is fixed on the bitmap/graph and does not move relative to axes changes.
  /// </summary>
  [Serializable]
  public class FixedTextItem : TextItem
  {
    #region Constructor

    /// <summary>
    /// Construct a new FixedTextItem.
    /// </summary>
    /// <param name="relativePosition">The position relative to the plot area.</param>
    /// <param name="text">The text to draw.</param>
    public FixedTextItem(PointD relativePosition, string text)
      : base(relativePosition, text)
    {
    }

    #endregion

    #region IDrawable Members

    /// <summary>
    /// Draw the text on the bitmap. No locking of this Bitmap is done.
    /// </summary>
    /// <param name="g">The graphics on which the TextItem will be drawn.</param>
    /// <param name="xAxis">The x-axis we are drawing corresponding to.</param>
    /// <param name="yAxis">The y-axis we are drawing corresponding to.</param>
    public override Rectangle Draw(Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis)
    {
      Point startP = new Point();

      // Start.X is a fraction of the axis length measured from PhysicalMin, e.g. min 50, length
      // 400, Start.X 0.25 gives 150. Convert.ToInt32 rounds halves to even.
      startP.X = Convert.ToInt32(xAxis.PhysicalMin.X + xAxis.PhysicalLength * Start.X);
      // The vertical offset is measured from the y-axis PhysicalMax point, not from PhysicalMin.
      startP.Y = Convert.ToInt32(yAxis.PhysicalMax.Y + yAxis.PhysicalLength * Start.Y);

      SizeF size = g.MeasureString(Text, TextFont);
      g.DrawString(Text, TextFont, TextBrush, startP.X, startP.Y);

      // The cast truncates the measured size, so the width gets one extra pixel.
      _boundingBox = new Rectangle(startP.X, startP.Y, 1 + (int)size.Width, (int)size.Height);

      return _boundingBox;
    }

    /// <summary>
    /// Draw the text onto the bitmap. No locking of this Bitmap is done.
    /// </summary>
    /// <param name="g">The graphics on which the text will be drawn.</param>
    /// <param name="t">The 3d transforms that gives the coordinate transform from data to physical coordinates.</param>
    /// <param name="axisProjectionType">Type of the axis projection.</param>
    /// <param name="projectionAlphaValue">The alpha value used when the axis is a projection.</param>
    /// <returns>A rectangle describing the smallest rectangle bounding the area of the graph affected by the drawn object.</returns>
    public override Rectangle Draw(Graphics g, ITransform3D t, LanvaVan.NPlot.P3D.AxisProjectionType axisProjectionType, int projectionAlphaValue)
    {
      // With an axis projection nothing is drawn, and the box from the most recent draw is
      // returned unchanged.
      if (axisProjectionType != P3D.AxisProjectionType.None)
        return _boundingBox;

      Point startP = new Point();

      // Start is a fraction of the plot surface, e.g. X 20, width 300, Start.X 0.5 gives 170.
      startP.X = t.PlotSurfaceBoundaries.X + Convert.ToInt32(t.PlotSurfaceBoundaries.Width * Start.X);
      startP.Y = t.PlotSurfaceBoundaries.Y + Convert.ToInt32(t.PlotSurfaceBoundaries.Height * Start.Y);

      SizeF size = g.MeasureString(Text, TextFont);
      g.DrawString(Text, TextFont, TextBrush, startP.X, startP.Y);

      _boundingBox = new Rectangle(startP.X, startP.Y, 1 + (int)size.Width, (int)size.Height);

      return _boundingBox;
    }    
    
    #endregion
  }
}
