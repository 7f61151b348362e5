using System;
using System.Windows.Forms;
using System.Drawing;
using LanvaVan.NPlot;
using LanvaVan.Utils;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
	/// <summary>
	/// Rubber-band selection of an X range. The band always spans the full height of the plot
	/// area. On release the range either becomes the new X axis limits (ZoomIntoSelection) or is
	/// reported in world units, like a line selection, through OnLineSelect.
	/// </summary>
	public class HorizontalRangeSelection : ZoomSelection
	{
		private bool _zoomIntoSelection = true;

		public bool ZoomIntoSelection
		{
			get { return _zoomIntoSelection; }
			set { _zoomIntoSelection = value; }
		}

		public override void DoMouseDown(MouseEventArgs e, Control ctr)
		{
			Rectangle r = ((NPlotSurface2D)ctr).InnerPlotSurface2D.PlotAreaBoundingBoxCache;

			// A range starts only on a press strictly inside the plot area.
			if (e.Button == MouseButtonResponse && e.X > r.Left && e.X < r.Right && e.Y > r.Top && e.Y < r.Bottom)
			{
				((IPeldaDor)ctr).SuspendRefresh = true;
				ctr.Cursor = Cursors.SizeWE;

				_selectionInitiated = true;
				_startPoint = new Point(e.X, r.Top);
				_endPoint = _unset;
			}
		}

		public override void DoMouseMove(MouseEventArgs e, Control ctr, KeyEventArgs lastKeyEventArgs)
		{
			if (e.Button == MouseButtonResponse && SelectionInitiated)
			{
				Rectangle r = ((NPlotSurface2D)ctr).InnerPlotSurface2D.PlotAreaBoundingBoxCache;

				// The previous band is XOR-ed again to erase it before the new one is drawn.
				if (_endPoint != _unset)
				{
					DrawRubberBand(_startPoint, _endPoint, ctr);
				}

				_endPoint = new Point(e.X, r.Bottom);
				DrawRubberBand(_startPoint, _endPoint, ctr);
			}
		}

		public override void DoMouseUp(MouseEventArgs e, Control ctr)
		{
			if (SelectionInitiated)
			{
				if (e.Button == MouseButtonResponse)
				{
					NPlotSurface2D optionsctr = (NPlotSurface2D)ctr;
					PlotSurface2D ips = optionsctr.InnerPlotSurface2D;
					Rectangle r = ips.PlotAreaBoundingBoxCache;

					// Erases the last band drawn while moving.
					if (_endPoint != _unset)
					{
						DrawRubberBand(_startPoint, _endPoint, ctr);
					}

					Point minNPoint = new Point(Math.Min(_startPoint.X, e.X), r.Top);
					Point maxNPoint = new Point(Math.Max(_startPoint.X, e.X), r.Bottom);

					// A click with no horizontal move selects nothing.
					if (minNPoint.X != maxNPoint.X)
					{
						if (_zoomIntoSelection)
						{
							optionsctr.CacheAxes();
							int adjustCounter = ips.PhysicalXAxisCache.SetWorldLimitsFromPhysical(minNPoint, maxNPoint);
							ips.PhysicalXAxis2Cache.SetWorldLimitsFromPhysical(minNPoint, maxNPoint);

							if (adjustCounter > 0)
							{
								optionsctr.ShowToolTipMessage(Properties.Resource.NoZoomSelected);
							}

							try
							{
								optionsctr.OnInteractionOccured(this);
							}
							catch (GraphicsOverflowException)
							{
								((NPlot2DPlot)ctr).ZoomBackOneStep();
							}
						}
						else
						{
							// Both ends of the range, at the height of the press, against each Y
							// axis.
							Point start = new Point(minNPoint.X, Math.Max(r.Top, Math.Min(r.Bottom, e.Y)));
							Point end = new Point(maxNPoint.X, start.Y);

							XYPosition leftStart = new XYPosition(-1, ips.PhysicalXAxisCache.PhysicalToWorld(start, true), ips.PhysicalYAxisCache.PhysicalToWorld(start, true));
							XYPosition leftEnd = new XYPosition(-1, ips.PhysicalXAxisCache.PhysicalToWorld(end, true), ips.PhysicalYAxisCache.PhysicalToWorld(end, true));
							XYPosition rightStart = new XYPosition(-1, ips.PhysicalXAxisCache.PhysicalToWorld(start, true), ips.PhysicalYAxis2Cache.PhysicalToWorld(start, true));
							XYPosition rightEnd = new XYPosition(-1, ips.PhysicalXAxisCache.PhysicalToWorld(end, true), ips.PhysicalYAxis2Cache.PhysicalToWorld(end, true));

							((IPeldaDor)ctr).SuspendRefresh = false;
							ctr.Cursor = Cursors.Default;
							Reset();

							((IPeldaDor)ctr).OnLineSelect(new SelectPointsEventArgs(leftStart, leftEnd, rightStart, rightEnd));
							return;
						}
					}

					((IPeldaDor)ctr).SuspendRefresh = false;
				}

				ctr.Cursor = Cursors.Default;
				Reset();
			}
		}
	}
}
