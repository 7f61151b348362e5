/*
 * Keeps the datasets of a 3D plot and drives their drawing. AddNew and AddNewRealTime build an
 * NPlot3DDataset in the given style or the plot's default style, link it back to the owning plot,
 * name it and append it. Add and Insert store datasets as given. DrawCollection first merges the
 * per-axis ranges of the visible datasets into one MinMaxInfoAxes and hands that result to each
 * drawable dataset. It then adds origin lines and syncs the legend.
 */
using System.Collections.Generic;
using System.Drawing;
using LanvaVan.NPlot.P3D;
using LanvaVan.Maths;

namespace LanvaVan.Graphics.ThirdParty.NPlot3DChart
{
    public class NPlot3DDatasetCollection : DatasetCollection
    {
        /// <summary>
        /// The plot is held so new datasets can take its default style and be linked back to it,
        /// and so drawing can read its origin and legend settings.
        /// </summary>
        internal NPlot3DDatasetCollection(NPlot3DPlot plot)
        {
            _plot = plot;
        }

        public override IDataset AddNew(string name)
        {
            return this.AddNew(_plot.DefaultPlotStyle, name);
        }

        public override IDataset AddNew(PlotStyle plotStyle, string name)
        {
            // CreateNew sets the dataset's Plot before it is named and stored, so a dataset
            // returned here is already tied to this collection's plot.
            IDataset newDs = this.CreateNew(plotStyle);
            newDs.Name = name;
            base.List.Add(newDs);

            return newDs;
        }

        /// <summary>
        /// The dataset is stored as given; unlike AddNew, its Plot is not set here.
        /// </summary>
        public override void Add(IDataset dataset)
        {
            base.List.Add(dataset);
        }

        public override void Insert(int index, IDataset dataset)
        {
            base.List.Insert(index, dataset);
        }

        private NPlot3DPlot Plot
        {
            get
            {
                // The cast yields null if _plot is not an NPlot3DPlot; the constructor stores one,
                // so this normally returns that plot.
                return this._plot as NPlot3DPlot;
            }
        }

        /// <summary>
        /// Merges ranges across datasets, using axis index 0 for X, 1 for Y and 2 for Z. Every
        /// bound starts as NaN, meaning unset, so the first dataset with values sets it and later
        /// ones only widen it. For example, X ranges 1..5 and -2..3 give Minimum -2 and Maximum 5.
        /// A bound stays NaN when no dataset contributes to that axis.
        /// </summary>
        private MinMaxInfoAxes GetMinMaxInfo(System.Collections.IList datasets)
        {
            MinMaxInfoAxes info = new MinMaxInfoAxes(double.NaN);

            foreach (NPlot3DDataset ds in List)
            {
                if (ds.Visible && ds.X != null && ds.Y != null && ds.Z != null)
                {
                    double dMinX, dMinY, dMinZ;
                    double dMaxX, dMaxY, dMaxZ;
                    double dMinXAbs, dMinYAbs, dMinZAbs;
                    double dMaxXAbs, dMaxYAbs, dMaxZAbs;

                    Statistics.GetMinMaxAndAbsMinMax(ds.X.Values, out dMinX, out dMaxX, out dMinXAbs, out dMaxXAbs);
                    Statistics.GetMinMaxAndAbsMinMax(ds.Y.Values, out dMinY, out dMaxY, out dMinYAbs, out dMaxYAbs);
                    Statistics.GetMinMaxAndAbsMinMax(ds.Z.Values, out dMinZ, out dMaxZ, out dMinZAbs, out dMaxZAbs);

                    // A minimum still at double.MaxValue or a maximum still at double.MinValue is
                    // taken as an axis with no usable values, so it leaves the merged bounds
                    // alone.
                    if (dMinX != double.MaxValue && dMaxX != double.MinValue)
                    {
                        if (double.IsNaN(info.Axes[0].Minimum) || info.Axes[0].Minimum > dMinX)
                            info.Axes[0].Minimum = dMinX;
                        if (double.IsNaN(info.Axes[0].Maximum) || info.Axes[0].Maximum < dMaxX)
                            info.Axes[0].Maximum = dMaxX;
                        // The absolute bounds are merged the same way as the signed ones, keeping
                        // the smallest minimum and the largest maximum.
                        if (double.IsNaN(info.Axes[0].MinimumAbsolute) || info.Axes[0].MinimumAbsolute > dMinXAbs)
                            info.Axes[0].MinimumAbsolute = dMinXAbs;
                        if (double.IsNaN(info.Axes[0].MaximumAbsolute) || info.Axes[0].MaximumAbsolute < dMaxXAbs)
                            info.Axes[0].MaximumAbsolute = dMaxXAbs;
                    }
                    if (dMinY != double.MaxValue && dMaxY != double.MinValue)
                    {
                        if (double.IsNaN(info.Axes[1].Minimum) || info.Axes[1].Minimum > dMinY)
                            info.Axes[1].Minimum = dMinY;
                        if (double.IsNaN(info.Axes[1].Maximum) || info.Axes[1].Maximum < dMaxY)
                            info.Axes[1].Maximum = dMaxY;
                        if (double.IsNaN(info.Axes[1].MinimumAbsolute) || info.Axes[1].MinimumAbsolute > dMinYAbs)
                            info.Axes[1].MinimumAbsolute = dMinYAbs;
                        if (double.IsNaN(info.Axes[1].MaximumAbsolute) || info.Axes[1].MaximumAbsolute < dMaxYAbs)
                            info.Axes[1].MaximumAbsolute = dMaxYAbs;
                    }
                    if (dMinZ != double.MaxValue && dMaxZ != double.MinValue)
                    {
                        if (double.IsNaN(info.Axes[2].Minimum) || info.Axes[2].Minimum > dMinZ)
                            info.Axes[2].Minimum = dMinZ;
                        if (double.IsNaN(info.Axes[2].Maximum) || info.Axes[2].Maximum < dMaxZ)
                            info.Axes[2].Maximum = dMaxZ;
                        if (double.IsNaN(info.Axes[2].MinimumAbsolute) || info.Axes[2].MinimumAbsolute > dMinZAbs)
                            info.Axes[2].MinimumAbsolute = dMinZAbs;
                        if (double.IsNaN(info.Axes[2].MaximumAbsolute) || info.Axes[2].MaximumAbsolute < dMaxZAbs)
                            info.Axes[2].MaximumAbsolute = dMaxZAbs;
                    }
                    // get info about additional elements to be drawn
                    foreach (IPlotDrawable item in ds.DrawableItems)
                    {
                        var bundle = item.ScaleAxes;
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// newData is passed through unchanged to each dataset's Draw.
        /// </summary>
        public override void DrawCollection(bool newData)
        {
            // check whether we have visible datasets
            bool visible = false;
            // Any one visible dataset is enough to take the drawing branch, even if it lacks data.
            foreach (NPlot3DDataset ds in List)
            {
                if (ds.Visible) visible = true;
            }
            // draw
            if (visible)
            {
                // The ranges are computed once, before any dataset draws, so every Draw call below
                // receives the same merged result.
                MinMaxInfoAxes info = GetMinMaxInfo(List);

                foreach (NPlot3DDataset ds in List)
                {
                    // Beyond the checks GetMinMaxInfo makes, a dataset also needs at least one Y
                    // value to be drawn.
                    if (ds.Visible && ds.X != null && ds.Y != null && ds.Y.Values.Count > 0 && ds.Z != null)
                        ds.Draw(newData, info);
                }

                // show origin
                if (_plot.ShowOrigin)
                {
                    // The three origin lines all pass through zero and are drawn in
                    // Color.Orange, as the 2D plot draws its origin lines.
                    Plot.InnerPlotSurface3D.Add(new HorizontalLine3D(0, 0, System.Drawing.Color.Orange));
                    Plot.InnerPlotSurface3D.Add(new VerticalLine3D(0, 0, System.Drawing.Color.Orange));
                    Plot.InnerPlotSurface3D.Add(new DepthLine3D(0, 0, System.Drawing.Color.Orange));
                }

                // add legend
                if (Plot.Legend != null)
                    Plot.Legend.Visible = _plot.ShowLegend;
            }
            else
            {
                // With nothing visible, the titles are cleared and no datasets, origin lines or
                // legend change are drawn.
                Plot.Title = null;
                Plot.SubTitle = null;
            }
        }

        public override IDataset AddNewRealTime(int nrofPoints, string name)
        {
            return this.AddNewRealTime(nrofPoints, _plot.DefaultPlotStyle, name);
        }

        public override IDataset AddNewRealTime(int nrofPoints, PlotStyle plotStyle, string name)
        {
            // Works like AddNew, but the dataset is built with a fixed point count for real-time
            // data.
            IDataset newDs = this.CreateNewRealTime(plotStyle, nrofPoints);
            newDs.Name = name;
            base.List.Add(newDs);

            return newDs;
        }

        private IDataset CreateNewRealTime(PlotStyle plotStyle, int nrOfPoints)
        {
            NPlot3DDataset ds = new NPlot3DDataset(plotStyle, nrOfPoints);
            ((IDataset)ds).Plot = Plot;
            return ds;
        }

        private IDataset CreateNew(PlotStyle plotStyle)
        {
            NPlot3DDataset ds = new NPlot3DDataset(plotStyle);
            ((IDataset)ds).Plot = Plot;
            return ds;
        }

        /// <summary>
        /// Clears all datasets, then refreshes the plot before raising the change event.
        /// </summary>
        public override void Remove()
        {
            // remove datasets
            this.Clear();

            _plot.Refresh(true);
            OnChangeInDatasets(System.EventArgs.Empty);
        }

        /// <summary>
        /// Unlike Remove(), this overload does not refresh the plot; it only raises the change
        /// event.
        /// </summary>
        public override void Remove(IDataset item)
        {
            // remove dataset
            base.List.Remove(item);

            OnChangeInDatasets(System.EventArgs.Empty);
        }
    }
}
