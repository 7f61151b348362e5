using System;
using System.Drawing;
using LanvaVan.NPlot.MathExtra;

namespace LanvaVan.NPlot.P3D.Transform3D
{
	/// <summary>
	/// Maps world points of the 3D plot to pixels.
	/// </summary>
	public interface ITransform3D
	{
		/// <summary>
		/// The pixel of a world point; a projection type other than None first moves the point
		/// onto that face of the plot box.
		/// </summary>
		Point WorldToPhysical2D(PointD3D worldPoint, AxisProjectionType axisProjectionType);

		/// <summary>
		/// The rectangle the plot is drawn in.
		/// </summary>
		Rectangle PlotSurfaceBoundaries { get; }

		PhysicalAxis PhysicalXAxis { get; }

		PhysicalAxis PhysicalYAxis { get; }

		PhysicalAxis PhysicalZAxis { get; }
	}

	/// <summary>
	/// The transform of PlotSurface3D: each world value is mapped by its axis onto -1..1 (the plot
	/// box), the box is scaled and turned by the given matrices and projected onto the page
	/// (orthogonal, or perspective seen from a distance of 5 box half widths), centred in the
	/// plot area.
	/// </summary>
	public class PlotTransform3D : ITransform3D
	{
		private readonly Matrix3 _matrix;
		private readonly ProjectionType _projection;
		private readonly double _scale;
		private readonly PointF _center;
		private const double ViewDistance = 5.0;

		public PlotTransform3D(Rectangle plotSurfaceBoundaries, Axis xAxis, Axis yAxis, Axis zAxis, Matrix3 rotation, Matrix3 scale, ProjectionType projection)
		{
			PlotSurfaceBoundaries = plotSurfaceBoundaries;
			_matrix = Matrix3.Multiply(rotation ?? new Matrix3(), scale ?? new Matrix3());
			_projection = projection;
			// The turned box reaches sqrt(3) from its centre; some room is kept for the tick text.
			_scale = Math.Min(plotSurfaceBoundaries.Width, plotSurfaceBoundaries.Height) / 2.0 / 2.2;
			_center = new PointF(plotSurfaceBoundaries.X + plotSurfaceBoundaries.Width / 2.0f,
				plotSurfaceBoundaries.Y + plotSurfaceBoundaries.Height / 2.0f);

			PhysicalXAxis = new PhysicalAxis(xAxis, BoxToPhysical(-1, -1, -1), BoxToPhysical(1, -1, -1));
			PhysicalYAxis = new PhysicalAxis(yAxis, BoxToPhysical(-1, -1, -1), BoxToPhysical(-1, 1, -1));
			PhysicalZAxis = new PhysicalAxis(zAxis, BoxToPhysical(-1, -1, -1), BoxToPhysical(-1, -1, 1));
		}

		public Rectangle PlotSurfaceBoundaries { get; }

		public PhysicalAxis PhysicalXAxis { get; }

		public PhysicalAxis PhysicalYAxis { get; }

		public PhysicalAxis PhysicalZAxis { get; }

		/// <summary>
		/// Position of a world value in the box (-1 at the min end of the axis, 1 at the max).
		/// </summary>
		public static double ToBox(Axis axis, double world)
		{
			if (axis == null)
				return 0.0;
			return axis.WorldToPhysical3D(world, new PointD3D(-1, -1, -1), new PointD3D(1, 1, 1), false, true, false, false).X;
		}

		/// <summary>
		/// The world value at a box position.
		/// </summary>
		public static double FromBox(Axis axis, double box)
		{
			return axis.PhysicalToWorld(new PointF((float)box, 0f), new PointF(-1f, 0f), new PointF(1f, 0f), false);
		}

		/// <summary>
		/// The pixel of a point of the box.
		/// </summary>
		public Point BoxToPhysical(double bx, double by, double bz)
		{
			PointD3D v = _matrix.Transform(new PointD3D(bx, by, bz));
			double f = 1.0;
			if (_projection == ProjectionType.Perspective)
				f = ViewDistance / (ViewDistance - v.Z);
			double x = _center.X + v.X * _scale * f;
			double y = _center.Y + v.Y * _scale * f;
			if (!Utils.IsFinite(x) || !Utils.IsFinite(y))
				return new Point(int.MinValue, int.MinValue);
			return new Point((int)Math.Round(Math.Max(-1e6, Math.Min(1e6, x))), (int)Math.Round(Math.Max(-1e6, Math.Min(1e6, y))));
		}

		public Point WorldToPhysical2D(PointD3D worldPoint, AxisProjectionType axisProjectionType)
		{
			double bx = ToBox(PhysicalXAxis.Axis, worldPoint.X);
			double by = ToBox(PhysicalYAxis.Axis, worldPoint.Y);
			double bz = ToBox(PhysicalZAxis.Axis, worldPoint.Z);
			switch (axisProjectionType)
			{
				case AxisProjectionType.XY_ZMin: bz = -1; break;
				case AxisProjectionType.XY_ZMax: bz = 1; break;
				case AxisProjectionType.XZ_YMin: by = -1; break;
				case AxisProjectionType.XZ_YMax: by = 1; break;
				case AxisProjectionType.YZ_XMin: bx = -1; break;
				case AxisProjectionType.YZ_XMax: bx = 1; break;
			}
			return BoxToPhysical(bx, by, bz);
		}
	}
}
