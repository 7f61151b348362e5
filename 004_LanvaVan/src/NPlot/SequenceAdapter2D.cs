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

		private static void MinMax(IEnumerable<double> values, out double min, out double max)
		{
			min = double.NaN;
			max = double.NaN;
			foreach (double v in values)
			{
				if (double.IsNaN(v) || double.IsInfinity(v))
					continue;
				if (double.IsNaN(min) || v < min) min = v;
				if (double.IsNaN(max) || v > max) max = v;
			}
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
			double min, max;
			MinMax(Xs(), out min, out max);
			if (double.IsNaN(min))
				return new LinearAxis(0.0, 1.0);
			var a = new LinearAxis(min, max);
			if (min == max)
				a.IncreaseRange(0.08);
			return a;
		}

		/// <summary>
		/// A linear axis over the ordinate range, with 8 % room at each end.
		/// </summary>
		public Axis SuggestYAxis()
		{
			double min, max;
			MinMax(Ys(), out min, out max);
			if (double.IsNaN(min))
				return new LinearAxis(0.0, 1.0);
			var a = new LinearAxis(min, max);
			a.IncreaseRange(0.08);
			return a;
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
