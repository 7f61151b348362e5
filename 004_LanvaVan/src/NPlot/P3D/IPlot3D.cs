using System.Text;

namespace LanvaVan.NPlot.P3D
{
    /// <summary>
    /// This interface is the plot interface for the PlotSurface 3D.
    /// </summary>
    public interface IPlot3D : IDrawable3D, IPlot
    {
        /// <summary>
        /// Adds the Z axis to the X and Y suggestions that IPlot already gives.
        /// </summary>
        Axis SuggestZAxis(); 

        /// <summary>
        /// Same as the 2D WriteData, but with a 3D region.
        /// </summary>
        void WriteData(System.Text.StringBuilder sb, RectangleD3D region, bool onlyInRegion);
    }
}
