using System.ComponentModel;

namespace LanvaVan.Maths.CurveFitting
{
    /// <summary>
    /// This enum describes the way the users will be able to select 
    /// the points that will be used for curve fitting or the baseline.
    /// </summary>
    [TypeConverter(typeof(PointSelectionTypeConverter))]
    public enum PointSelection
    {
        /// <summary>
        /// Enabled the selection of points by clicking in the plot. 
        /// A point is recognized if it is in the close vicinity of an already existing LINA dataset point.
        /// Selected points will be snapped to the coordinate of that existing point.
        /// </summary>
        SnapToDataset,

        /// <summary>
        /// This allows the user to select any random point in the data plot, even when no actual data point exists at that location.
        /// If multiple input datasets are present in the plot, the user should click firstly on the dataset that will be used to curve fitting.
        /// </summary>
        SelectFreely
    }

}
