using System.Drawing;

namespace LanvaVan.NPlot
{
    /// <summary>
    /// This interface is fundamental to all items that can be plotted on a PlotSurface.
    /// </summary>
    public interface IDrawable
    {
        #region Public methods and properties

        /// <summary>
        /// Gets the drawable bounding box.
        /// </summary>
        Rectangle BoundingBox { get; }

        #endregion
    }

    /// <summary>
    /// This interface is fundamental to all items that can be plotted on a 2D PlotSurface.
    /// </summary>
    public interface IDrawable2D : IDrawable
    {
        /// <summary>
        /// Requests the object to draw itself onto the graphics <paramref name="g"/>.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="xAxis"></param>
        /// <param name="yAxis"></param>
        System.Drawing.Rectangle Draw(System.Drawing.Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis);

    }

    /// <summary>
    /// This interface allows you to specify a pure colour as a function of a double.
    /// </summary>
    public interface IGradient
    {
        /// <summary>
        /// Maps a number to a colour, for colour scales on the plot.
        /// </summary>
        Color GetColor(double prop); 
    }

    /// <summary>
    /// Starts at 1, so 0 is not a valid title position.
    /// </summary>
    public enum PositionTitle { TopLeft=1, TopCenter, TopRight }

    /// <summary>
    /// The IPlot interface is the key one for anything trying to add a new visual aspect to an 
    /// PlotSurface.
    /// </summary>
    public interface IPlot
    {
        /// <summary>
        /// Gets or sets a value indicating whether to show this plot in a PlotSurfaces's legend.
        /// </summary>
        bool ShowInLegend { get; set; }

        /// <summary>
        /// Gets or sets the text label for this plot.
        /// </summary>
        string Label { get; set; }

        /// <summary>
        /// Draws to graphics in a straightforward manner, assumes all provided colors and 
        /// fonts have been choosen for the plot to be drawn in.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="startEnd"></param>
        void DrawInLegend(System.Drawing.Graphics g, System.Drawing.Rectangle startEnd);

        /// <summary>
        /// Each plot proposes an axis fitting its own data; the surface can combine these
        /// suggestions.
        /// </summary>
        Axis SuggestXAxis();

        Axis SuggestYAxis();
    }

    /// <summary>
    /// This interface allows implementors to use more advanced brushes than solid colours.
    /// </summary>
    public interface IRectangleBrush
    {
        /// <summary>
        /// Gets the brush.
        /// </summary>
        /// <param name="rectangle">
        /// The rectangle to get the brush for. Implementors of this interface can use this rectangle in
        /// producing a brush that depends on the size of the drawing area for instance.
        /// </param>
        /// <returns>The brush specified by this interface implementor.</returns>
        Brush Get(Rectangle rectangle);
        /// <summary>
        /// Colour and Colour2 are the two colours a gradient brush blends between.
        /// </summary>
        Color Colour { get; }
        Color Colour2 { get; }
    }

    /// <summary>
    /// This interface is to be implemented by all plots that exist in a 2D cartesian coordinate space.
    /// </summary>
    public interface IPlot2D : IDrawable2D, IPlot
    {
        #region Public methods and properties

        /// <summary>
        /// Writes the plot's data as text into sb; with onlyInRegion set, only points inside region
        /// are written.
        /// </summary>
        void WriteData(System.Text.StringBuilder sb, RectangleD region, bool onlyInRegion);

        #endregion Public methods and properties
    }

    /// <summary>
    /// Transformations implement this interface.
    /// </summary>
    /// <remarks>A transformation is an object that is able to transform a point in the world space (ie
    /// data space) to a point in the physical space (ie a pixel location).
    /// </remarks>
    public interface ITransform2D
    {
        #region Public methods and properties

        /// <summary>
        /// Same as the PointD overload, with the coordinates passed separately.
        /// </summary>
        PointF Transform(double x, double y);

        /// <summary>
        /// Takes a point in the worldspace and transforms it into a point in the physical space.
        /// </summary>
        /// <param name="worldPoint">Worldpoint.</param>
        /// <returns>Physical point is returned.</returns>
        PointF Transform(PointD worldPoint);

        #endregion Public methods and properties
    }
}
