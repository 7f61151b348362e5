/*
 * Stores a sequence of world points and draws it as connected segments, either on a 2D plot or
 * through a 3D transformation. Both Draw overloads walk the points in order and break the line at
 * NaN points. They grow a shared bounding box from each drawn segment through AddToBox and return
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using LanvaVan.NPlot.P3D;
using LanvaVan.NPlot.P3D.Transform3D;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// A poly line through given world points (two for a plain line), drawn with Pen on the 2D or
	/// 3D surface.
	/// </summary>
	[Serializable]
	public class LineItem : Drawable
	{
		private readonly List<PointD3D> _points = new List<PointD3D>();
		private Pen _pen = new Pen(Color.Black);

		public LineItem(PointD start, PointD end)
			: this(start.ToPointD3D(), end.ToPointD3D())
		{
		}

		public LineItem(PointD3D start, PointD3D end)
		{
			_points.Add(start);
			_points.Add(end);
		}

		public LineItem(IEnumerable xValues, IEnumerable yValues)
			: this(xValues, yValues, null)
		{
		}

		/// <summary>
		/// Points from the lists; the shortest list sets the count, and no z list gives z 0.
		/// </summary>
		public LineItem(IEnumerable xValues, IEnumerable yValues, IEnumerable zValues)
		{
			// Worked: three x values, two y values and no z list give two points, each with z 0.
			var x = ToList(xValues);
			var y = ToList(yValues);
			var z = ToList(zValues);
			int n = Math.Min(x.Count, y.Count);
			if (z.Count > 0)
				n = Math.Min(n, z.Count);
			for (int i = 0; i < n; ++i)
				_points.Add(new PointD3D(x[i], y[i], z.Count > 0 ? z[i] : 0.0));
		}

		private static List<double> ToList(IEnumerable values)
		{
			var list = new List<double>();
			if (values != null)
			{
				foreach (object v in values)
					list.Add(Convert.ToDouble(v));
			}
			return list;
		}

		public Pen Pen
		{
			get { return _pen; }
			set { _pen = value; }
		}

		public IList<PointD3D> Points
		{
			get { return _points; }
		}

		public override Rectangle Draw(System.Drawing.Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis)
		{
			_boundingBox = Rectangle.Empty;
			PointF? last = null;
			foreach (PointD3D p in _points)
			{
				// On an absolute axis the magnitude is plotted, so -3 and 3 land on the same
				// place.
				double x = xAxis.Axis.IsAbsolute ? Math.Abs(p.X) : p.X;
				double y = yAxis.Axis.IsAbsolute ? Math.Abs(p.Y) : p.Y;
				if (double.IsNaN(x) || double.IsNaN(y))
				{
					// Forgetting the previous point keeps a segment from being drawn across the
					// gap.
					last = null;
					continue;
				}
				// Only the x pixel of the x mapping and the y pixel of the y mapping are used.
				var pt = new PointF(xAxis.WorldToPhysical(x, false).X, yAxis.WorldToPhysical(y, false).Y);
				if (last.HasValue)
				{
					Utils.DrawLine(g, _pen, last.Value, pt);
					AddToBox(last.Value, pt);
				}
				last = pt;
			}
			return _boundingBox;
		}

		public override Rectangle Draw(System.Drawing.Graphics g, ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue)
		{
			_boundingBox = Rectangle.Empty;
			Pen pen = _pen;
			// Projections use a new pen with the given alpha; the stored pen is left unchanged.
			if (axisProjectionType != AxisProjectionType.None)
				pen = new Pen(Color.FromArgb(projectionAlphaValue, _pen.Color), _pen.Width);
			Point? last = null;
			foreach (PointD3D p in _points)
			{
				if (PointD3D.IsNaN(p))
				{
					last = null;
					continue;
				}
				Point pt = transformation.WorldToPhysical2D(p, axisProjectionType);
				if (last.HasValue)
				{
					Utils.DrawLine(g, pen, last.Value, pt);
					AddToBox(last.Value, pt);
				}
				last = pt;
			}
			return _boundingBox;
		}

		private void AddToBox(PointF a, PointF b)
		{
			// The +1 on the far edges keeps a purely horizontal or vertical segment from giving an
			// empty rectangle.
			var r = Rectangle.FromLTRB(
				(int)Math.Min(a.X, b.X), (int)Math.Min(a.Y, b.Y),
				(int)Math.Max(a.X, b.X) + 1, (int)Math.Max(a.Y, b.Y) + 1);
			_boundingBox = _boundingBox.IsEmpty ? r : Rectangle.Union(_boundingBox, r);
		}
	}
}
