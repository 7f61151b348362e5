using System.Collections.Generic;
using System.Text;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// BaseSequencePlot2D represents a 2d plot which works with simple double IList data sets.
	/// </summary>
	/// <remarks>
	/// <para>Note: This class could have been called BaseXYDataPlot.....</para>
	/// </remarks>
	public abstract class BaseSequencePlot2D : BasePlot2D
	{
		#region Public and Protected Properties

		/// <summary>
		/// Returns or sets the ordinate (y value) data.
		/// </summary>
		public IList<double> OrdinateData
		{
			get;
			set;
		}

		/// <summary>
		/// Returns or sets the abscissa (x value) data.
		/// </summary>
		public IList<double> AbscissaData
		{
			get;
			set;
		}

		#endregion

		/// <summary>
		/// A new adapter is built on every call, so axis suggestions and written data follow the
		/// current lists.
		/// </summary>
		public SequenceAdapter2D GetSequenceAdapter()
		{
			return new SequenceAdapter2D(AbscissaData, OrdinateData);
		}

		#region Public Methods

		public override Axis SuggestXAxis()
		{			
			return GetSequenceAdapter().SuggestXAxis();
		}

		public override Axis SuggestYAxis()
		{
			return GetSequenceAdapter().SuggestYAxis();
		}
		
		public override void WriteData(StringBuilder sb, RectangleD region, bool onlyInRegion)
		{
			// Each plot's data block starts with a "Label: " line ending in CRLF, even when the
			// label is empty.
			sb.Append("Label: ");
			sb.Append(this.Label);
			sb.Append("\r\n");
			GetSequenceAdapter().WriteData(sb, region, onlyInRegion);
		}

		#endregion
	}
}
