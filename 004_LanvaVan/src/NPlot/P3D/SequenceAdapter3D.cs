/*
 * Presents three parallel value lists as one sequence of 3D points for axis suggestion and text
 * export. The constructor keeps the list references, so every read goes to the lists as they are
 * at that moment. Count and every loop here stop at the shortest list, so extra values in a longer
 * list are ignored.
 */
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
				// Any null list makes the sequence empty rather than failing.
				if (_x == null || _y == null || _z == null)
					return 0;
				return Math.Min(_x.Count, Math.Min(_y.Count, _z.Count));
			}
		}

		public double X(int i)
		{
			// Reads the list directly, so valid indices are those of this list, not of Count.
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

		/// <summary>
		/// Yields only the first Count entries, so axis suggestions ignore the extra tail of a
		/// longer list.
		/// </summary>
		private IEnumerable<double> Values(IList<double> values)
		{
			int n = Count;
			for (int i = 0; i < n; ++i)
				yield return values[i];
		}

		public Axis SuggestXAxis()
		{
			return SequenceAdapter2D.SuggestAxis(Values(_x), false);
		}

		public Axis SuggestYAxis()
		{
			return SequenceAdapter2D.SuggestAxis(Values(_y), false);
		}

		public Axis SuggestZAxis()
		{
			return SequenceAdapter2D.SuggestAxis(Values(_z), false);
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
				// The region is consulted only when onlyInRegion is set; otherwise every point is
				// written.
				if (onlyInRegion && !region.Contains(p))
					continue;
				// double.ToString() formats with the current culture, so the decimal separator
				// follows the user's settings.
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
