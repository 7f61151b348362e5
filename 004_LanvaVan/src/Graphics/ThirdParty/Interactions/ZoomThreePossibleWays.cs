/*
 * Zoom interaction with three modes. The mouse wheel and the keypad plus and minus keys zoom all
 * four axes through MouseWheelZoom2D. A press inside the plot area goes to the base rubberband
 * selection. A press on an axis outside that area starts a drag that rescales that axis on every
 * move. DoMouseDown sets the drag state (_dragging, _axis, _physicalAxis, _startPoint,
 * _lastPoint), DoMouseMove reads it, and DoMouseUp clears it. While a drag lasts, refresh is
 * suspended and a fine grid is shown as coarse.
 */
using System; 
using System.Drawing; 
using System.Windows.Forms;
using LanvaVan.NPlot;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
	/// <summary> 
	/// Allows the user to select three possible zoom interactions:
	/// 1. Zoom with mouse wheel
	/// 2. Zoom with mouse, drag axes in plot area	
	/// 3. Rubberband select
	/// </summary>
	public class ZoomThreePossibleWays : ZoomSelection
	{
		public ZoomThreePossibleWays()
		{
		}

		private float _sensitivity = 200;
		public float Sensitivity
		{
			get { return _sensitivity; }
			set
			{
				// Sensitivity is a divisor in DoMouseMove, so zero is rejected; larger values make
				// each pixel of drag zoom less.
				if (value == 0)
					throw new ArgumentException("Zero is not an allowed value");

				_sensitivity = value;
			}
		}

		private readonly bool _enableDragWithCtr = false;

		private LanvaVan.NPlot.Axis _axis;

		/// <summary>
		/// Holds XAxis2 only while the primary X axis is dragged, so that the secondary X axis
		/// copies its range.
		/// </summary>
		private LanvaVan.NPlot.Axis _axisX1X2Coupled;

		private bool _dragging = false;

		private Point _lastPoint;

		private PhysicalAxis _physicalAxis = null;

		private bool _origFine = false;

		private  IPeldaDor _peldaDor = null;

		public override void Reset()
		{
			_physicalAxis = null;
			_lastPoint = new Point();
			_dragging = false;
			_axis = null;

			base.Reset();
		}


		public override void DoMouseDown(MouseEventArgs e, Control ctr)
		{
			// The cast throws if the control is not an IPeldaDor.
			if (!((IPeldaDor) ctr).RightMouseMenuEnable)
				return;


			_peldaDor = ctr as IPeldaDor;

			if (e.Button == this.MouseButtonResponse)
			{
				PlotSurface2D s = (((NPlotSurface2D) ctr).InnerPlotSurface2D);

				// rubberband selection when mouse inside plotarea (not on top of axis)
				Rectangle boundingBox = s.PlotAreaBoundingBoxCache;

				// The comparisons are strict, so a press exactly on the bounding box edge falls
				// through to the axis hit test.
				if (e.X > boundingBox.Left)
					if (e.X < boundingBox.Right)
						if (e.Y > boundingBox.Top)
							if (e.Y < boundingBox.Bottom)
							{
								// During an axis drag, a press inside the plot area does not start
								// a rubberband.
								if (!_dragging)
									base.DoMouseDown(e, ctr);

								return;
							}

				if (this.SelectionInitiated)
					return;


				foreach (object o in s.HitTest(new Point(e.X, e.Y)))
				{
					if (o is Axis)
					{
						_dragging = true;

						// drag active

						_axis = (Axis) o;
						// A zero-length axis cannot be rescaled, because later code divides by
						// WorldLength, so the drag is abandoned.
						if (_axis.WorldLength == 0)
						{
							this.Reset();
							return;
						}

						if (s.PhysicalXAxisCache.Axis == _axis)
							_physicalAxis = s.PhysicalXAxisCache;
						else if (s.PhysicalYAxisCache.Axis == _axis)
							_physicalAxis = s.PhysicalYAxisCache;
						else if (s.PhysicalXAxis2Cache.Axis == _axis)
							_physicalAxis = s.PhysicalXAxis2Cache;
						else if (s.PhysicalYAxis2Cache.Axis == _axis)
							_physicalAxis = s.PhysicalYAxis2Cache;

						if (s.PhysicalXAxisCache.Axis == _axis)
							_axisX1X2Coupled = s.XAxis2;
						else
							_axisX1X2Coupled = null;

						// _startPoint stays fixed as the zoom anchor, while _lastPoint advances
						// with every move.
						_lastPoint = _startPoint = new Point(e.X, e.Y);

						if ((s.XAxis == _axis) || (s.XAxis2 == _axis))
							ctr.Cursor = Cursors.SizeWE;
						else
							ctr.Cursor = Cursors.SizeNS;

						NPlot2DPlot p = (NPlot2DPlot) ctr;
						// _origFine records the switch so that DoMouseUp can restore the fine
						// grid.
						if (p.GridType == GridType.Fine)
						{
							_origFine = true;
							p.SetGridType(GridType.Coarse);
						}
						// Stays suspended until DoMouseUp clears it.
						_peldaDor.SuspendRefresh = true;
						return;
					}
				}
			}
		}

		public override void DoMouseMove(MouseEventArgs e, Control ctr, KeyEventArgs lastKeyEventArgs)
		{
			if (e.Button == this.MouseButtonResponse && _dragging)
			{
				PlotSurface2D ps = (((NPlotSurface2D) ctr).InnerPlotSurface2D);
				NPlot2DPlot p = (NPlot2DPlot) ctr;

				if (!_enableDragWithCtr || lastKeyEventArgs == null || !lastKeyEventArgs.Control)
				{
					// Rightward and upward motion both count as positive; moving 5 right and 3
					// down gives 5 - 3 = 2.
					float deltaX =
						e.X - _lastPoint.X +
						-e.Y + _lastPoint.Y;

					if (deltaX == 0) return;

					_lastPoint = new Point(e.X, e.Y);

					// Only positive deltas are capped; with sensitivity 200, the cap is about
					// 66.7, and negative deltas are unbounded.
					if (deltaX > _sensitivity / 3)
						deltaX = _sensitivity / 3;

					p.CacheAxes(false);

					double change; // 2%-200%

					if (_axis is LogAxis)
					{
						// With deltaX 10 and sensitivity 200, change goes 10 → 0.1 → 1.1, so
						// WorldMin is multiplied by 1.1 and WorldMax divided by 1.1. A change
						// between 0 and 1 widens the range instead.
						change = 200d * deltaX / _sensitivity; // 2%...200%

						// convert % to change factor
						change *= 0.01; // -2..2
						change++; // -1..3

						double worldMin, worldMax;

						if (change < 0)
						{
							worldMin = _axis.WorldMin / -change;
							worldMax = _axis.WorldMax * -change;
						}
						else
						{
							worldMin = _axis.WorldMin * change;
							worldMax = _axis.WorldMax / change;
							// A narrowing step that would make min exceed max is ignored.
							if (worldMin > worldMax)
								return;
						}

						if (double.IsNegativeInfinity(worldMin) || double.IsPositiveInfinity(worldMin)
							|| double.IsNegativeInfinity(worldMax) || double.IsPositiveInfinity(worldMax))
							return;

						_axis.WorldMin = worldMin;
						_axis.WorldMax = worldMax;
					}
					else
					{
						if (_physicalAxis == null)
							return;

						if (deltaX > 0)
						{
							if (_axis.WorldLength == 0)
								return;
							// Narrowing stops when the axis centre is more than 1e8 axis lengths
							// from zero.
							if (Math.Abs((_axis.WorldMin + _axis.WorldMax) / 2 / _axis.WorldLength) > 100000000)
								return;
						}

						// With WorldLength 100, deltaX 10 and sensitivity 200, change =
						// 100*10/200*2 = 10. If the start point lies at a = 0.25, min rises by 2.5
						// and max falls by 7.5. The value under the start point stays at min+25,
						// so the zoom is anchored there.
						change = _axis.WorldLength * deltaX / _sensitivity; // 2%...200 %
						change *= 2;

						double
							a = (_physicalAxis.PhysicalToWorld(_startPoint, true) - _axis.WorldMin)
								/ _axis.WorldLength;

						_axis.WorldMin += a * change;
						_axis.WorldMax -= (1.0f - a) * change;

						// A growing range (deltaX < 0) widens the other axis to match, a shrinking
						// one narrows it, so the dragged axis leads.
						NPlot2DPlot.AdjustAxisRule isoMetricRule = deltaX < 0 ? NPlot2DPlot.AdjustAxisRule.TakeOuterValues : NPlot2DPlot.AdjustAxisRule.TakeInnerValues;
						NPlot2DPlot.AdjustIsoMetricAxis(p, false, isoMetricRule);
					}

					//now if X axis is moved X2 axis must be moved as well

					if (_axisX1X2Coupled != null && _axisX1X2Coupled != null)
					{
						_axisX1X2Coupled.WorldMin = _axis.WorldMin;
						_axisX1X2Coupled.WorldMax = _axis.WorldMax;
					}

					// Notifies the plot after each applied step.
					p.OnInteractionOccured(this);
				}
			}
			else if (e.Button == this.MouseButtonResponse && this.SelectionInitiated)
			{
				// Continues a rubberband that was started by the base class.
				base.DoMouseMove(e, ctr, lastKeyEventArgs);
			}
		}

		public override void DoMouseUp(MouseEventArgs e, Control ctr)
		{
			if (_dragging)
			{
				_dragging = false;
				// drag complete
				var p = (NPlot2DPlot) ctr;
				p.IsOriginalDimensions = false;
				_axis = null;
				_lastPoint = new Point();
				if (_origFine)
				{
					_origFine = false;
					p.SetGridType(GridType.Fine);
					// Redraws once with the fine grid back in place.
					p.Refresh(false);
				}
				ctr.Cursor = Cursors.Default;
				// _peldaDor was stored by the DoMouseDown that started the drag.
				_peldaDor.SuspendRefresh = false;
			}
			else if (this.SelectionInitiated)
			{
				base.DoMouseUp(e, ctr);
			}
		}


		public override void DoMouseWheel(MouseEventArgs e, UserControl ctr)
		{
			PlotSurface2D ps = (((NPlotSurface2D) ctr).InnerPlotSurface2D);
			if (ps == null)
				return;

			// zoom only when mouse inside plotarea (not on top of axis)
			if (e.X > ps.PlotAreaBoundingBoxCache.Left)
				if (e.X < ps.PlotAreaBoundingBoxCache.Right)
					if (e.Y > ps.PlotAreaBoundingBoxCache.Top)
						if (e.Y < ps.PlotAreaBoundingBoxCache.Bottom)
						{
							// Integer division by 120, the standard delta per wheel notch: -240
							// gives -2 steps, and partial deltas below 120 give 0.
							int numberOfZoomSteps = e.Delta / 120;
							ZoomAllAxes(ctr, numberOfZoomSteps);
						}

			// The base wheel handling runs even when the pointer is outside the plot area.
			base.DoMouseWheel(e, ctr);
		}

		public void ZoomAllAxes(UserControl ctr, int numberOfZoomSteps)
		{
			PlotSurface2D plotSurface2D = (((NPlotSurface2D) ctr).InnerPlotSurface2D);

			if (plotSurface2D == null)
				return;

			((NPlot2DPlot) ctr).CacheAxes(false);

			// The same step count is applied to each of the four axes, primary and secondary.
			MouseWheelZoom2D.AdjustAxis(plotSurface2D.XAxis, numberOfZoomSteps, ctr);
			MouseWheelZoom2D.AdjustAxis(plotSurface2D.YAxis, numberOfZoomSteps, ctr);
			MouseWheelZoom2D.AdjustAxis(plotSurface2D.XAxis2, numberOfZoomSteps, ctr);
			MouseWheelZoom2D.AdjustAxis(plotSurface2D.YAxis2, numberOfZoomSteps, ctr);

			((NPlotSurface2D) ctr).OnInteractionOccured(this);
		}

		public override void DoKeyDown(KeyEventArgs ke, UserControl ctr)
		{
			int numberOfZoomSteps = 1;

			NPlot2DPlot p = (NPlot2DPlot) ctr;

			// Ctrl doubles the steps, Shift triples them, and both together give 6.
			if (p.IsControlKeyDown) numberOfZoomSteps *= 2;

			if (p.IsShiftKeyDown) numberOfZoomSteps *= 3;

			// Add zooms by positive steps and Subtract by negative ones; any other key goes to the
			// base handler.
			if (ke.KeyCode == Keys.Add)
			{
				ZoomAllAxes(ctr, numberOfZoomSteps);
			}
			else if (ke.KeyCode == Keys.Subtract)
			{
				ZoomAllAxes(ctr, -numberOfZoomSteps);
			}
			else
				base.DoKeyDown(ke, ctr);
		}
	}
}
