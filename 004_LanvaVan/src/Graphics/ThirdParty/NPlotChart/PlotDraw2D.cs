using System.Drawing;
using System.Drawing.Drawing2D;
using LanvaVan.NPlot;
namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
	/// <summary>
	/// An abstract class defining the two function prototypes needed in
	/// all instances of the class and the highlighting parameters
	/// </summary>
	public abstract class PlotDraw2D
	{
	    private bool _highLight = false;

		#region abstract methods

		/// <summary>
		/// The drawable for the Y values on the bottom/left or bottom/right axes; Draw sets its
		/// data and label.
		/// </summary>
		public abstract BaseSequencePlot2D GetDrawableXY(NPlot2DDataset parent);
		/// <summary>
		/// The drawable for the Z values on the top/right axes; it is used only when ZUse is on.
		/// </summary>
		public abstract BaseSequencePlot2D GetDrawableXZ(NPlot2DDataset parent);
		#endregion

		/// <summary>
		/// GET and SET if the drawbaleXY is highlighted 
		/// </summary>
		public bool HighLight
		{
			get {return _highLight; }
			set { _highLight = value; }
		}


		/// <summary>
		/// Default orange highlighting color
		/// </summary>
		public Color HighLightColor
		{
			// The highlight color is fixed and cannot be set.
			get { return Color.Orange; }
		}

		/// <summary>
		/// Default 3px extrasize per direction
		/// </summary>
		public int HighLightExtraSize
		{
			// The value 3 is added in each direction, so a line 2 px wide is drawn 8 px wide when
			// highlighted.
			get { return 3; }
		}
	}
}
