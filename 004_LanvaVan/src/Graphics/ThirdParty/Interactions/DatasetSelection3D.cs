/*
 * Finds which visible, non-fixed dataset has a point drawn nearest the mouse on a 3D plot, for the
 * dataset selection inherited from DatasetSelection2D. The base mouse-down handler calls the
 * overridden search, which casts the control to NPlotSurface3D. It then projects every data point
 * to screen pixels through the plot's 3D transformation, skips points outside the plot area, and
 * keeps the dataset of the nearest point found.
 */
using LanvaVan.NPlot;
using LanvaVan.NPlot.P3D;
using LanvaVan.NPlot.P3D.Transform3D;
using System.Drawing;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
	public class DatasetSelection3D : DatasetSelection2D
	{
		protected override int FindClosestDatasetWithinRange(NPlotSurface plot, Point findPoint, int range)
		{
			return FindClosestDatasetWithinRange3D((NPlotSurface3D)plot, findPoint, range);
		}

		private int FindClosestDatasetWithinRange3D(NPlotSurface3D plot, Point findPoint, int range)
		{
			int ci = -1;
			double dist = double.MaxValue;

			ITransform3D transform = plot.InnerPlotSurface3D.Transformation;
			// Without a transformation no point can be projected, so no dataset is selected.
			if (transform == null)
				return -1;
			// update PhysicalAxis references for main axes.
			transform.PhysicalXAxis.Axis = plot.InnerPlotSurface3D.XAxis;
			transform.PhysicalYAxis.Axis = plot.InnerPlotSurface3D.YAxis;
			transform.PhysicalZAxis.Axis = plot.InnerPlotSurface3D.ZAxis;

			for (int i = 0; i < _plot.Datasets.Count; i++)
			{
				if (_plot.Datasets[i].Visible && !_plot.Datasets[i].PlotStyleIsFixed)
				{
					SequenceAdapter3D saDataset = new SequenceAdapter3D(_plot.Datasets[i].X.Values, _plot.Datasets[i].Y.Values, _plot.Datasets[i].Z.Values);
					for (int j = 0; j < saDataset.Count; j++)
					{
						Point point = transform.WorldToPhysical2D(saDataset[j], AxisProjectionType.None);
						if (!IsOnVisiblePlotArea(plot.InnerPlotSurface.PlotAreaBoundingBoxCache, point))
						{
							// Skip all points that are not visible in 2D space.
							continue;
						}
						
						double xDiff = findPoint.X - point.X;
						double yDiff = findPoint.Y - point.Y;
						// This is the squared pixel distance, and it is compared with range
						// unchanged, so the range of 200 passed by the base class allows about
						// 14.1 pixels: an offset of (10, 10) gives 200 and is kept, while (11, 10)
						// gives 221 and returns -1.
						double distance = xDiff * xDiff + yDiff * yDiff;
						if (distance < dist)
						{
							// The strict comparison keeps the earlier dataset when two points are
							// equally near.
							ci = i;
							dist = distance;
						}
					}
				}
			}

			if (dist > range)
				return -1;
			return ci;
		}

		private bool IsOnVisiblePlotArea(Rectangle rect, PointF dataPoint)
		{
			// The one-pixel margin rejects points on or next to the border: with X = 50 and Width
			// = 300, only 51 < X < 349 is accepted.
			if (dataPoint.X <= rect.X + 1 || dataPoint.Y <= rect.Y + 1)
				return false;
			if (dataPoint.X >= rect.X + rect.Width - 1 || dataPoint.Y >= rect.Y + rect.Height - 1)
				return false;
			return true;
		}

	}
}
