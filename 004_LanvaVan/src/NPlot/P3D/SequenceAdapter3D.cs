using System;
using System.Collections.Generic;
using System.Text;

namespace LanvaVan.NPlot.P3D
{
	/// <summary>
	/// Reads three value lists as 3D points; the shortest list sets the count.
	/// </summary>
	public class SequenceAdapter3D
	{
		private readonly IList<double> _x;
		private readonly IList<double> _y;
		private readonly IList<double> _z;

		public SequenceAdapter3D(IList<double> xData, IList<double> yData, IList<double> zData)
		{
			_x = xData;
			_y = yData;
			_z = zData;
		}

		public int Count
		{
			get
			{
				if (_x == null || _y == null || _z == null)
					return 0;
				return Math.Min(_x.Count, Math.Min(_y.Count, _z.Count));
			}
		}

		public double X(int i)
		{
			return _x[i];
		}

		public double Y(int i)
		{
			return _y[i];
		}

		public double Z(int i)
		{
			return _z[i];
		}

		public PointD3D this[int i]
		{
			get { return new PointD3D(_x[i], _y[i], _z[i]); }
		}

		private static Axis Suggest(IList<double> values, int count)
		{
			double min = double.NaN, max = double.NaN;
			for (int i = 0; i < count; ++i)
			{
				double v = values[i];
				if (!Utils.IsFinite(v))
					continue;
				if (double.IsNaN(min) || v < min) min = v;
				if (double.IsNaN(max) || v > max) max = v;
			}
			if (double.IsNaN(min))
				return new LinearAxis(0.0, 1.0);
			var a = new LinearAxis(min, max);
			if (min == max)
				a.IncreaseRange(0.08);
			return a;
		}

		public Axis SuggestXAxis()
		{
			return Suggest(_x, Count);
		}

		public Axis SuggestYAxis()
		{
			return Suggest(_y, Count);
		}

		public Axis SuggestZAxis()
		{
			return Suggest(_z, Count);
		}

		/// <summary>
		/// One "x\ty\tz" line (CRLF) per point; with onlyInRegion only the points in region.
		/// </summary>
		public void WriteData(StringBuilder sb, RectangleD3D region, bool onlyInRegion)
		{
			int n = Count;
			for (int i = 0; i < n; ++i)
			{
				PointD3D p = this[i];
				if (onlyInRegion && !region.Contains(p))
					continue;
				sb.Append(p.X.ToString());
				sb.Append("\t");
				sb.Append(p.Y.ToString());
				sb.Append("\t");
				sb.Append(p.Z.ToString());
				sb.Append("\r\n");
			}
		}
	}
}
