/*
 * Holds the datasets of one 2D plot, attaches every dataset added through its methods to the
 * owning plot, and draws them. Adding, inserting, range scanning and drawing each lock on the
 * collection instance. DrawCollection first merges the ranges of all visible datasets into one
 * MinMaxInfoAxes: X goes to axis 0, and Y goes to axis 1 or axis 2 depending on UseDefaultYAxis.
 * It then adds origin lines and draws each visible dataset against those shared ranges. With no
 * visible dataset it instead adds transparent zero lines and blanks the legend, the axis labels,
 * the title and the subtitle.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;

using LanvaVan.Graphics.Settings;
using LanvaVan.Utils;
using LanvaVan.Maths;

using NP = LanvaVan.NPlot;
using LanvaVan.NPlot;
using Strings = LanvaVan.Properties.Resource;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
    public class NPlot2DDatasetCollection : DatasetCollection
    {
        /// <summary>
        /// Only code in the same assembly can create the collection; the given plot becomes the
        /// owner assigned to each dataset added or inserted here.
        /// </summary>
        internal NPlot2DDatasetCollection(IPeldaDor plot)
        {
            Plot = plot;
        }
        private IPeldaDor Plot
        {
            get { return _plot; }
            set { _plot = value; }
        }
        /// <summary>
        /// DrawCollection dereferences this property, so the plot must be an NPlotSurface2D; the
        /// as-cast gives null for any other IPeldaDor.
        /// </summary>
        private NPlotSurface2D NPlotSurface2D
        {
            get { return Plot as NPlotSurface2D; }
        }
        public override IDataset AddNew(string name)
        {
            // The plot's default style is read at call time, so later changes to DefaultPlotStyle
            // affect only datasets created afterwards.
            return AddNew(Plot.DefaultPlotStyle, name);
        }
        public override IDataset AddNew(PlotStyle plotStyle, string name)
        {
            lock (this)
            {
                // CreateNew has already attached the plot, so only the name and ZUse remain to be
                // set here.
                IDataset dataset = CreateNew(plotStyle);
                dataset.Name = name;
                List.Add(dataset);
                // ZUse copies the plot's ShowZ value as it is at the moment the dataset is added.
                dataset.ZUse = Plot.ShowZ;
                return dataset;
            }
        }
        public override void Add(IDataset dataset)
        {
            lock (this)
            {
                // The plot is assigned before listing, so a dataset built elsewhere, or for
                // another plot, is pointed at this collection's plot.
                dataset.Plot = Plot;
                List.Add(dataset);
                dataset.ZUse = Plot.ShowZ;
            }
        }
        public override void Insert(int index, IDataset dataset)
        {
            lock (this)
            {
                dataset.Plot = Plot;
                dataset.ZUse = Plot.ShowZ;
                List.Insert(index, dataset);
            }
        }
        /// <summary>
        /// Merges the ranges of every visible dataset into one result. Each of the three axes
        /// starts with NaN bounds. The first contributing dataset replaces a NaN bound, and after
        /// that a bound only widens: Minimum and MinimumAbsolute can only fall, and Maximum and
        /// MaximumAbsolute can only rise.
        /// </summary>
        private MinMaxInfoAxes GetMinMaxInfo(IList datasets)
        {
            lock (this)
            {
                MinMaxInfoAxes ret = new MinMaxInfoAxes(double.NaN);
                // Every listed item must be an NPlot2DDataset, because the foreach cast throws
                // InvalidCastException for any other IDataset.
                foreach (NPlot2DDataset d in this.List)
                {
                    if (d.Visible)
                    {
                        double minX;
                        double minY;
                        double minZ;
                        double maxX;
                        double maxY;
                        double maxZ;
                        double minXAbs;
                        double minYAbs;
                        double minZAbs;
                        double maxXAbs;
                        double maxYAbs;
                        double maxZAbs;
                        Statistics.GetMinMaxAndAbsMinMax(d.X.Values, out minX, out maxX, out minXAbs, out maxXAbs);
                        Statistics.GetMinMaxAndAbsMinMax(d.Y.Values, out minY, out maxY, out minYAbs, out maxYAbs);
                        // Z ranges are taken from the Y series, so a dataset on the second Y axis
                        // feeds its Y values into axis 2.
                        minZ = minY;
                        maxZ = maxY;
                        minZAbs = minYAbs;
                        maxZAbs = maxYAbs;
                        // A minimum still at double.MaxValue or a maximum still at double.MinValue
                        // is skipped, so such a result never reaches the merged bounds.
                        if ((minX != double.MaxValue) && (maxX != double.MinValue))
                        {
                            // Example: Axes[0].Minimum starts at NaN; visible datasets with X
                            // ranges [2,5] and then [-1,3] move Minimum from NaN to 2 to -1, and
                            // Maximum from NaN to 5, where it stays.
                            if ((double.IsNaN(ret.Axes[0].Minimum) || (ret.Axes[0].Minimum > minX)))
                            {
                                ret.Axes[0].Minimum = minX;
                            }
                            if ((double.IsNaN(ret.Axes[0].Maximum) || (ret.Axes[0].Maximum < maxX)))
                            {
                                ret.Axes[0].Maximum = maxX;
                            }
                            if ((double.IsNaN(ret.Axes[0].MinimumAbsolute) || (ret.Axes[0].MinimumAbsolute > minXAbs)))
                            {
                                ret.Axes[0].MinimumAbsolute = minXAbs;
                            }
                            if ((double.IsNaN(ret.Axes[0].MaximumAbsolute) || (ret.Axes[0].MaximumAbsolute < maxXAbs)))
                            {
                                ret.Axes[0].MaximumAbsolute = maxXAbs;
                            }
                        }
                        // Each dataset's Y range feeds exactly one of the two value axes: axis 1
                        // when it uses the default Y axis, axis 2 otherwise.
                        if (d.UseDefaultYAxis)
                        {
                            if ((minY != double.MaxValue) && (maxY != double.MinValue))
                            {
                                if ((double.IsNaN(ret.Axes[1].Minimum) || (ret.Axes[1].Minimum > minY)))
                                {
                                    ret.Axes[1].Minimum = minY;
                                }
                                if ((double.IsNaN(ret.Axes[1].Maximum) || (ret.Axes[1].Maximum < maxY)))
                                {
                                    ret.Axes[1].Maximum = maxY;
                                }
                                if ((double.IsNaN(ret.Axes[1].MinimumAbsolute) || (ret.Axes[1].MinimumAbsolute > minYAbs)))
                                {
                                    ret.Axes[1].MinimumAbsolute = minYAbs;
                                }
                                if ((double.IsNaN(ret.Axes[1].MaximumAbsolute) || (ret.Axes[1].MaximumAbsolute < maxYAbs)))
                                {
                                    ret.Axes[1].MaximumAbsolute = maxYAbs;
                                }
                            }
                        }
                        else if ((minZ != double.MaxValue) && (maxZ != double.MinValue))
                        {
                            if ((double.IsNaN(ret.Axes[2].Minimum) || (ret.Axes[2].Minimum > minZ)))
                            {
                                ret.Axes[2].Minimum = minZ;
                            }
                            if ((double.IsNaN(ret.Axes[2].Maximum) || (ret.Axes[2].Maximum < maxZ)))
                            {
                                ret.Axes[2].Maximum = maxZ;
                            }
                            if ((double.IsNaN(ret.Axes[2].MinimumAbsolute) || (ret.Axes[2].MinimumAbsolute > minZAbs)))
                            {
                                ret.Axes[2].MinimumAbsolute = minZAbs;
                            }
                            if ((double.IsNaN(ret.Axes[2].MaximumAbsolute) || (ret.Axes[2].MaximumAbsolute < maxZAbs)))
                            {
                                ret.Axes[2].MaximumAbsolute = maxZAbs;
                            }
                        }
                    }
                }
                return ret;
            }
        }
        /// <summary>
        /// The ranges are computed once before any drawing, so every visible dataset receives the
        /// same merged MinMaxInfoAxes, together with the caller's newData flag.
        /// </summary>
        public override void DrawCollection(bool newData)
        {
            lock (this)
            {
                // These flags record which Y axes have at least one visible dataset; they decide
                // which origin lines are added and whether any datasets are drawn at all.
                bool defaultYAxis = false;
                bool axis2YAxis = false;
                MinMaxInfoAxes mm = this.GetMinMaxInfo(this.List);
                foreach (NPlot2DDataset d in this.List)
                {
                    if (d.Visible)
                    {
                        if (d.UseDefaultYAxis)
                        {
                            defaultYAxis = true;
                        }
                        else
                        {
                            axis2YAxis = true;
                        }
                    }
                }
                if (defaultYAxis | axis2YAxis)
                {
                    // Example with ShowOrigin set: if the only visible datasets are on the right
                    // axis, the surface gets the right-side orange y=0 line plus the orange x=0
                    // vertical line, and no left-side line.
                    if (Plot.ShowOrigin)
                    {
                        if (defaultYAxis)
                        {
                            this.NPlotSurface2D.InnerPlotSurface2D.Add(new NP.HorizontalLine2D(0.0d, Color.Orange), NP.PlotSurface.XAxisPosition.Bottom, NP.PlotSurface.YAxisPosition.Left);
                        }
                        if (axis2YAxis)
                        {
                            this.NPlotSurface2D.InnerPlotSurface2D.Add(new NP.HorizontalLine2D(0.0d, Color.Orange), NP.PlotSurface.XAxisPosition.Bottom, NP.PlotSurface.YAxisPosition.Right);
                        }
                        this.NPlotSurface2D.InnerPlotSurface2D.Add(new VerticalLine2D(0.0d, Color.Orange));
                    }
                    foreach (NPlot2DDataset d in this.List)
                    {
                        if (d.Visible)
                        {
                            d.Draw(newData, mm);
                        }
                    }
                    // Legend can be null. When it exists, its visibility follows ShowLegend only
                    // on this branch; the empty branch always hides it.
                    if (this.NPlotSurface2D.Legend != null)
                    {
                        this.NPlotSurface2D.Legend.Visible = Plot.ShowLegend;
                    }
                }
                else
                {
                    // With no visible dataset, transparent zero lines are still added, and the
                    // labels, title and subtitle are cleared so the empty plot shows no axis text
                    // or titles.
                    this.NPlotSurface2D.InnerPlotSurface2D.Add(new NP.HorizontalLine2D(0.0d, Color.Transparent));
                    this.NPlotSurface2D.InnerPlotSurface2D.Add(new NP.VerticalLine2D(0.0d, Color.Transparent));
                    if (this.NPlotSurface2D.Legend != null)
                    {
                        this.NPlotSurface2D.Legend.Visible = false;
                    }
                    if (this.NPlotSurface2D.InnerPlotSurface2D.XAxis != null)
                    {
                        this.NPlotSurface2D.InnerPlotSurface2D.XAxis.Label = string.Empty;
                    }
                    if (this.NPlotSurface2D.InnerPlotSurface2D.YAxis != null)
                    {
                        this.NPlotSurface2D.InnerPlotSurface2D.YAxis.Label = string.Empty;
                    }
                    if (this.NPlotSurface2D.InnerPlotSurface2D.YAxis2 != null)
                    {
                        this.NPlotSurface2D.InnerPlotSurface2D.YAxis2.Label = string.Empty;
                    }
                    this.Plot.Title = null;
                    this.Plot.SubTitle = null;
                }
            }
        }
        public override IDataset AddNewRealTime(int nrOfPoints, string name)
        {
            return AddNewRealTime(nrOfPoints, Plot.DefaultPlotStyle, name);
        }
        /// <summary>
        /// The real-time dataset is sized from nrOfPoints, named and appended while the lock is
        /// held; the plot was already attached in CreateNewRealTime.
        /// </summary>
        public override IDataset AddNewRealTime(int nrOfPoints, PlotStyle plotStyle, string name)
        {
            lock (this)
            {
                IDataset dataset = CreateNewRealTime(plotStyle, nrOfPoints);
                dataset.Name = name;
                this.List.Add(dataset);
                return dataset;
            }
        }
        /// <summary>
        /// Both factory helpers attach the plot right after construction, so any dataset they
        /// return already points at this collection's plot.
        /// </summary>
        private IDataset CreateNew(PlotStyle plotStyle)
        {
            NPlot2DDataset dataset = new NPlot2DDataset(plotStyle);
            dataset.Plot = Plot;
            return dataset;
        }
        private IDataset CreateNewRealTime(PlotStyle plotStyle, int nrOfPoints)
        {
            // nrOfPoints is passed straight to the NPlot2DDataset constructor.
            NPlot2DDataset dataset = new NPlot2DDataset(plotStyle, nrOfPoints);
            dataset.Plot = Plot;
            return dataset;
        }
        /// <summary>
        /// Clears all datasets, calls Refresh(true) on the plot, and only then raises the change
        /// event, so handlers run after the refresh has been requested.
        /// </summary>
        public override void Remove()
        {
            this.Clear();
            this.Plot.Refresh(true);
            OnChangeInDatasets(new EventArgs());
        }
        /// <summary>
        /// The lock covers only the list removal; the change event is raised after the lock is
        /// released.
        /// </summary>
        public override void Remove(IDataset item)
        {
            lock (this)
            {
                this.List.Remove(item);
            }
            OnChangeInDatasets(new EventArgs());
        }
    }
}
