using System;
using System.Collections.Generic;
using System.Text;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// Reads a plot's data as points: ordinate i against abscissa i, or against i when there is no
	/// abscissa list.
	/// </summary>
	public class SequenceAdapter2D
	{
		private readonly IList<double> _abscissa;
		private readonly IList<double> _ordinate;

		public SequenceAdapter2D(IList<double> abscissaData, IList<double> ordinateData)
		{
			_abscissa = abscissaData;
			_ordinate = ordinateData;
		}

		/// <summary>
		/// Points that have an ordinate (and an abscissa, when there is an abscissa list).
		/// </summary>
		public int Count
		{
			get
			{
				if (_ordinate == null)
					return 0;
				if (_abscissa == null)
					return _ordinate.Count;
				return Math.Min(_abscissa.Count, _ordinate.Count);
			}
		}

		public double X(int i)
		{
			return _abscissa == null ? i : _abscissa[i];
		}

		public double Y(int i)
		{
			return _ordinate[i];
		}

		public PointD this[int i]
		{
			get { return new PointD(X(i), Y(i)); }
		}

		/// <summary>
		/// A linear axis over the range of the finite values (0 to 1 where there are none); a single
		/// value, or with widen any range, is widened by 8 % at each end. Values all 0 give no scale:
		/// they stay 0..0 (the surface widens an axis still that short when it draws), so a flat curve
		/// at 0 does not stretch the axis it shares with other curves to -1..1.
		/// </summary>
		internal static Axis SuggestAxis(IEnumerable<double> values, bool widen)
		{
			double min = double.NaN, max = double.NaN;
			foreach (double v in values)
			{
				if (!Utils.IsFinite(v))
					continue;
				if (double.IsNaN(min) || v < min) min = v;
				if (double.IsNaN(max) || v > max) max = v;
			}
			if (double.IsNaN(min))
				return new LinearAxis(0.0, 1.0);
			var a = new LinearAxis(min, max);
			if ((widen || min == max) && (min != 0.0 || max != 0.0))
				a.IncreaseRange(0.08);
			return a;
		}

		private IEnumerable<double> Xs()
		{
			int n = Count;
			for (int i = 0; i < n; ++i)
				yield return X(i);
		}

		private IEnumerable<double> Ys()
		{
			int n = Count;
			for (int i = 0; i < n; ++i)
				yield return Y(i);
		}

		/// <summary>
		/// A linear axis over the abscissa range; a single value is widened a little.
		/// </summary>
		public Axis SuggestXAxis()
		{
			return SuggestAxis(Xs(), false);
		}

		/// <summary>
		/// A linear axis over the ordinate range, with 8 % room at each end.
		/// </summary>
		public Axis SuggestYAxis()
		{
			return SuggestAxis(Ys(), true);
		}

		/// <summary>
		/// One "x\ty" line (CRLF) per point; with onlyInRegion only the points inside region.
		/// </summary>
		public void WriteData(StringBuilder sb, RectangleD region, bool onlyInRegion)
		{
			int n = Count;
			for (int i = 0; i < n; ++i)
			{
				double x = X(i);
				double y = Y(i);
				if (onlyInRegion &&
					!(x >= region.X && x <= region.X + region.Width && y >= region.Y && y <= region.Y + region.Height))
				{
					continue;
				}
				sb.Append(x.ToString());
				sb.Append("\t");
				sb.Append(y.ToString());
				sb.Append("\r\n");
			}
		}
	}
}
