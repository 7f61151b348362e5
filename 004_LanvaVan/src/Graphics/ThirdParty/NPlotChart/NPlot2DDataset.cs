using System;
using System.Collections.Generic;
using LanvaVan.Utils.General;
using LanvaVan.NPlot;
using LanvaVan.Maths;
using static LanvaVan.NPlot.PlotSurface;
using System.Drawing;
using System.Collections;
using Color = System.Drawing.Color;
using LanvaVan.Utils;



namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
	/// <summary>
	///		NPlot2DDataset is a dataset with 2 or 3 numerical values per point that can be drawn in an EcoNPlot.
	/// </summary>
	public class NPlot2DDataset : Dataset
	{
		// default is true
		private bool _useDefaultYAxis = true;

		/// <summary>
		/// AdditionalDrawables are dwaring objects that have to be drawn additionally, e.g. Markers or Trendline
		/// </summary>
		public List<LanvaVan.NPlot.IDrawable2D> AdditionalDrawables { get; set; } = new List<LanvaVan.NPlot.IDrawable2D>();
		
		/// <summary>
		/// Used for Plot2D: every x axis has its specific list of y and z values
		/// (concerning shrinking)
		/// </summary>
		protected IList<double> _x1Shrink;
		protected IList<double> _x2Shrink;
		protected IList<double> _yShrink;
		protected IList<double> _zShrink;

		private Color _ZColor;
		private bool _zUse;
        
		/// <summary>
		/// GET - a reference to the Plot as a NPlotSurface2D object (to add dataset)
		/// </summary>
		private NPlotSurface2D NPlotSurface2D { get { return Plot as NPlotSurface2D; } }
		/// <summary>
		/// GET - a reference to the Plot as a NPlot2DPlot object (no axis rulers)
		/// </summary>
		private NPlot2DPlot NPlot2DPlot { get { return Plot as NPlot2DPlot; } }
        

		#region public members
        #region initialisation&clone
        /// <summary>
        /// Initialisation: NPlot2DDataset without realtime plotting support
        /// </summary>
        /// <param name="plotStyle"></param>
        public NPlot2DDataset(PlotStyle plotStyle) : this(plotStyle, 0)
        {
        }
        /// <summary>
        /// With nrOfPoints &gt; 0 the X, Y and Z arrays are DataArrayRT buffers of that size and
        /// real-time markers are drawn; with 0 they are plain DataArrays and no marker is drawn.
        /// </summary>
        public NPlot2DDataset(PlotStyle plotStyle, int nrOfPoints)
            : base(nrOfPoints)
        {
            // SetPlotStyle runs before Init, but both only touch fields that the other does not
            // read, so their order can be swapped.
            SetPlotStyle(plotStyle);
            Init();
            // DataArray x,y,z (buffer), and DataArrayRT as real time support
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
        #endregion
        #region fields
        /// <summary>
		/// GET - the third color of the Dataset (Line2D has two colors: color for XY plane and color for XZ plane)
		/// </summary>
		public Color ZColor
		{
			get { return _ZColor; }
		}
        #endregion
        #region methods
		/// <summary>
		/// GET the plot style from the inner drawable
		/// </summary>
        /// <returns></returns>
		protected override PlotStyle GetPlotStyle()
		{
			// This must list the same drawable types as SetPlotStyle, or a style that can be set
			// could not be read back and would throw.
			if (InnerDrawable is NPlot2DLineDraw)
			{
				return PlotStyle.LinePlot;
			}
			else if (InnerDrawable is NPlot2DPointDraw)
			{
				return PlotStyle.PointPlot;
			}
			else if (InnerDrawable is NPlot2DCombiDraw)
			{
				return PlotStyle.CombiPlot;
			}
            else if (InnerDrawable is NPlot2DStepDraw)
            {
                return PlotStyle.StepPlot;
            }
            else if (InnerDrawable is NPlot2DHistogramDraw)
            {
                return PlotStyle.HistogramPlot;
            }
            else
            {
                throw new ArgumentException("NPlot2DDataset: unknown plotStyle");
            }                        
		}		

        /// <summary>
        /// Set the PlotStyle to the inner drawable
        /// </summary>
        /// <param name="plotStyle"></param>
		protected override void SetPlotStyle(PlotStyle plotStyle)
		{
			// Every style creates a fresh drawable, so changing the style also resets the
			// drawable's HighLight flag to false.
			switch (plotStyle)
			{
                case PlotStyle.LinePlot:
                    {
                        InnerDrawable = new NPlot2DLineDraw();
                        break;
                    }
                case PlotStyle.PointPlot:
                    {
                        InnerDrawable = new NPlot2DPointDraw();
                        break;
                    }
                case PlotStyle.CombiPlot:
                    {
                        InnerDrawable = new NPlot2DCombiDraw();
                        break;
                    }
                case PlotStyle.StepPlot:
                    {
                        InnerDrawable = new NPlot2DStepDraw();
                        break;
                    }
                case PlotStyle.HistogramPlot:
                    {
                        InnerDrawable = new NPlot2DHistogramDraw();
                        break;
                    }
				default:
				    {
                        throw new ArgumentException("Init NPlot2DDataset: plotStyle not supported: " + plotStyle);
				    }
			}
		}

        #endregion

		private void Init()
		{
			// The Z series is off by default and is drawn in red on the top/right axes once ZUse
			// is set.
			this._ZColor = Color.Red;
			this._zUse = false;			
			
			// Each dataset owns its own drawable collections; Clone replaces them so that a clone
			// never shares a list with its source.
			DrawableItems = new NPlot2DDrawableCollection();
			DrawableItemsAdditional = new NPlot2DDrawableCollection();
		}
       
        #region drawing
		/// <summary>
		///     Draw the dataset - if newData is true, if the DataArrays have changed.
		/// </summary>
		public virtual void Draw(bool newData, MinMaxInfoAxes minMaxInfo)
		{   
			// 2 values always expected
			if ((Y != null)
			    && (Y.Values.Count > 0)) 
			{
				// the "positions" of the drawables depend on x values because every x value has specific y values (shrink)
				if(newData)
				{
					// Shrunk arrays are rebuilt only when newData is true; otherwise the lists
					// from the previous draw are reused even if the plot's shrink settings have
					// changed.
					SetShrinkData();
				}				

				// x & y axis have to be set, or x & z axis
                BaseSequencePlot2D drawable = InnerDrawable.GetDrawableXY(this);
                // A null LegendText hides the series from the legend instead of showing an empty
                // entry.
                drawable.Label = LegendText;
                drawable.ShowInLegend = (drawable.Label != null);

				// y array is mandatory
				drawable.OrdinateData = (_yShrink != null) ? _yShrink : Y.Values;

				if(X != null)
				{
					drawable.AbscissaData = (_x1Shrink != null) ? _x1Shrink : X.Values;
				}

                // The Z series is drawn only on the default (left) Y axis layout; with the right Y
                // axis, ZUse has no effect.
                if (UseDefaultYAxis)
                {
                    // draw x & y axis linear
                    Draw(drawable, XAxisPosition.Bottom, YAxisPosition.Left, minMaxInfo);
                    
                    if (ZUse)
                    {
                        // draw x & z axis (main xticks, every xtick same)
                        drawable = InnerDrawable.GetDrawableXZ(this);
                        // The XZ drawable gets no label and is kept out of the legend, so each
                        // dataset has one legend entry.
                        drawable.ShowInLegend = false;			// do not show third axis in legend

                        drawable.OrdinateData = (_zShrink != null) ? _zShrink : Z.Values;

                        if (X != null)
                        {
                            // Z has its own shrunk X list (_x2Shrink) because thinning Z picks
                            // different x positions than thinning Y.
                            drawable.AbscissaData = (_x2Shrink != null) ? _x2Shrink : X.Values;
                        }

                        Draw(drawable, XAxisPosition.Top, YAxisPosition.Right, minMaxInfo);
                    }
                }
                else
                {
                    // draw x & y axis linear
                    Draw(drawable, XAxisPosition.Bottom, YAxisPosition.Right, minMaxInfo);
                }
			}
		}
		#endregion
		
		/// <summary>
		/// inner drawable has to be an instance of NPLotDraw2D
		/// </summary>
		public PlotDraw2D InnerDrawable { get;	set; }		


		#region private members

		/// <summary>
		///	Calculate the new values if wanted
		///		for continuous curves: select / estimate new values for some positions of x values
		///		for step curses: select / estimate the highest and lowest value for some positions of x values
		///		these positions are "equidistant" in the range of the x Values depending lineSmooth
		///		resulting values are new OrdinateData (_yShrink) and AbscissaData (_xShrink)
		/// </summary>
		protected void SetShrinkData()
		{
			// Thinning is skipped when there is no X, when shrinking is off, or when the point
			// count is at most ShrinkSize. For example, with ShrinkSize 500, 400 points are drawn
			// as they are and 5000 points are thinned.
			int size = Y.Values.Count;
			if (X == null
                || !Plot.ShrinkEnable
                || (Plot.ShrinkEnable && Plot.ShrinkSize >= size))
			{
                // Clearing all four lists makes Draw fall back to the raw X, Y and Z values.
                _x1Shrink = null; _yShrink = null;
                _x2Shrink = null; _zShrink = null;
				return;
			}

            // shrink y & z data
            if (Y != null)
            {
                IList<double> shrinkY;
                // X cannot be null here because of the early return above, so only the branch with
                // X values runs.
                if (X == null)
                {
                    Shrink.ShrinkingDifferential(Y.Values, Plot.ShrinkSize, out shrinkY);
                }
                else
                {
                    // The returned list holds the x positions that match shrinkY one to one; it
                    // becomes the abscissa of the Y curve.
                    _x1Shrink = Shrink.ShrinkingDifferential(Y.Values, X.Values, Plot.ShrinkSize, out shrinkY);
                }
                _yShrink = shrinkY;
            }
            else
            {
                _yShrink = null;
                _x1Shrink = null;
            }

            // An empty Z (the usual case without ZUse) clears its shrunk lists, so Draw uses
            // Z.Values directly.
            if (Z != null && Z.Values.Count != 0)
            {
                IList<double> shrinkZ;
                if (X == null)
                {
                    Shrink.ShrinkingDifferential(Z.Values, Plot.ShrinkSize, out shrinkZ);
                }
                else
                {
                    _x2Shrink = Shrink.ShrinkingDifferential(Z.Values, X.Values, Plot.ShrinkSize, out shrinkZ);
                }
                _zShrink = shrinkZ;
            }
            else
            {
                _zShrink = null;
                _x2Shrink = null;
            }

            // Wrapping the results in DataArray gives the drawables their own list objects instead
            // of the lists returned by the shrink call.
            if (_x1Shrink != null)
            {
                _x1Shrink = new DataArray(_x1Shrink);
            }
            if (_yShrink != null)
            {
                _yShrink = new DataArray(_yShrink);
            }
            if (_x2Shrink != null)
            {
                _x2Shrink = new DataArray(_x2Shrink);
            }
            if (_zShrink != null)
            {
                _zShrink = new DataArray(_zShrink);
            }
		}

        #region axis manipulation
        /// <summary>
        /// copies axis settings from plot (EcoAxis)
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="ecoAxis"></param>
        private void SetAxisSettings(Axis axis, IEcoAxis ecoAxis)
        {
            // A null axis is possible when a log or sqrt right axis could not be built; it is then
            // left unset.
            if (axis == null)
            {
                return;
            }

            // NaN means "no bound given": the axis keeps the range it computed from the data.
            double xMin = double.NaN;
            double xMax = double.NaN;

            // Fixed forces both bounds. MinimumSize only widens the axis to at least the
            // configured range and never narrows it.
            if (ecoAxis.ScaleMode == ScaleMode.Fixed)
            {
                // set from peldaDor
                xMin = ecoAxis.ScaleMinValue;
                xMax = ecoAxis.ScaleMaxValue;
            }
            else if (ecoAxis.ScaleMode == ScaleMode.MinimumSize)
            {
                // correct plot contains zero point
                if (NPlot2DPlot.ShowOrigin)
                {
                    // With ShowOrigin the range is stretched to include 0; for example, data from
                    // 5 to 20 becomes 0 to 20 before the minimum size is applied.
                    if (axis.WorldMin > 0.0)
                    {
                        axis.WorldMin = 0.0;
                    }
                    if (axis.WorldMax < 0.0)
                    {
                        axis.WorldMax = 0.0;
                    }
                }

                // plot points exceed given min size
                if (axis.WorldMin > ecoAxis.ScaleMinValue)
                {
                    xMin = ecoAxis.ScaleMinValue;
                }

                // plot points exceed given min size
                if (axis.WorldMax < ecoAxis.ScaleMaxValue)
                {
                    xMax = ecoAxis.ScaleMaxValue;
                }
            }
            // In all cases, fixed, minzero, minimumsize AND default:
            //  there will be NO reset of lower/upper bound if
            //      new previous points did not exceed precalculated bounds
            //      peldaDor created new NPlot2DPlot with new values because of new curve bounds
            if (!double.IsNaN(xMin))
            {
                axis.WorldMin = xMin;
            }
            if (!double.IsNaN(xMax))
            {
                axis.WorldMax = xMax;
            }            

            // axis label ("Voltage [mV]")
            if (ecoAxis.Label != null && ecoAxis.ShowLabel)
            {
                axis.Label = ecoAxis.Label;
            }
            else
            {
                // if label is null or is not shown no label will be written
                axis.Label = null;
            }

            // number formatter of the plot axis
            axis.NumberFormatter = ((NPlotAxis)ecoAxis).NumberFormatter;

            // LabelColor is set again below from the same value; both assignments have the same
            // effect.
            axis.LabelColor = ecoAxis.LabelColor;
            axis.LabelFont = ecoAxis.LabelFont;

            // axis color of mark axis
            axis.AxisColor = ecoAxis.AxisColor;

            // axis label color
            axis.LabelColor = ecoAxis.LabelColor;

            // TicksLabelAngle
            axis.TicksLabelAngle = ecoAxis.TickTextAngle;
            // FlipTicksLabel is reset here; CorrectTickTextAngles sets it again for the upper X
            // axis and the left Y axis after all axes are built.
            axis.FlipTicksLabel = false;

            // tick label color
            axis.TickTextColor = ecoAxis.TickTextColor;

            // tick label font
            axis.TickTextFont = ecoAxis.TickTextFont;
        }
        #endregion

		/// <summary>
		/// Draws the plot on with the correct drawableXY, XZ and axes.
		/// </summary>
		protected void Draw(BaseSequencePlot2D plot, XAxisPosition xp, YAxisPosition yp, MinMaxInfoAxes minMaxInfo)
		{
			// check
			if (Plot == null)
			{
				return;
			}			
			
			// Only real-time datasets (buffer size > 0) get the latest-point marker, and it is
			// refreshed on every draw.
			if(_maxNrPoints != 0)
			{
				DrawRealTimeMarker();
			}
			
			// draw the plot
			NPlot2DPlot.AdjustAxisRule adjustRule;
			// Items added first are painted first, so additional drawables stay behind the curve.
			if (DrawAxes)
			{
                // additional drawable first (drawn in the background)
                foreach (IDrawable2D drawable in AdditionalDrawables)
                {
                    NPlotSurface2D.InnerPlotSurface2D.Add(drawable, xp, yp);
                }

                // add the dataset second (drawn top most)
                NPlotSurface2D.InnerPlotSurface2D.Add(plot, xp, yp);                
			}
			else
			{
                // add additional drawable first (drawn in the background)
                foreach (IDrawable2D drawable in AdditionalDrawables)
                {
                    NPlot2DPlot.Add(drawable, false);
                }

                // add the dataset second (drawn top most)
                NPlot2DPlot.Add(plot, false);
				// Without axes only the drawables are added; none of the axis setup below applies.
				return;
			}
            
			// With locked axes the data is added but the current axes, their ranges and their
			// settings are kept.
			if(NPlotSurface2D.InnerPlotSurface2D.LockAxes)
			{
                return;
			}

            // NPlot X and Y axis for ticks and tick x/y text and titlestring
            for (int i = 0; i <= 1; i++)		// i=0 do X axis, i=1 do Y axis
            {
                // axisIndex indexes Plot.Axes and minMaxInfo.Axes. It is 0 for X and 1 for the
                // left Y, or 2 when the dataset uses the right Y axis.
                int axisIndex = i;
                Axis axis;                  // could be x axis, y axis or y2 axis
                IList<double> values = null;// corresponding data values for x and y axis
                if (axisIndex == 0)
                {
                    // X
                    axis = NPlotSurface2D.InnerPlotSurface2D.XAxis;
                    if (X != null)
                    {
                        values = X.Values;
                    }
                }
                else
                {
                    // Y
                    axis = NPlotSurface2D.InnerPlotSurface2D.YAxis;
                    if (axisIndex == 1 && !UseDefaultYAxis)
                    {
                        // Plot.Axes must then hold at least three entries, or this index is out of
                        // range.
                        axisIndex = 2;      // data for y axis 0, axis to be created for y axis 2
                        axis = NPlotSurface2D.InnerPlotSurface2D.YAxis2;
                    }
                    if (Y != null && axis != null)
                    {
                        values = Y.Values;
                    }
                }

                // NPlot axis
                Axis npAxis;

                // create axis according to AxisType
                switch (Plot.Axes[axisIndex].AxisType)
                {
                    case AxisType.Linear:
                        // The new axis is built from the current surface axis, so ranges set by
                        // earlier datasets carry over.
                        npAxis = new LinearAxis(axis);
                        ((LinearAxis)npAxis).SmallTickCounts = Dataset.smallTickCounts;
                        break;
                    case AxisType.LogarithmicAbsolute:
                        if (axis != null)
                        {
                            if (values != null)
                            {
                                // With data present, the log axis range comes from the min/max
                                // info for this axis index.
                                npAxis = SetLogAbsAxis(axis, minMaxInfo.Axes[axisIndex]);
                            }
                            else
                            {
                                if (Y != null)
                                {
                                    // Without values the log axis is set up from the point count
                                    // alone.
                                    npAxis = SetLogAbsAxis(axis, Y.Values.Count);
                                }
                                else
                                {
                                    npAxis = new LogAbsAxis();
                                }
                            }
                        }
                        else
                        {
                            npAxis = new LogAbsAxis();
                        }
                        break;
                    case AxisType.SquareRootAbsolute:
                        if (axis != null)
                        {
                            if (values != null)
                            {
                                npAxis = SetSqrtAbsAxis(axis, minMaxInfo.Axes[axisIndex]);
                            }
                            else
                            {
                                if (Y != null)
                                {
                                    npAxis = SetSqrtAbsAxis(axis, Y.Values.Count);
                                }
                                else
                                {
                                    npAxis = new SquareRootAbsAxis();
                                }
                            }
                        }
                        else
                        {
                            npAxis = new SquareRootAbsAxis();
                        }
                        break;
                    case AxisType.Pi:
                        npAxis = new PiAxis(axis);
                        break;
                    case AxisType.Time:
                        npAxis = new TimeAxis(axis);
                        break;
                    default:
                        throw new Exception("AxisType not supported");
                }
                // Reversed must be set on the new object because the new axis replaces the surface
                // axis.
                npAxis.Reversed = Plot.Axes[axisIndex].Reversed;

                // NPlot number formatter (define before setting axis properties - MovedCornerTag....!!!!!!!!!!)
                SetAxisSettings(npAxis, Plot.Axes[axisIndex]);

                // xaxis for dataset (show unit or not)
                if (ShowUnitInValues)
                {
                    if (axisIndex == 0)
                    {
                        // Index 0 shows UnitX; both Y axes (index 1 or 2) show UnitY.
                        npAxis.NumberFormatter.Unit = UnitX;
                    }
                    else
                    {
                        npAxis.NumberFormatter.Unit = UnitY;
                    }
                }
                else
                {
                    if(npAxis != null)
                    {
                        npAxis.NumberFormatter.Unit = string.Empty;
                    }
                }

                // set new axis to NPlotSurface2D          
                if (axisIndex == 0)
                {
                    NPlotSurface2D.InnerPlotSurface2D.XAxis = npAxis;
                }
                else if (axisIndex == 1)
                {
                    NPlotSurface2D.InnerPlotSurface2D.YAxis = npAxis;
                }
                else
                {
                    NPlotSurface2D.InnerPlotSurface2D.YAxis2 = npAxis;
                }
            }

            // copy second YAxis to NPlotSurfaces (already set if YAxis is created)
            if (yp == YAxisPosition.Right)
            {
                // NPlot axis
                Axis npAxis;

                // create axis according to AxisType
                int index = 1;
                // With three configured axes the right axis settings are at index 2; with two, the
                // right axis shares index 1.
                if (Plot.Axes.Length == 3)
                {
                    // define index once: this method can be called three times
                    index = 2;      // y axis at index=1
                }
                switch (Plot.Axes[index].AxisType)
                {
                    case AxisType.Linear:
                        npAxis = new LinearAxis(
                            NPlotSurface2D.InnerPlotSurface2D.YAxis2);
                        ((LinearAxis)npAxis).SmallTickCounts
                            = Dataset.smallTickCounts;
                        break;
                    case AxisType.LogarithmicAbsolute:
                        if (NPlotSurface2D.InnerPlotSurface2D.YAxis2 != null)
                        {
                            // Y.Values is dereferenced before the Y null check; Draw reaches here
                            // only when Y is non-null.
                            if (Y.Values != null)
                            {
                                npAxis = SetLogAbsAxis(
                                    NPlotSurface2D.InnerPlotSurface2D.YAxis2,
                                    minMaxInfo.Axes[2]);
                            }
                            else if (Y != null)
                            {
                                npAxis = SetLogAbsAxis(
                                    NPlotSurface2D.InnerPlotSurface2D.YAxis2,
                                    Y.Values.Count);
                            }
                            else
                            {
                                // A null axis leaves YAxis2 unset; SetAxisSettings returns at once
                                // for it.
                                npAxis = null;
                            }
                        }
                        else
                        {
                            npAxis = null;
                        }
                        break;
                    case AxisType.SquareRootAbsolute:
                        if (NPlotSurface2D.InnerPlotSurface2D.YAxis2 != null)
                        {
                            if (Y.Values != null)
                            {
                                npAxis = SetSqrtAbsAxis(
                                    NPlotSurface2D.InnerPlotSurface2D.YAxis2,
                                    minMaxInfo.Axes[2]);
                            }
                            else if (Y != null)
                            {
                                npAxis = SetSqrtAbsAxis(
                                    NPlotSurface2D.InnerPlotSurface2D.YAxis2,
                                    Y.Values.Count);
                            }
                            else
                            {
                                npAxis = null;
                            }
                        }
                        else
                        {
                            npAxis = null;
                        }
                        break;
                    case AxisType.Pi:
                        npAxis = new PiAxis(
                            NPlotSurface2D.InnerPlotSurface2D.YAxis2);
                        break;
                    case AxisType.Time:
                        npAxis = new TimeAxis(
                            NPlotSurface2D.InnerPlotSurface2D.YAxis2);
                        break;
                    default:
                        throw new Exception("AxisType not supported");
                }
                if (npAxis != null)
                {
                    npAxis.Reversed = Plot.Axes[index].Reversed;
                }

                // NPlot number formatter (define before setting axis properties - MovedCornerTag....!!!!!!!!!!)
                SetAxisSettings(npAxis, Plot.Axes[index]);

                // The rebuilt right axis replaces the one set in the loop above, so the settings
                // from index 1 or 2 are the ones that apply.
                NPlotSurface2D.InnerPlotSurface2D.YAxis2 = npAxis;
            }

            // some other corrections needed for axis because of time axis
		    CorrectTickTextAngles();

            // x and y axes will be enlarged if the Drawable is placed near the border of the frame
            adjustRule = NPlot2DPlot.AdjustAxisRule.TakeOuterValues;
            // TakeOuterValues enlarges the axes so that drawables near the frame border are not
            // clipped.
            NPlot2DPlot.AdjustIsoMetricAxis(NPlot2DPlot, true, adjustRule);
		}

		/// <summary>
		/// Correct the tick label angles. If a axis is not rotated it has to be seen
		/// that the normal frame is used. Practically this means that the
		/// FlipTicksLabel is set to false.
		/// </summary>
		private void CorrectTickTextAngles()
		{
			PlotSurface2D psurface2d = NPlotSurface2D.InnerPlotSurface2D;
			// X2 axis (upper)
			if (psurface2d.XAxis2 != null)
			{
				if (Plot.Axes[0].TickTextAngle != 0.0f)
				{
					// A non-zero angle is turned by 180° and flipped so that the text reads in the
					// same direction as on the opposite axis; for example, 45° becomes 225°.
					psurface2d.XAxis2.TicksLabelAngle =
						Plot.Axes[0].TickTextAngle + 180.0f;
					psurface2d.XAxis2.FlipTicksLabel = true;
				}
				else
				{
					psurface2d.XAxis2.TicksLabelAngle = 0.0f;
					psurface2d.XAxis2.FlipTicksLabel = false;
				}
			}

			// Y axis (left)
			if (psurface2d.YAxis != null)
			{
				if (Plot.Axes[1].TickTextAngle != 0.0f)
				{
					psurface2d.YAxis.TicksLabelAngle =
						Plot.Axes[1].TickTextAngle + 180.0f;
					psurface2d.YAxis.FlipTicksLabel = true;
				}
				else
				{
					psurface2d.YAxis.TicksLabelAngle = 0.0f;
					psurface2d.YAxis.FlipTicksLabel = false;
				}

				// The offset of the Y label ignores the tick text rotation, so rotated tick text
				// does not move the label.
				psurface2d.YAxis.CalculateLabelOffsetWithoutRotation = true;
			}

			// YAxis2 axis (right)
			if (psurface2d.YAxis2 != null)
			{
				psurface2d.YAxis2.CalculateLabelOffsetWithoutRotation = true;
			}
		}

		/// <summary>
		/// add markers and positioning cross
		/// </summary>
		protected void DrawRealTimeMarker()
		{
			// markers
			string latestValueTagname = LatestValueTagName;		// "MarkerLatestValue" & nr

			// The number counts from 1 and is this dataset's position in Plot.Datasets, so each
			// dataset's marker has its own tag; for example, the second dataset uses tag name +
			// "2".
			int datasetNr = 1;
			foreach (object dataset in Plot.Datasets)
			{
				// If this dataset is not in the list, the number is count + 1.
				if (((Dataset)dataset).Equals(this))
				{
					break;
				}
                datasetNr ++ ;
			}
			latestValueTagname += datasetNr.ToString();

			// must be realtime dataset
			if (_maxNrPoints != 0)
			{
				XAxisPosition xAxisPos = XAxisPosition.Bottom;
				YAxisPosition yAxisPos =
					(UseDefaultYAxis) ? YAxisPosition.Left : YAxisPosition.Right;

				switch (Plot.RealTimeMarkerType)
				{
					case RealTimeMarkerType.Plus:
					{
						// The old marker with this tag is removed first, so only one latest-point
						// marker is shown per dataset.
						Plot.DrawableItemsAdditional.Clear(latestValueTagname);
						Plot.DrawableItemsAdditional.AddMarker(
							MarkerRealTime,
							LatestPoint,
							latestValueTagname,
							xAxisPos,
							yAxisPos);
						break;
					}
					case RealTimeMarkerType.PositioningCross:
					{
						UpdatePositioningsCross(xAxisPos, yAxisPos);
						break;
					}
					case RealTimeMarkerType.PositioningTag:
					{
						UpdatePositioningsTag(latestValueTagname, xAxisPos, yAxisPos);
						break;
					}
					case RealTimeMarkerType.PositioningCrossAndTag:
					{
						UpdatePositioningsTag(latestValueTagname, xAxisPos, yAxisPos);
						UpdatePositioningsCross(xAxisPos, yAxisPos);
						break;
					}
				}
			}
		}

        /// <summary>
        /// Update the positioning tag at the latest point. It shows the
        /// values of the latest point.
        /// </summary>
        /// <param name="tagname"></param>
        /// <param name="xAxisPos"></param>
        /// <param name="yAxisPos"></param>
        private void UpdatePositioningsTag(
            string tagname,
            XAxisPosition xAxisPos, YAxisPosition yAxisPos)
        {
            // clear old marker(-s)
            Plot.DrawableItemsAdditional.Clear(tagname);
            
            // default: not initialised
            string xValue = string.Empty;
            string yValue = string.Empty;

            // get value from axes
            if (NPlotSurface2D.InnerPlotSurface2D.XAxis != null)
            {
                xValue = NPlotAxis.GetFormattedStringWithTrailingZeroes(
                    (NPlotAxis)Plot.Axes[0], LatestPoint.X);
            }
            
            if (NPlotSurface2D.InnerPlotSurface2D.YAxis != null)
            {
                yValue = NPlotAxis.GetFormattedStringWithTrailingZeroes(
                    (NPlotAxis)Plot.Axes[1], LatestPoint.Y);
            }

            // set marker text and draw it
            string text = string.Format("({0}, {1})", xValue, yValue);
            // The tag sits at the latest point, with text such as "(1.20, 3.40)" formatted by the
            // plot's X and Y axis formatters.
            NPlotDrawable<IDrawable2D> marker =
                (NPlotDrawable<IDrawable2D>)Plot.DrawableItemsAdditional.AddNew(
                DrawableCollection.DrawableType.ArrowTextVisibleText,
                new XYPosition(-1, _latestX, _latestY), tagname, text, Color.Black);
            
            marker.XAxisPosition = xAxisPos;
            marker.YAxisPosition = yAxisPos;

            ((ArrowTextItem)marker.InternalDrawable).ArrowColor = Color.Red;
        }

        /// <summary>
        /// Update the positioning cross. It shows a cross with two
        /// lines at the latest point.
        /// </summary>
        /// <param name="xAxisPos"></param>
        /// <param name="yAxisPos"></param>
        private void UpdatePositioningsCross(XAxisPosition xAxisPos, YAxisPosition yAxisPos)
        {
            // The cross lines are added straight to the surface on each draw, with no tag to clear
            // them.
            NPlotSurface2D.InnerPlotSurface2D.Add(
                new LanvaVan.NPlot.HorizontalLine2D(_latestY, Color.Gray),
                xAxisPos, yAxisPos);
            
            NPlotSurface2D.InnerPlotSurface2D.Add(
                new LanvaVan.NPlot.VerticalLine2D(_latestX, Color.Gray),
                xAxisPos, yAxisPos);
        }
 
        #endregion

        public XYPosition LatestPoint
		{
			// -1 is passed as the first XYPosition argument here and in UpdatePositioningsTag.
			get { return new XYPosition(-1, _latestX, _latestY); }
			set
			{
				_latestX = value.X;
				_latestY = value.Y;
			}
		}

		/// <summary>
		/// Add a single data point to the dataset
		/// </summary>
		/// <remarks>
		///		initial X and all Y arrays have to be expanded
		///		positioning of drawables are not determined
		/// </remarks>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public override void AddDatapoint(double x, double y)
		{
			OnAddDataPoint(x, y);
			// DefaultName with a null value tells listeners that the data changed without saying
			// which value.
			OnDatasetDataChanged(new KeyValueEventArgs(DefaultName, null));
		}

        private void AddDataRange(IList<double> x, IList<double> y, int count)
        {
            X.AddRange(x, count);
            Y.AddRange(y, count);

            // The latest point is the last index that exists in both arrays, so arrays of unequal
            // length do not cause an index error.
            int maxPos = Math.Min(X.Values.Count, Y.Values.Count);
            if (maxPos > 0)
            {
                // SetLatestPoint stores the point only for real-time buffers; for plain arrays
                // this call has no effect.
                SetLatestPoint(X.Values[maxPos - 1], Y.Values[maxPos - 1]);
            }
        }

		/// <summary>
		/// Define the data of the dataset
		/// </summary>
		/// <remarks>
		/// initial X and all Y arrays have to be assigned for all x and y values
		/// positioning of drawables are determined
		/// only for dataset without ShowOnlyLatestPoint and x and ycount are equal!!
		/// </remarks>
		public override void AddDataPoints(IList<double> x, IList<double> y)
		{
			if (x == null || x.Count == 0)
			{
                // Without x values, DataArray.MakeList(count) supplies the abscissa for the y
                // values.
                int count = y.Count;
                AddDataRange(DataArray.MakeList(count), y, count);
			}
			else
			{
				// Extra values in the longer list are ignored.
				int count = Math.Min(x.Count, y.Count);
                AddDataRange(x, y, count);

				if (count > 0)
				{
					// The decremented count is not used afterwards.
					--count; // to get the latest position
				}
			}
			OnDatasetDataChanged(new KeyValueEventArgs(DefaultName, null));
		}

		/// <summary>
		/// SET the latest point only for real time plotting
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		private void SetLatestPoint(double x, double y)
		{
		    if (X is DataArrayRT)
		    {
                _latestX = x;
                _latestY = y;		       
		    }
		}
        /// <summary>
        /// Define the data of the dataset
        /// </summary>
        /// <remarks>
        /// initial X and all Y arrays have to be assigned for all x and y values
        /// positioning of drawables are determined
        /// only for dataset without ShowOnlyLatestPoint and x and ycount are equal!!
        /// </remarks>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public override void AddDataPoints(IList x, IList y)
        {
            if (x == null || x.Count == 0)
            {
                int count = y.Count;
                AddDataRange(DataArray.MakeList(count), DataArray.MakeList(y, count), count);
            }
            else
            {
                int count = Math.Min(x.Count, y.Count);
                AddDataRange(DataArray.MakeList(x, count), DataArray.MakeList(y, count), count);

            }
            OnDatasetDataChanged(new KeyValueEventArgs(DefaultName, null));
        }

		protected void OnAddDataPoint(double x, double y)
		{
			X.AddPoint(x);
			Y.AddPoint(y);
            SetLatestPoint(x, y);
		}

		/// <summary>
		/// Add a point with three numeric values (2D in XY and XZ simultaneously)
		/// </summary>
		public override void AddDatapoint(double x, double y, double z)
		{
			OnAddDatapoint(x, y, z);
		}

		protected void OnAddDatapoint(double x, double y, double z)
		{
			// X and Z must have the same length before the add. Points added with two values leave
			// Z shorter, so this throws once 2- and 3-value adds are mixed.
			if (X.Values.Count != Z.Values.Count)
			{
				throw new Exception("AddDataPoint: z array data has invalid length");
			}

			// These calls add to Values directly instead of calling AddPoint as the two-value path
			// does.
			X.Values.Add(x);
			Y.Values.Add(y);
			Z.Values.Add(z);

			// data needed for realtime markers
            if (X is DataArrayRT)
            {
                _latestX = x;
                _latestY = y;
                _latestZ = z;
            }
            else if (X is DataArray && _maxNrPoints != 0)
            {
                throw new Exception("No real time plot for this DataArray type supported");
            }
		}
		#endregion

		#region ZUse IGetCurveChartSettings Members

		public override bool ZUse
		{
			get { return _zUse; }
			set
			{
				_zUse = value;
			}
		}
        
		#endregion

        #region BosDataset Members

		/// <summary>
		/// SET and GET use default (left) yAxis, or use right yAxis
		/// </summary>
		public override bool UseDefaultYAxis
		{
			get { return _useDefaultYAxis; }
			set 
			{
				_useDefaultYAxis = value;				
				// Setting the axis raises a settings event even if the value did not change.
				OnDatasetSettingsChanged(new KeyValueEventArgs("UseDefaultYAxis",value));
			}
		}
        #endregion

		/// <summary>
		///  Standard dataset property: whether this dataset is highlighted
		/// </summary>
		public override bool HighLight
		{
            get { return base.HighLight; }
			set
			{
				// The drawable's flag is set before the refresh so that the next draw uses the
				// highlight.
				InnerDrawable.HighLight = value;
                base.HighLight = value;
				Plot.Refresh(false);
			}
        }

        /// <summary>
        /// Returns a deep clone of a dataset
        /// </summary>
        /// <returns></returns>
		public static NPlot2DDataset Clone(NPlot2DDataset dataset)
		{
			if (dataset == null)
			{
				return null;
			}
			// MemberwiseClone copies all fields, so the event handlers and lists are replaced
			// below to stop the clone sharing them with the source.
			NPlot2DDataset clone = (NPlot2DDataset)dataset.MemberwiseClone();

			// The clone starts with no subscribers, so its changes do not notify the source's
			// listeners.
			ReflectionHelper.ClearEvent(clone, "DataChanged");
			ReflectionHelper.ClearEvent(clone, "SettingsChanged");
            ReflectionHelper.ClearEvent(clone, "SelectionChanged");

			// The list itself is new, but the drawables in it are the same objects as in the
			// source.
			clone.AdditionalDrawables = new List<LanvaVan.NPlot.IDrawable2D>(
				dataset.AdditionalDrawables);
			
			clone.DrawableItems = new NPlot2DDrawableCollection();
			clone.DrawableItems.AddRange(dataset.DrawableItems);
			clone.DrawableItemsAdditional = new NPlot2DDrawableCollection();
			clone.DrawableItemsAdditional.AddRange(dataset.DrawableItemsAdditional);

			clone.LatestPoint = new XYPosition(dataset.LatestPoint);

            // The clone gets arrays of the same kind as the source, with the same values.
            if (dataset._maxNrPoints > 0)
            {
                clone.X = new DataArrayRT(dataset._maxNrPoints);
                clone.X.AddRange(dataset.X.Values, dataset.X.Values.Count);
                clone.Y = new DataArrayRT(dataset._maxNrPoints);
                clone.Y.AddRange(dataset.Y.Values, dataset.Y.Values.Count);
                clone.Z = new DataArrayRT(dataset._maxNrPoints);
                clone.Z.AddRange(dataset.Z.Values, dataset.Z.Values.Count);
            }
            else
            {
                clone.X = new DataArray(dataset.X.Values);
                clone.Y = new DataArray(dataset.Y.Values);
                clone.Z = new DataArray(dataset.Z.Values);
            }

			return clone;
		}
	}
}
