using System;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.NPlot;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
	/// <summary>
	/// Click-to-select interaction that highlights the dataset nearest the mouse and keeps the
	/// highlight until the plot's dataset collection changes.
	/// </summary>
	public class DatasetSelection2D : ExtendedInteraction
	{
		/// <summary>
		/// Index of closest dataset.  Remains -1 if nothing within range of mouse.
		/// </summary>
		protected int _datasetIndex = -1;
		/// <summary>
		/// Plot with which interaction is associated.
		/// </summary>
		protected IPeldaDor _plot;

		/// <summary>
		/// Removes the highlight of all datasets.
		/// </summary>
		public override void Reset()
		{
			// With no plot yet (Reset before any mouse-down), only the index and base state are
			// cleared.
			if(_plot != null)
			{
				foreach(Dataset dataset in _plot.Datasets)
				if(dataset.HighLight)
				{
					dataset.HighLight = false;
				}
			}
			_datasetIndex = -1;
			base.Reset();
		}


		/// <summary>
		/// The control passed in must implement IPeldaDor and be an NPlotSurface2D (or
		/// NPlotSurface3D in the derived class), because both casts below are unchecked.
		/// </summary>
		public override void DoMouseDown(MouseEventArgs e, Control ctr)
		{
			Point mouseLocation = new Point(e.X, e.Y);
			_plot = (IPeldaDor)ctr;

			// The search range of 200 is compared against a squared pixel distance, so a dataset
			// counts as hit within about 14 pixels (14 × 14 = 196).
			if(e.Button == MouseButtonResponse )
			{
				// Find closest dataset within range.
				_datasetIndex = FindClosestDatasetWithinRange((NPlotSurface)ctr, mouseLocation, 200);

				// There is no dataset, end selection phase.
				if( _datasetIndex == -1 )
				{
					// A Control-click on empty space keeps the existing selection when
					// multi-selection is on, so an extra set can be added without losing the
					// others; any other miss clears all highlights.
					if(!_plot.IsControlKeyDown || !_plot.MultiDatasetSelect)
					{
						Reset();
					}
					return;
				}

				// Control-click in multi-select mode toggles only the hit dataset and leaves the
				// others as they are.
				if(_plot.IsControlKeyDown && _plot.MultiDatasetSelect){
					_plot.Datasets[_datasetIndex].HighLight=!_plot.Datasets[_datasetIndex].HighLight;
				}
				
				else if(!_plot.Datasets[_datasetIndex].HighLight)
				{
					// A plain click replaces the selection. Clicking an already highlighted
					// dataset skips this branch, so the selection is left unchanged.
					if(!_plot.IsControlKeyDown || !_plot.MultiDatasetSelect){

					foreach(Dataset dataset in _plot.Datasets)
						if(dataset.HighLight){
							dataset.HighLight = false;
						}
					}

					_plot.Datasets[_datasetIndex].HighLight = true;
				}

				// turn on the selection phase.
				_selectionInitiated = true;

				// A new handler is attached on every successful click and removed only when the
				// collection changes, so one change runs Reset once for each click made since the
				// last change.
				_plot.Datasets.ChangeInDatasets += new EventHandler(Datasets_ChangeInDatasets);
			}
		}

		/// <summary>
		/// Any change to the dataset collection can make the stored index point at a different
		/// dataset or none, so the selection is dropped.
		/// </summary>
		protected void Datasets_ChangeInDatasets(object sender, EventArgs e)
		{
			_plot.Datasets.ChangeInDatasets -= new EventHandler(Datasets_ChangeInDatasets);
			Reset();
		}

		/// <summary>
		/// The physical axis caches are pointed at the current world axes first, because the axes
		/// may have been replaced or modified since the last draw and WorldToPhysical reads them.
		/// </summary>
		protected virtual int FindClosestDatasetWithinRange(NPlotSurface ps, Point findPoint, int range)
		{
			PlotSurface2D ps2D = ((NPlotSurface2D)ps).InnerPlotSurface2D;
			// update PhysicalAxis references for main axes.
			ps2D.PhysicalXAxisCache.Axis = ps2D.XAxis;
			ps2D.PhysicalYAxisCache.Axis = ps2D.YAxis;
			ps2D.PhysicalXAxis2Cache.Axis = ps2D.XAxis2;
			ps2D.PhysicalYAxis2Cache.Axis = ps2D.YAxis2;

			return FindClosestDatasetWithinRange2D(ps2D, findPoint, range);
		}

		/// <summary>
		/// Returns the index of the visible, non-fixed-style dataset that has the single closest
		/// point, or -1. Datasets with no points or no eligible datasets leave dist at MaxValue and
		/// so return -1.
		/// </summary>
		private int FindClosestDatasetWithinRange2D(PlotSurface2D ps, Point findPoint, int range)
		{
			int ci = -1;
			double dist = double.MaxValue;

			for(int i=0; i<_plot.Datasets.Count; i++)
			{
				// Fixed-style datasets are never selectable.
				if(_plot.Datasets[i].Visible && !_plot.Datasets[i].PlotStyleIsFixed)
				{
					SequenceAdapter2D saDataset = new SequenceAdapter2D(_plot.Datasets[i].X.Values, _plot.Datasets[i].Y.Values);
					PhysicalAxis xAxis = ps.PhysicalXAxisCache;
					PhysicalAxis yAxis;
					// Datasets not on the default Y axis are measured against the secondary Y
					// axis; X always uses the primary X axis.
					if(_plot.Datasets[i].UseDefaultYAxis)
					{
						yAxis = ps.PhysicalYAxisCache;
					}
					else
					{
						yAxis = ps.PhysicalYAxis2Cache;
					}
					for(int j=0; j<saDataset.Count; j++)
					{
						PointF pLocation = xAxis.WorldToPhysical(saDataset.X(j), true);
						PointF qLocation = yAxis.WorldToPhysical(saDataset.Y(j), true);
						double xDiff = findPoint.X - pLocation.X;
						double yDiff = findPoint.Y - qLocation.Y;
						// This is the squared distance; the square root is never taken, so range
						// is compared in squared pixels.
						double distance = xDiff*xDiff + yDiff*yDiff;
						// The strict less-than means that, on a tie, the earlier dataset wins.
						if (distance < dist)
						{
							ci = i;
							dist = distance;
						}
					}
				}
			}

			if( dist > range)
				return -1;
			return ci;
		}
	}
}
