using System;
using System.Drawing;
using System.Text;


namespace LanvaVan.NPlot
{
	using Graphics = System.Drawing.Graphics;

	/// <summary>
	/// Summary description for BasePlot2D.
	/// </summary>
	public abstract class BasePlot2D : Drawable2D, IPlot2D
	{
		#region Public Properties

		/// <summary>
		/// Should the plot be shown in the legend.
		/// </summary>
		public bool ShowInLegend { get { return _showInLegend; } set { _showInLegend = value; } }

		/// <summary>
		/// The tag, also used in the legend if shown. Empty by default.
		/// </summary>
		public string Label { get { return _label; } set { _label = value; } }


		/// <summary>
		/// Stored as given and null by default. This class never reads it or checks it against
		/// DataMember.
		/// </summary>
		public object DataSource
		{
			get
			{
				return this._dataSource;
			}
			set
			{
				this._dataSource = value;
			}
		}

		/// <summary>
		/// Null by default, not empty. It is kept alongside DataSource with no validation here.
		/// </summary>
		public string DataMember
		{
			get
			{
				return this._dataMember;
			}
			set
			{
				this._dataMember = value;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Draws a sample of the plot in the legend.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="startEnd"></param>
		public abstract void DrawInLegend( Graphics g, Rectangle startEnd );

		/// <summary>
		/// Suggests a reasonable choice of x axis using default settings.
		/// </summary>
		/// <returns>The suggested x axis.</returns>
		public abstract Axis SuggestXAxis();

		/// <summary>
		/// Suggests a reasonable choice of y axis using default settings.
		/// </summary>
		/// <returns>The suggested y axis.</returns>
		public abstract Axis SuggestYAxis();

		/// <summary>
		/// Write out the plots data.
		/// </summary>
		/// <param name="sb">String builder to write to.</param>
		/// <param name="region">Region to use.</param>
		/// <param name="onlyInRegion">Include point in region only.</param>
		public virtual void WriteData( StringBuilder sb, RectangleD region, bool onlyInRegion )
		{
		}

		#endregion

		#region Private Data

		/// <summary>
		/// Plot tag, used in legend if shown. By default is empty.
		/// </summary>
		private string _label = string.Empty;

		/// <summary>
		/// Should the plot be shown in the legend.
		/// </summary>
		private bool _showInLegend = true;


        /// <summary>
        /// Nothing in this class reads it, so binding behaviour is left to derived plots.
        /// </summary>
        private object _dataSource = null;

        private string _dataMember = null;

		#endregion
	}
}
