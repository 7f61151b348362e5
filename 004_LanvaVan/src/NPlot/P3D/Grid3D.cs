using System.Collections.Generic;
using System.Drawing;
using LanvaVan.NPlot.P3D.Transform3D;

namespace LanvaVan.NPlot.P3D
{
	/// <summary>
	/// Grid of the 3D surface, drawn on the three faces of the plot box at the minimum ends.
	/// </summary>
	public class Grid3D : GridBase
	{
		public Grid3D(GridType type)
			: base(type)
		{
		}

		public void Draw(System.Drawing.Graphics g, PlotTransform3D t)
		{
			// For each axis (0 = x, 1 = y, 2 = z): lines on the two min faces that hold it.
			PhysicalAxis[] axes = { t.PhysicalXAxis, t.PhysicalYAxis, t.PhysicalZAxis };
			for (int a = 0; a < 3; ++a)
			{
				List<double> major, minor;
				GridPositions(axes[a].Axis, axes[a].PhysicalMin, axes[a].PhysicalMax, out major, out minor);
				DrawLines(g, t, a, minor, MinorGridPen);
				DrawLines(g, t, a, major, MajorGridPen);
			}
		}

		private static void DrawLines(System.Drawing.Graphics g, PlotTransform3D t, int axis, List<double> values, Pen pen)
		{
			PhysicalAxis pa = axis == 0 ? t.PhysicalXAxis : axis == 1 ? t.PhysicalYAxis : t.PhysicalZAxis;
			foreach (double v in values)
			{
				double b = PlotTransform3D.ToBox(pa.Axis, v);
				if (!Utils.IsFinite(b))
					continue;
				for (int other = 0; other < 3; ++other)
				{
					if (other == axis)
						continue;
					double[] s = { -1, -1, -1 };
					double[] e = { -1, -1, -1 };
					s[axis] = b;
					e[axis] = b;
					e[other] = 1;
					Utils.DrawLine(g, pen, t.BoxToPhysical(s[0], s[1], s[2]), t.BoxToPhysical(e[0], e[1], e[2]));
				}
			}
		}
	}
}
