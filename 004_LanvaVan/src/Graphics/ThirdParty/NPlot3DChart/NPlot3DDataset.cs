/*
 * Holds a 3D dataset as three parallel X, Y and Z arrays and draws it on a 3D plot surface. The
 * plot style picks a PlotDraw3D, and Draw asks it for a fresh BaseSequencePlot3D each time. New
 * data triggers SetShrinkData first; the plot is then filled with the shrunk arrays when they
 * exist and the full arrays otherwise. Each of the three surface axes is then rebuilt from the
 * plot's axis settings. The add methods append to all three arrays at once and record the latest
 * point, which the real-time marker code uses to draw a plus, a tag and/or gray crosshair lines at
 * that point.
 */
namespace LanvaVan.Graphics.ThirdParty.NPlot3DChart
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;

    using LanvaVan.Graphics;
    using LanvaVan.Graphics.ThirdParty.NPlot2DChart;
    using LanvaVan.Graphics.ThirdParty.NPlotChart;
    using LanvaVan.Maths;
    using LanvaVan.NPlot;
    using LanvaVan.NPlot.P3D;
    using LanvaVan.Utils;

    using LogAbsAxis = LanvaVan.NPlot.LogAbsAxis;
    using PiAxis = LanvaVan.NPlot.PiAxis;
    using SquareRootAbsAxis = LanvaVan.NPlot.SquareRootAbsAxis;
    using TimeAxis = LanvaVan.NPlot.TimeAxis;
    using PositionTitle = LanvaVan.NPlot.PositionTitle;
    using LanvaVan.Graphics.Settings;

    public class NPlot3DDataset : Dataset
    {
        #region Private Fields

        /// <summary>
        /// Shrunk copies of the data for drawing. All three are null when no shrinking applies, and
        /// Draw then uses the full arrays.
        /// </summary>
        IList<double> _xShrink;
        IList<double> _yShrink;
        IList<double> _zShrink;

        /// <summary>
        /// Tag on the additional drawables for the real-time marker and the position tag. Clearing
        /// by this tag before adding keeps only the newest one on the plot.
        /// </summary>
        private const string TagName = "LatestValue";
        #endregion
    
        #region Contructor and Init

        /// <summary>
        /// With zero points the arrays are plain, unbounded DataArrays.
        /// </summary>
        public NPlot3DDataset(PlotStyle plotStyle)
            : this(plotStyle, 0)
        {
        }

        public NPlot3DDataset(PlotStyle plotStyle, int nrOfPoints)
            : base(nrOfPoints)
        {
            SetPlotStyle(plotStyle);

            Init();

            // A positive _maxNrPoints selects DataArrayRT for all three axes, otherwise plain
            // DataArray. OnAddDataPoint throws when a plain DataArray is combined with a non-zero
            // limit.
            if (_maxNrPoints > 0)
            {
                X = new DataArrayRT(_maxNrPoints);
                Y = new DataArrayRT(_maxNrPoints);
                Z = new DataArrayRT(_maxNrPoints);
            }
            else
            {
                X = new DataArray();
                Y = new DataArray();
                Z = new DataArray();
            }
        }

        /// <summary>
        /// Inverse of SetPlotStyle. StepPlot and HistogramPlot both map to NPlot3DLineDraw, so they
        /// are read back as LinePlot.
        /// </summary>
        protected override PlotStyle GetPlotStyle()
        {
            if (InnerDrawable is NPlot3DLineDraw)
            {
                return PlotStyle.LinePlot;
            }
            if (InnerDrawable is NPlot3DPointDraw)
            {
                return PlotStyle.PointPlot;
            }
            if (InnerDrawable is NPlot3DCombiDraw)
            {
                return PlotStyle.CombiPlot;
            }

            throw new ArgumentException("NPlot3DDataset: unknown plotStyle");
        }

        /// <summary>
        /// Requires Plot to be an NPlot3DPlot; any other plot type makes the cast throw.
        /// </summary>
        private PlotSurface3D InnerPlotSurface3D
        {
            get { return ((NPlot3DPlot)Plot).InnerPlotSurface3D; }
        }


        /// <summary>
        /// Replaces InnerDrawable with a new drawer and throws for styles that have no 3D drawer.
        /// </summary>
        protected override void SetPlotStyle(PlotStyle plotStyle)
        {
            switch (plotStyle)
            {
                case PlotStyle.LinePlot:
                case PlotStyle.StepPlot:
                case PlotStyle.HistogramPlot:
                    InnerDrawable = new NPlot3DLineDraw();
                    break;
                case PlotStyle.PointPlot:
                    InnerDrawable = new NPlot3DPointDraw();
                    break;
                case PlotStyle.CombiPlot:
                    InnerDrawable = new NPlot3DCombiDraw();
                    break;
                default:
                    throw new ArgumentException("Init NPlot3DDataset: plotStyle not supported: " + plotStyle);
            }
        }

        private void Init()
        {
            DrawableItems = new NPlot3DDrawableCollection();
            DrawableItemsAdditional = new NPlot3DDrawableCollection();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Shrinking is redone only when newData is true. Otherwise the cached shrunk arrays from
        /// the last call are used even if the settings have changed.
        /// </summary>
        public void Draw(bool newData, MinMaxInfoAxes minMaxInfo)
        {
            if (newData)
            {
                SetShrinkData();
            }

            BaseSequencePlot3D plot = InnerDrawable.GetDrawable(this);

            Draw(plot, minMaxInfo);
        }
        #endregion

        #region Properties and Attributes
        public PlotDraw3D InnerDrawable { get; set; }

        #endregion

        #region Shrink data

        /// <summary>
        /// The condition reduces to: X is set, shrinking is enabled and ShrinkSize is below the
        /// point count. With ShrinkSize 500, 2000 points are shrunk, while 300 points leave all
        /// three fields null so the full data is drawn.
        /// </summary>
        protected void SetShrinkData()
        {
            int shrinkSize = Plot.ShrinkSize;
            int xCount = Y.Values.Count;

            if (X != null && Plot.ShrinkEnable && !(Plot.ShrinkEnable && shrinkSize >= xCount))
            {
                if (Y != null && Z != null)
                {
                    List<double> toShrink1;
                    List<double> toShrink2;

                    // The return value becomes the X data and the two out lists the Y and Z data.
                    // The Y and Z values go in first and X last.
                    _xShrink = Shrink.ShrinkingDifferential(Y.Values, Z.Values, X.Values, shrinkSize, out toShrink1, out toShrink2);
                    _yShrink = toShrink1;
                    _zShrink = toShrink2;
                }
                else
                {
                    _xShrink = null;
                    _yShrink = null;
                    _zShrink = null;
                }

                if (_xShrink != null)
                {
                    // Each non-null result is wrapped in a DataArray.
                    _xShrink = new DataArray(_xShrink);
                }
                if (_yShrink != null)
                {
                    _yShrink = new DataArray(_yShrink);
                }
                if (_zShrink != null)
                {
                    _zShrink = new DataArray(_zShrink);
                }
            }
            else
            {
                _xShrink = null;
                _yShrink = null;
                _zShrink = null;
            }
        }

        #endregion

        #region Internal
        /// <summary>
        /// Returns early without a Plot. The drawable is added to the surface before the axes are
        /// rebuilt.
        /// </summary>
        private void Draw(BaseSequencePlot3D plot, MinMaxInfoAxes minMaxInfo)
        {
            if (Plot == null)
            {
                return;
            }

            // A shrunk array is used per axis when it exists, otherwise the full values.
            plot.XData = _xShrink != null ? _xShrink : X.Values;
            plot.YData = _yShrink != null ? _yShrink : Y.Values;
            plot.ZData = _zShrink != null ? _zShrink : Z.Values;

            plot.Label = LegendText;
            // A dataset without a legend text stays out of the legend.
            plot.ShowInLegend = plot.Label != null;

            if (_maxNrPoints != 0)
            {
                DrawRealTimeMarker();
            }

            InnerPlotSurface3D.Add(plot);

            // set the axes
            for (int i = 0; i <= 2; ++i)
            {
                LanvaVan.NPlot.Axis axis;
                IList<double> xValues = null;

                if (i == 0)
                {
                    axis = InnerPlotSurface3D.XAxis;
                    if (X != null)
                    {
                        xValues = X.Values;
                    }
                }
                else if (i == 1)
                {
                    axis = InnerPlotSurface3D.YAxis;
                    if (Y != null)
                    {
                        xValues = Y.Values;
                    }
                }
                else
                {
                    axis = InnerPlotSurface3D.ZAxis;
                    if (Z != null)
                    {
                        xValues = Z.Values;
                    }
                }

                LanvaVan.NPlot.Axis plotAxis;

                // Builds a new axis from the current surface axis. Log and square-root axes use
                // minMaxInfo when the axis has data, fall back to the Y point count when only Y
                // exists, and otherwise start from a fresh default axis.
                switch (Plot.Axes[i].AxisType)
                {
                    case AxisType.Pi:
                        plotAxis = new PiAxis(axis);
                        break;
                    case AxisType.Time:
                        plotAxis = new TimeAxis(axis);
                        break;
                    case AxisType.LogarithmicAbsolute:
                        if (axis != null)
                        {
                            if (xValues != null)
                            {
                                plotAxis = SetLogAbsAxis(axis, minMaxInfo.Axes[i]);
                            }
                            else if (Y != null)
                            {
                                plotAxis = SetLogAbsAxis(axis, Y.Values.Count);
                            }
                            else
                            {
                                plotAxis = new LogAbsAxis();
                            }
                        }
                        else
                        {
                            plotAxis = new LogAbsAxis();
                        }
                        break;
                    case AxisType.SquareRootAbsolute:
                        if (axis != null)
                        {
                            if (xValues != null)
                            {
                                plotAxis = SetSqrtAbsAxis(axis, minMaxInfo.Axes[i]);
                            }
                            else if (Y != null)
                            {
                                plotAxis = SetSqrtAbsAxis(axis, Y.Values.Count);
                            }
                            else
                            {
                                plotAxis = new SquareRootAbsAxis();
                            }
                        }
                        else
                        {
                            plotAxis = new SquareRootAbsAxis();
                        }
                        break;
                    default:
                        // Any other type gets a linear axis with the dataset's small tick count.
                        plotAxis = new LinearAxis(axis);
                        ((LinearAxis)plotAxis).SmallTickCounts = smallTickCounts;
                        break;
                }

                plotAxis.Reversed = Plot.Axes[i].Reversed;

                // Fixed mode takes the range from the settings. With ShowOrigin a positive minimum
                // is moved to 0, so a fixed 5..20 becomes 0..20.
                if (Plot.Axes[i].ScaleMode == ScaleMode.Fixed)
                {
                    plotAxis.WorldMin = Plot.Axes[i].ScaleMinValue;
                    plotAxis.WorldMax = Plot.Axes[i].ScaleMaxValue;
                    if (Plot.ShowOrigin && plotAxis.WorldMin > 0)
                    {
                        plotAxis.WorldMin = 0;
                    }
                }
                else if (Plot.Axes[i].ScaleMode == ScaleMode.MinimumSize)
                {
                    if (Plot.ShowOrigin && plotAxis.WorldMin > 0)
                    {
                        plotAxis.WorldMin = 0;
                    }
                    							
					if (plotAxis.WorldMin > Plot.Axes[i].ScaleMinValue)
					{
						plotAxis.WorldMin = Plot.Axes[i].ScaleMinValue;
					}
					if (plotAxis.WorldMax < Plot.Axes[i].ScaleMaxValue)
					{
						plotAxis.WorldMax = Plot.Axes[i].ScaleMaxValue;
					}
                }

                IEcoAxis ecoAxis = Plot.Axes[i];

                // The label is shown only when it is set and ShowLabel is true; otherwise it is
                // cleared.
                if (ecoAxis.Label != null && ecoAxis.ShowLabel)
                {
                    plotAxis.Label = ecoAxis.Label;
                }
                else
                {
                    plotAxis.Label = null;
                }

                plotAxis.LabelColor = ecoAxis.LabelColor;
                plotAxis.LabelFont = ecoAxis.LabelFont;

                plotAxis.AxisColor = ecoAxis.AxisColor;

                plotAxis.TickTextColor = ecoAxis.TickTextColor;
                plotAxis.TickTextFont = ecoAxis.TickTextFont;

                plotAxis.TicksLabelAngle = 0.0f;
                // Requires the axis settings to be an NPlotAxis, because the cast throws
                // otherwise.
                plotAxis.NumberFormatter = ((NPlotAxis) ecoAxis).NumberFormatter;
                
                // Each axis gets its own unit (UnitX, UnitY or UnitZ), or an empty unit when units
                // are off.
                if (ShowUnitInValues)
                {
                    if (i == 0)
                    {
                        plotAxis.NumberFormatter.Unit = UnitX;
                    }
                    else if (i == 1)
                    {
                        plotAxis.NumberFormatter.Unit = UnitY;
                    }
                    else if (i == 2)
                    {
                        plotAxis.NumberFormatter.Unit = UnitZ;
                    }
                }
                else
                {
                    plotAxis.NumberFormatter.Unit = "";
                }

                // Only three positions map to plot positions; any other value throws.
                switch (ecoAxis.Position)
                {
                    case AxisPosition.Minimum:
                        plotAxis.Position = LanvaVan.NPlot.Axis.AxisPosition.Minimum;
                        break;
                    case AxisPosition.Maximum:
                        plotAxis.Position = LanvaVan.NPlot.Axis.AxisPosition.Maximum;
                        break;
                    case AxisPosition.MaximumAlternate:
                        plotAxis.Position = LanvaVan.NPlot.Axis.AxisPosition.MaximumAlternate;
                        break;
                    default:
                        throw new Exception("Not supported");
                }

                // Writes the new axis back, so the next draw starts from it.
                switch (i)
                {
                    case 0:
                        InnerPlotSurface3D.XAxis = plotAxis;
                        break;
                    case 1:
                        InnerPlotSurface3D.YAxis = plotAxis;
                        break;
                    case 2:
                        InnerPlotSurface3D.ZAxis = plotAxis;
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        #region Public overrides

        /// <summary>
        /// Points added in 2D get z = 0. Each call raises one data-changed event.
        /// </summary>
        public override void AddDatapoint(double x, double y)
        {
            OnAddDataPoint(x, y, 0);
            OnDatasetDataChanged(new KeyValueEventArgs(DefaultName, null));
        }

        public override void AddDatapoint(double x, double y, double z)
        {
            OnAddDataPoint(x, y, z);
            OnDatasetDataChanged(new KeyValueEventArgs(DefaultName, null));
        }

        public override void AddDataPoints(IList<double> x, IList<double> y, IList<double> z)
        {

            // Without x values, the index is used as x and all of y is read. Otherwise
            // min(x.Count, y.Count) points are added. In both cases z must hold at least as many
            // entries as are read.
            if (x == null || x.Count == 0)
            {
                for (int i = 0; i < y.Count; i++)
                {
                    OnAddDataPoint((double)i, y[i], z[i]);
                }
            }
            else
            {
                int len = System.Math.Min(x.Count, y.Count);
                for (int i = 0; i < len; i++)
                {
                    OnAddDataPoint(x[i], y[i], z[i]);
                }

            }
            
            // One change event is raised after all points are added, not one per point.
            OnDatasetDataChanged(new KeyValueEventArgs(DefaultName, null));
        }

        public override void AddDataPoints(IList x, IList y, IList z)
        {
            if (x == null || x.Count == 0)
            {
                for (int i = 0; i < y.Count; i++)
                {
                    OnAddDataPoint((double)i, Convert.ToDouble(y[i]), Convert.ToDouble(z[i]));
                }
            }
            else
            {
                int len = System.Math.Min(x.Count, y.Count);
                for (int i = 0; i < len; i++)
                {
                    OnAddDataPoint(Convert.ToDouble(x[i]), Convert.ToDouble(y[i]), Convert.ToDouble(z[i]));
                }
            }
            
            OnDatasetDataChanged(new KeyValueEventArgs(DefaultName, null));
        }

        /// <summary>
        /// The 2D list overloads add z = 0 for each point, up to the shorter of the two lists.
        /// </summary>
        public override void AddDataPoints(IList<double> x, IList<double> y)
        {

            int len = System.Math.Min(x.Count, y.Count);
            for (int i = 0; i < len; i++)
            {
                OnAddDataPoint(x[i], y[i], 0);
            }

            OnDatasetDataChanged(new KeyValueEventArgs(DefaultName, null));
        }

        public override void AddDataPoints(IList x, IList y)
        {
            int len = System.Math.Min(x.Count, y.Count);
            for (int i = 0; i < len; i++)
            {
                OnAddDataPoint(Convert.ToDouble(x[i]), Convert.ToDouble(y[i]), 0);
            }

            OnDatasetDataChanged(new KeyValueEventArgs(DefaultName, null));
        }

        /// <summary>
        /// Records the point as the latest one, which LatestPoint and the markers use, then appends
        /// to all three arrays. The limit check comes after the append, so the point is already
        /// stored when it throws.
        /// </summary>
        protected void OnAddDataPoint(double x, double y, double z)
        {
            _latestX = x;
            _latestY = y;
            _latestZ = z;

            X.Values.Add(x);
            Y.Values.Add(y);
            Z.Values.Add(z);

            if (!(X is DataArrayRT))
            {
                if (X is DataArray && _maxNrPoints != 0)
                {
                    throw new Exception("No real time plot for this DataArray type supported");
                }
            }
        }

        #endregion

        #region Real Time Marker

        /// <summary>
        /// Only active when a point limit is set. The Plus type re-adds a single marker at
        /// LatestPoint after clearing the old one by tag.
        /// </summary>
        protected void DrawRealTimeMarker()
        {
            if (_maxNrPoints == 0)
            {
                return;
            }
            switch (Plot.RealTimeMarkerType)
            {
                default:
                    break;
                case RealTimeMarkerType.Plus:
                    Plot.DrawableItemsAdditional.Clear(TagName);
                    Plot.DrawableItemsAdditional.AddMarker(this.MarkerRealTime, this.LatestPoint, TagName, PlotSurface.XAxisPosition.Bottom, PlotSurface.YAxisPosition.Left, PlotSurface.ZAxisPosition.Front);
                    break;
                case RealTimeMarkerType.PositioningCross:
                    UpdatePositioningsCross();
                    break;
                case RealTimeMarkerType.PositioningTag:
                    UpdatePositioningsTag();
                    break;
                case RealTimeMarkerType.PositioningCrossAndTag:
                    UpdatePositioningsTag();
                    UpdatePositioningsCross();
                    break;
            }
        }

        /// <summary>
        /// Builds an "(x, y, z)" text in which each part is formatted by its axis settings. A part
        /// stays empty when the surface has no such axis. The text is drawn as an arrow tag with
        /// black text and a red arrow at the latest point.
        /// </summary>
        private void UpdatePositioningsTag()
        {
            Plot.DrawableItemsAdditional.Clear(TagName);

            string xstring = string.Empty;
            string ystring = string.Empty;
            string zstring = string.Empty;

            if (InnerPlotSurface3D.XAxis != null)
            {
                xstring = NPlotAxis.GetFormattedStringWithTrailingZeroes((NPlotAxis)Plot.Axes[0], _latestX);
            }
            if (InnerPlotSurface3D.YAxis != null)
            {
                ystring = NPlotAxis.GetFormattedStringWithTrailingZeroes((NPlotAxis)Plot.Axes[1], _latestY);
            }
            if (InnerPlotSurface3D.ZAxis != null)
            {
                zstring = NPlotAxis.GetFormattedStringWithTrailingZeroes((NPlotAxis)Plot.Axes[2], _latestZ);
            }

            string text = string.Format("({0}, {1}, {2})", xstring, ystring, zstring);

            var data = Plot.DrawableItemsAdditional.AddNew(DrawableCollection.DrawableType.ArrowTextVisibleText, new XYZPosition(-1, _latestX, _latestY, _latestZ),
                                                           TagName, text, Color.Black);
            ((ArrowTextItem) ((NPlotDrawable<IDrawable3D>) data).InternalDrawable).ArrowColor = Color.Red;
        }

        /// <summary>
        /// Adds three gray lines through the latest point, one parallel to each axis. They go
        /// straight onto the surface, not into the tagged additional items.
        /// </summary>
        private void UpdatePositioningsCross()
        {
            InnerPlotSurface3D.Add(new HorizontalLine3D(_latestY, _latestZ, Color.Gray));
            InnerPlotSurface3D.Add(new VerticalLine3D(_latestX, _latestZ, Color.Gray));
            InnerPlotSurface3D.Add(new DepthLine3D(_latestX, _latestY, Color.Gray));
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Reading builds a new XYZPosition each time, and setting copies the three coordinates
        /// into the latest-point fields.
        /// </summary>
        public XYZPosition LatestPoint
        {
            get
            {
                return new XYZPosition(-1, _latestX, _latestY, _latestZ);
            }
            set
            {
                _latestX = value.X;
                _latestY = value.Y;
                _latestZ = value.Z;
            }
        }
        
        /// <summary>
        /// A 3D dataset always uses Z, so the setter ignores its value.
        /// </summary>
        public override bool ZUse
        {
            get
            {
                return true;
            }
            set
            {
                // do nothing. It is always true.
            }
        }
        public override bool HighLight
        {
            get
            {
                return base.HighLight;
            }
            // Keeps the drawer's flag in step with the dataset's, so the next GetDrawable applies
            // the highlight. The plot is then redrawn.
            set
            {
                InnerDrawable.HighLight = value;
                base.HighLight = value;
                Plot.Refresh(false);
            }
        }
        #endregion
    }
}
