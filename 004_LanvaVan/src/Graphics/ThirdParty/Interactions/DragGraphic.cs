using System;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.NPlot;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
	/// <summary>
	/// Interaction that allows to change axes by mouse-dragging in 2D-Plot.
	/// </summary>
	public class DragGraphic : ExtendedInteraction
	{
		/// <summary>
		/// Starting point of mouse-dragging.
		/// </summary>
		private Point _lastPoint = new Point(-1, -1);
		/// <summary>
		/// Remembers that the grid was fine before the drag, so that mouse-up can restore it.
		/// </summary>
		private bool _origFine;

		// Konstanten für Geschwindigkeitsberechnung.
		private const double zoomRatio = 0.05;

		/// <summary>
		/// Bounds for the multiplicative step on logarithmic axes: each move scales the limits by
		/// at most ±5 %.
		/// </summary>
		private const double minRatio = 0.95;
		private const double maxRatio = 1.05;
		/// <summary>
		/// Fraction of the axis length moved per arrow-key step on linear axes, and the per-pixel
		/// gain in the logarithmic drag formula.
		/// </summary>
		private const double percentage = 0.05;

		public override void Reset()
		{
			base.Reset();
			_lastPoint = _unset;
		}

		/// <summary>
		/// Initializes mouse-dragging.
		/// </summary>
		/// <param name="e">EventArgument containing mouse coordinates.</param>
		/// <param name="ctr">Calling instance.</param>
		public override void DoMouseDown(MouseEventArgs e, Control ctr)
		{
			if (e.Button == MouseButtonResponse)
			{
				NPlot2DPlot plot = ctr as NPlot2DPlot;
				PlotSurface ps = plot.InnerPlotSurface;
				// Dragging only starts when the press is strictly inside the plot area; a press on
				// the axes or margins is ignored.
				if (e.X > ps.PlotAreaBoundingBoxCache.Left)
				if (e.X < ps.PlotAreaBoundingBoxCache.Right)
				if (e.Y > ps.PlotAreaBoundingBoxCache.Top)
				if (e.Y < ps.PlotAreaBoundingBoxCache.Bottom)
				{
					// Cursor Orientation for Axes
					if (plot.AxesCoupled == AxesCoupling.IsoTropic)
					{
						ctr.Cursor = Cursors.NoMoveHoriz;
					}
					else
					{
						ctr.Cursor = Cursors.NoMove2D;
					}

					_selectionInitiated = true;
					_lastPoint.X = e.X;
					_lastPoint.Y = e.Y;

					// Change the Grid Type of xy-Plots from fine to coarse while dragging.
					if (plot.GridType == GridType.Fine)
					{
						_origFine = true;
						plot.SetGridType(GridType.Coarse);
					}
				}
			}
		}

		/// <summary>
		/// Performs actual dragging based on calculated difference, that is assigned to the axes' limits.
		/// NPlot2DPlot-Axes: 0 = X-Axis, 1 = Y-Axis, 2 = Y-Axis 
		/// </summary>
		/// <param name="e">EventArgument containing mouse coordinates.</param>
		/// <param name="ctr">Calling instance.</param>
		public override void DoMouseMove(MouseEventArgs e, Control ctr, KeyEventArgs lastKeyEventArgs)
		{
			if (e.Button == MouseButtonResponse && SelectionInitiated)
			{
				NPlot2DPlot plot = (NPlot2DPlot)ctr;
				PlotSurface2D ps2D = plot.InnerPlotSurface2D;

				// Calculate Difference.
				int xAxis = e.X - _lastPoint.X;
				int yMainAxis = e.Y - _lastPoint.Y;
				int yAxis = yMainAxis;

                int mainX = 0;
                int mainY = 1;
                int nextY = 1;

                if (plot.Axes.Length > 2)
                    nextY = 2;

				// A reversed axis inverts the direction of the delta so that the content follows
				// the mouse.
				if (xAxis != 0 && plot.Axes[mainX].Reversed) xAxis = -xAxis;
				if (yMainAxis != 0)
				{
					if (plot.Axes[mainY].Reversed) yMainAxis = -yMainAxis;
					if (plot.Axes[nextY].Reversed) yAxis = -yAxis;
				}

				// The axis caches are refreshed before the PixelWorldLength values are read.
				plot.CacheAxes(false);

				// Adjustment for X-Axes
				if (plot.Axes[mainX].AxisType == AxisType.LogarithmicAbsolute)
				{
                    // temp variable
                    double percentFactor;

					// calculate the percentage for the movement for each x1 and x2
					if (ps2D.XAxis != null && ps2D.PhysicalXAxisCache != null)
					{
						// calculate percentage for x1
                        double absLength = Math.Abs(Math.Log10(Math.Abs(ps2D.XAxis.WorldMax - ps2D.XAxis.WorldMin)));
						// For example, a range of 1 to 1000 gives |log10(999)| ≈ 3, so a 1-pixel
						// move gives 1 − 3 × 1 × 0.05 = 0.85, which is clamped to 0.95. Nearly
						// every move therefore hits the ±5 % bound.
						percentFactor = (1 - (absLength * xAxis) * percentage);

						// make sure that ratio as well as minimum and maximum values for
						// dataset limitation are still in bounds
						if (percentFactor < minRatio)
							percentFactor = minRatio;
						else if (percentFactor > maxRatio) 
							percentFactor = maxRatio;

						// actual axes modification
					    ps2D.XAxis.WorldMin = ps2D.XAxis.WorldMin * percentFactor;
						ps2D.XAxis.WorldMax = ps2D.XAxis.WorldMax * percentFactor;
					}
					if (ps2D.XAxis2 != null && ps2D.PhysicalXAxis2Cache != null)
					{
						// calculate percentage for x2
                        double absLength = Math.Abs(Math.Log10(Math.Abs(ps2D.XAxis2.WorldMax - ps2D.XAxis2.WorldMin)));
                        percentFactor = (1 - (absLength * xAxis) * percentage);

						// make sure that ratio as well as minimum and maximum values for
						// dataset limitation are still in bounds
						if (percentFactor < minRatio) 
							percentFactor = minRatio;
						else if(percentFactor > maxRatio) 
							percentFactor = maxRatio;

						// actual axes modification
						ps2D.XAxis2.WorldMin = ps2D.XAxis2.WorldMin * percentFactor;
						ps2D.XAxis2.WorldMax = ps2D.XAxis2.WorldMax * percentFactor;
					}
				}
				else
				{
					if (ps2D.XAxis != null && ps2D.PhysicalXAxisCache != null)
					{
						// Subtracting moves the view opposite to the mouse, so the data appears to
						// follow the cursor.
						ps2D.XAxis.WorldMin -= ps2D.PhysicalXAxisCache.PixelWorldLength * xAxis;
						ps2D.XAxis.WorldMax -= ps2D.PhysicalXAxisCache.PixelWorldLength * xAxis;
					}

					if (ps2D.XAxis2 != null && ps2D.PhysicalXAxis2Cache != null)
					{
						ps2D.XAxis2.WorldMin -= ps2D.PhysicalXAxis2Cache.PixelWorldLength * xAxis;
						ps2D.XAxis2.WorldMax -= ps2D.PhysicalXAxis2Cache.PixelWorldLength * xAxis;
					}
				}

				// Adjustment for Y-Axes
				if (plot.Axes[mainY].AxisType == AxisType.LogarithmicAbsolute)
				{
                    // temp variable
                    double percentFactor;

					// calculate the percentage for the movement for y1
					if (ps2D.YAxis != null && ps2D.PhysicalYAxisCache != null)
					{
						// calculate percentage for y1
						double absLength = Math.Abs(Math.Log10(Math.Abs(ps2D.YAxis.WorldMax - ps2D.YAxis.WorldMin)));
						// Y uses + where X uses −, because screen Y grows downward.
						percentFactor = (1 + (absLength * yMainAxis) * percentage);

						// make sure that ratio as well as minimum and maximum values for
						// dataset limitation are still in bounds
						if (percentFactor < minRatio) 
							percentFactor = minRatio;
						else if(percentFactor > maxRatio) 
							percentFactor = maxRatio;

						// actual axes modification
						ps2D.YAxis.WorldMin = ps2D.YAxis.WorldMin * percentFactor;
						ps2D.YAxis.WorldMax = ps2D.YAxis.WorldMax * percentFactor;
					}
				}
				else if (plot.AxesCoupled != AxesCoupling.IsoTropic)
				{
					if (ps2D.YAxis != null && ps2D.PhysicalYAxisCache != null)
					{
						ps2D.YAxis.WorldMin += ps2D.PhysicalYAxisCache.PixelWorldLength * yMainAxis;
						ps2D.YAxis.WorldMax += ps2D.PhysicalYAxisCache.PixelWorldLength * yMainAxis;
					}
				}

                // The second Y axis is index 2 only when more than two axes exist; otherwise nextY
                // aliases the primary Y axis (index 1), and its settings drive YAxis2.
                if (plot.Axes[nextY].AxisType == AxisType.LogarithmicAbsolute)
                {
                    // temp variable
                    double percentFactor;

                    // calculate the percentage for the movement for y2
                    if (ps2D.YAxis2 != null && ps2D.PhysicalYAxis2Cache != null)
                    {
                        // calculate percentage for y2
                        double absLength = Math.Abs(Math.Log10(Math.Abs(ps2D.YAxis2.WorldMax - ps2D.YAxis2.WorldMin)));
                        percentFactor = (1 + (absLength * yAxis) * percentage);

                        // make sure that ratio as well as minimum and maximum values for
                        // dataset limitation are still in bounds
                        if (percentFactor < minRatio)
                            percentFactor = minRatio;
                        else if (percentFactor > maxRatio) 
                            percentFactor = maxRatio;

                        // actual axes modification
                        ps2D.YAxis2.WorldMin = ps2D.YAxis2.WorldMin * percentFactor;
                        ps2D.YAxis2.WorldMax = ps2D.YAxis2.WorldMax * percentFactor;
                    }
                }
                else if (ps2D.YAxis2 != null && ps2D.PhysicalYAxis2Cache != null)
                {
                    ps2D.YAxis2.WorldMin += ps2D.PhysicalYAxis2Cache.PixelWorldLength * yAxis;
                    ps2D.YAxis2.WorldMax += ps2D.PhysicalYAxis2Cache.PixelWorldLength * yAxis;
                }

				NPlot2DPlot.AdjustAxisRule adjustAxisRule = NPlot2DPlot.AdjustAxisRule.YAxisFollowsXAxis;
				// Re-applies the axis coupling after the shift, with X as the leading axis.
				NPlot2DPlot.AdjustIsoMetricAxis(plot, false, adjustAxisRule);

				// Store Current Point as Last Point for Next Move.
				_lastPoint = new Point(e.X, e.Y);
				plot.OnInteractionOccured(this);
			}
		}

		/// <summary>
		/// Ends mouse-dragging.
		/// </summary>
		/// <param name="e">EventArgument containing mouse coordinates.</param>
		/// <param name="ctr">Calling instance.</param>
		public override void DoMouseUp(MouseEventArgs e, Control ctr)
		{
			if (e.Button == MouseButtonResponse)
			{
				// Releasing a different button leaves the cursor unchanged but still ends an
				// active drag below.
				ctr.Cursor = Cursors.Default;
			}
			if (SelectionInitiated)
			{
				Reset();
				if (_origFine)
				{
					_origFine = false;
					NPlot2DPlot plot = (NPlot2DPlot)ctr;
					plot.SetGridType(GridType.Fine);
					plot.Refresh(false);
				}
			}
		}
        /// <summary>
        /// Arrow keys pan by 5 % of the axis length (linear) or by a factor of 1.05 (logarithmic).
        /// Home restores the original dimensions. Other keys are ignored.
        /// </summary>
        public override void DoKeyDown(KeyEventArgs ke, UserControl ctr)
        {
            if (ke.KeyCode != Keys.Left &&
           ke.KeyCode != Keys.Right &&
           ke.KeyCode != Keys.Up &&
           ke.KeyCode != Keys.Down &&
           ke.KeyCode != Keys.Home)
                return;

            NPlot2DPlot plot = (NPlot2DPlot)ctr;
            PlotSurface2D ps2D = plot.InnerPlotSurface2D;

            if (ke.KeyCode == Keys.Home)
            {
                // reset to loaded data bounding box using home-key
                plot.OriginalDimensions();
                return;
            }

            // Calculate the speed of the move
            double speedFactor = 1.0;
            // The modifiers multiply: Control gives 2×, Shift gives 3×, and both give 6×.
            if (plot.IsControlKeyDown)
                speedFactor = speedFactor * 2;
            if (plot.IsShiftKeyDown)
                speedFactor = speedFactor * 3;

            if (ke.KeyCode == Keys.Left)
            {
                if (plot.Axes[0].AxisType == AxisType.LogarithmicAbsolute)
                {
                    // On logarithmic axes, speedFactor becomes the exponent of the per-step ratio.
                    // For example, with Shift, 1.05³ ≈ 1.16, so the limits are multiplied by
                    // about 1.16 in a single step.
                    speedFactor = Math.Pow(maxRatio, speedFactor);

                    // calculate difference and compare with limitation
                    if (ps2D.XAxis != null)
                    {
                        ps2D.XAxis.WorldMin = ps2D.XAxis.WorldMin * speedFactor;
                        ps2D.XAxis.WorldMax = ps2D.XAxis.WorldMax * speedFactor;
                    }
                    if (ps2D.XAxis2 != null)
                    {
                        ps2D.XAxis2.WorldMin = ps2D.XAxis2.WorldMin * speedFactor;
                        ps2D.XAxis2.WorldMax = ps2D.XAxis2.WorldMax * speedFactor;
                    }   
                }
                else
                {
                    // calculate speed difference and compare with limitation
                    if (ps2D.XAxis != null)
                    {
                        // For example, an axis from 0 to 200 with Control pressed gives 200 × 0.05
                        // × 2 = 20, so it shifts to 20–220.
                        double difference = Math.Abs(ps2D.XAxis.WorldLength) * percentage * speedFactor;
                        ps2D.XAxis.WorldMin = ps2D.XAxis.WorldMin + difference;
                        ps2D.XAxis.WorldMax = ps2D.XAxis.WorldMax + difference;
                    }
                    if (ps2D.XAxis2 != null)
                    {
                        double difference = Math.Abs(ps2D.XAxis2.WorldLength) * percentage * speedFactor;
                        ps2D.XAxis2.WorldMin = ps2D.XAxis2.WorldMin + difference;
                        ps2D.XAxis2.WorldMax = ps2D.XAxis2.WorldMax + difference;
                    }  
                    // Coupling is re-applied only in the linear branch for X keys; after a
                    // logarithmic X step the coupling is not re-applied.
                    NPlot2DPlot.AdjustAxisRule adjustAxisRule = NPlot2DPlot.AdjustAxisRule.YAxisFollowsXAxis;
                    NPlot2DPlot.AdjustIsoMetricAxis(plot, false, adjustAxisRule);
                }
            }
            else if (ke.KeyCode == Keys.Right)
            {
                if (plot.Axes[0].AxisType == AxisType.LogarithmicAbsolute)
                {
                    speedFactor = Math.Pow(maxRatio, speedFactor);

                    // calculate difference and compare with limitation
                    if (ps2D.XAxis != null)
                    {
                        ps2D.XAxis.WorldMin = ps2D.XAxis.WorldMin / speedFactor;
                        ps2D.XAxis.WorldMax = ps2D.XAxis.WorldMax / speedFactor;
                    }
                    if (ps2D.XAxis2 != null)
                    {
                        ps2D.XAxis2.WorldMin = ps2D.XAxis2.WorldMin / speedFactor;
                        ps2D.XAxis2.WorldMax = ps2D.XAxis2.WorldMax / speedFactor;
                    }
                }
                else
                {
                    // calculate speed difference and compare with limitation
                    if (ps2D.XAxis != null)
                    {
                        double difference = Math.Abs(ps2D.XAxis.WorldLength) * percentage * speedFactor;
                        ps2D.XAxis.WorldMin = ps2D.XAxis.WorldMin - difference;
                        ps2D.XAxis.WorldMax = ps2D.XAxis.WorldMax - difference;
                    }
                    if (ps2D.XAxis2 != null)
                    {
                        double difference = Math.Abs(ps2D.XAxis2.WorldLength) * percentage * speedFactor;
                        ps2D.XAxis2.WorldMin = ps2D.XAxis2.WorldMin - difference;
                        ps2D.XAxis2.WorldMax = ps2D.XAxis2.WorldMax - difference;
                    }  
                    NPlot2DPlot.AdjustAxisRule adjustAxisRule = NPlot2DPlot.AdjustAxisRule.YAxisFollowsXAxis;
                    NPlot2DPlot.AdjustIsoMetricAxis(plot, false, adjustAxisRule);
                }
            }
            else if (ke.KeyCode == Keys.Down)
            {
                // calculate difference and compare with limitation
                if (plot.Axes[1].AxisType == AxisType.LogarithmicAbsolute)
                {
                    double logFactor = Math.Pow(maxRatio, speedFactor);
                
                    if (ps2D.YAxis != null)
                    {
                        ps2D.YAxis.WorldMin = ps2D.YAxis.WorldMin * logFactor;
                        ps2D.YAxis.WorldMax = ps2D.YAxis.WorldMax * logFactor;
                    }
                }
                else
                {
                    // calculate speed difference and compare with limitation
                    if (ps2D.YAxis != null)
                    {
                        double difference = Math.Abs(ps2D.YAxis.WorldLength) * percentage * speedFactor;
                        ps2D.YAxis.WorldMin = ps2D.YAxis.WorldMin + difference;
                        ps2D.YAxis.WorldMax = ps2D.YAxis.WorldMax + difference;
                    }
                }

                // The same index rule as in dragging: without a third axis, the primary Y axis
                // type decides how YAxis2 moves.
                int nextY = 1;
                if (plot.Axes.Length > 2)
                    nextY = 2;

                // calculate difference and compare with limitation
                if (plot.Axes[nextY].AxisType == AxisType.LogarithmicAbsolute)
                {
                    double logFactor = Math.Pow(maxRatio, speedFactor);

                    if (ps2D.YAxis2 != null)
                    {
                        ps2D.YAxis2.WorldMin = ps2D.YAxis2.WorldMin * logFactor;
                        ps2D.YAxis2.WorldMax = ps2D.YAxis2.WorldMax * logFactor;
                    }
                }
                else
                {
                    // calculate speed difference and compare with limitation
                    if (ps2D.YAxis2 != null)
                    {
                        double difference = Math.Abs(ps2D.YAxis2.WorldLength) * percentage * speedFactor;
                        ps2D.YAxis2.WorldMin = ps2D.YAxis2.WorldMin + difference;
                        ps2D.YAxis2.WorldMax = ps2D.YAxis2.WorldMax + difference;
                    }
                }

                // For vertical keys, X follows Y when the coupling is re-applied.
                NPlot2DPlot.AdjustAxisRule adjustAxisRule = NPlot2DPlot.AdjustAxisRule.XAxisFollowsYAxis;
                NPlot2DPlot.AdjustIsoMetricAxis(plot, false, adjustAxisRule);
            }
            else if (ke.KeyCode == Keys.Up)
            {
                // calculate difference and compare with limitation
                if (plot.Axes[1].AxisType == AxisType.LogarithmicAbsolute)
                {
                    double logFactor = Math.Pow(maxRatio, speedFactor);

                    if (ps2D.YAxis != null)
                    {
                        ps2D.YAxis.WorldMin = ps2D.YAxis.WorldMin / logFactor;
                        ps2D.YAxis.WorldMax = ps2D.YAxis.WorldMax / logFactor;
                    }
                }
                else
                {
                    // calculate speed difference and compare with limitation
                    if (ps2D.YAxis != null)
                    {
                        double difference = Math.Abs(ps2D.YAxis.WorldLength) * percentage * speedFactor;
                        ps2D.YAxis.WorldMin = ps2D.YAxis.WorldMin - difference;
                        ps2D.YAxis.WorldMax = ps2D.YAxis.WorldMax - difference;
                    }
                }

                int nextY = 1;
                if (plot.Axes.Length > 2)
                    nextY = 2;

                // calculate difference and compare with limitation
                if (plot.Axes[nextY].AxisType == AxisType.LogarithmicAbsolute)
                {
                    double logFactor = Math.Pow(maxRatio, speedFactor);

                    if (ps2D.YAxis2 != null)
                    {
                        ps2D.YAxis2.WorldMin = ps2D.YAxis2.WorldMin / logFactor;
                        ps2D.YAxis2.WorldMax = ps2D.YAxis2.WorldMax / logFactor;
                    }
                }
                else
                {
                    // calculate speed difference and compare with limitation
                    if (ps2D.YAxis2 != null)
                    {
                        double difference = Math.Abs(ps2D.YAxis2.WorldLength) * percentage * speedFactor;
                        ps2D.YAxis2.WorldMin = ps2D.YAxis2.WorldMin - difference;
                        ps2D.YAxis2.WorldMax = ps2D.YAxis2.WorldMax - difference;
                    }
                }

                NPlot2DPlot.AdjustAxisRule adjustAxisRule = NPlot2DPlot.AdjustAxisRule.XAxisFollowsYAxis;
                NPlot2DPlot.AdjustIsoMetricAxis(plot, false, adjustAxisRule);
            }
            plot.OnInteractionOccured(this);
        }
	}
}
