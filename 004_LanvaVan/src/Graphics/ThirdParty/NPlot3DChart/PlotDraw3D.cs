/*
 * Base class for the per-style 3D drawers. A subclass builds a BaseSequencePlot3D from a dataset
 * in GetDrawable, using the HighLight flag set here together with the fixed highlight color and
 * extra size.
 */
using System.Drawing;
using LanvaVan.NPlot.P3D;

namespace LanvaVan.Graphics.ThirdParty.NPlot3DChart
{
    public abstract class PlotDraw3D
    {
        private bool _highLight;

        #region PlotDraw3D Members

        public abstract BaseSequencePlot3D GetDrawable(NPlot3DDataset parent);

        public bool HighLight
        {
            get { return _highLight; }
            set { _highLight = value; }
        }
        public Color HighLightColor
        {
            get { return Color.Orange; }
        }
        public int HighLightExtraSize
        {
            get { return 3; }
        }
        #endregion
    }
}
