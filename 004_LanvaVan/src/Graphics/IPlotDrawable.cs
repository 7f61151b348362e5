namespace LanvaVan.Graphics
{
    /// <summary>
    /// This interface represents the base class for Graphical plot items. IPlotDatasets, Line2D, Box2D, Ellipse2D are now all derived from this base class.<br/>
    /// </summary>
    public interface IPlotDrawable
    {
        /// <summary>
        /// Common shape of anything the plot draws, whether a dataset or a shape item.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// The underlying library object that does the actual drawing; its type depends on the
        /// implementation.
        /// </summary>
        object InternalDrawableObject { get; }

        LanvaVan.NPlot.PlotSurface.XAxisPosition XAxisPosition { get; }
        LanvaVan.NPlot.PlotSurface.YAxisPosition YAxisPosition { get; }
        LanvaVan.NPlot.PlotSurface.ZAxisPosition ZAxisPosition { get; }
        /// <summary>
        /// When true, this item takes part in working out the axis ranges.
        /// </summary>
        bool ScaleAxes { get; }
    }
}
