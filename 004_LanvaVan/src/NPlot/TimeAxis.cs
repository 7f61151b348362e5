/*
 * Provides a linear axis whose world values are seconds, labelling large ticks in hours, minutes
 * and seconds. WorldTickPositions_FirstPass chooses tick spacing from the axis span, or from an
 * explicit LargeTickSpanStep, and records a label layout in _largeTickLabelType. DrawTicks,
 * DrawTicks3D, WorldTickPositions_SecondPass and LargeTickLabel read that field. Spans under a
 * minute fall back to LinearAxis ticks, and in 2D to its labels too. Tick positions are converted
 * to TimeSpan at 10^7 ticks per second before formatting.
 */
namespace LanvaVan.NPlot
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    using LanvaVan.NPlot.P3D.Transform3D;

    public class TimeAxis : LinearAxis
    {
        #region Constructors and Helpers

        /// <summary>
        /// Initialize an instance of TimeAxis.
        /// </summary>
        /// <param name="a">The axis to copy settings from.</param>
        public TimeAxis(Axis a)
            : base(a)
        {
            this.Init();
        }

        /// <summary>
        /// Initialize an instance of TimeAxis.
        /// </summary>
        public TimeAxis()
        {
            this.Init();
        }

        public TimeAxis(double worldMin, double worldMax)
            : base(worldMin, worldMax)
        {
            this.Init();
        }

        public TimeAxis(long worldMin, long worldMax)
            : base(worldMin, worldMax)
        {
            this.Init();
        }


        /// <summary>
        /// Every constructor runs this, so the axis unit is seconds unless changed later.
        /// </summary>
        private void Init()
        {
            this.Unit = "s";
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clone the Object.
        /// </summary>
        /// <returns>The clone.</returns>
        public override object Clone()
        {
            // Throws when called on a subclass, because the copy would lose the subclass type. A
            // subclass needs its own Clone.
            TimeAxis a = new TimeAxis();
            if (this.GetType() != a.GetType())
            {
                throw new NPlotException("Clone not defined in derived type. Help!");
            }

            DoClone(this, a);
            return a;
        }
        #endregion

        #region Protected and Internal Methods

        protected static void DoClone(TimeAxis b, TimeAxis a)
        {
            // The _largeTickSpanStep is not cloned.
            Axis.DoClone(b, (Axis)a);
        }

        /// <summary>
        /// Custom drawing of large and small ticks. This function is necessary since an additional information about hours is needed, which
        /// cannot be defined.
        /// </summary>
        /// <param name="g">Graphics object.</param>
        /// <param name="physicalMin">The physical start of the axis.</param>
        /// <param name="physicalMax">The physical end of the axis.</param>
        /// <param name="labelOffset">
        /// [out] Where to draw the axis label. The label draws itself
        /// by this amount.
        /// </param>
        /// <param name="boundingBox">
        /// [out] The bounding box for large ticks (used to properly
        /// place the label for the axis).
        /// </param>
        protected override void DrawTicks(Graphics g, Point physicalMin, Point physicalMax, out object labelOffset, out object boundingBox)
        {
            // With None, LinearAxis draws both the ticks and their labels.
            if (_largeTickLabelType == LargeTickLabelType.None)
            {
                base.DrawTicks(g, physicalMin, physicalMax, out labelOffset, out boundingBox);
                return;
            }

            labelOffset = this.getDefaultLabelOffset(physicalMin, physicalMax);
            boundingBox = null;

            Point point;
            Rectangle bounds;

            List<double> largeTickPositions, smallTickPositions;
            this.WorldTickPositions(physicalMin, physicalMax, out largeTickPositions, out smallTickPositions);

            // Small ticks carry no labels. Outside None, WorldTickPositions_SecondPass leaves this
            // list empty.
            for (int i = 0; i < smallTickPositions.Count; ++i)
            {
                this.DrawTick(g, smallTickPositions[i], this.SmallTickSize, string.Empty, new Point(0, 0), physicalMin, physicalMax, out point, out bounds);
            }
            for (int i = 0; i < largeTickPositions.Count; ++i)
            {
                // Positions are in seconds and TimeSpan counts 100 ns ticks, hence the factor 1E7.
                // For example, 3725 s becomes 1 h 2 min 5 s.
                TimeSpan tickSpan = new TimeSpan((long)(largeTickPositions[i] * 1E7));
                string tickLabel = LargeTickLabel(tickSpan);
                this.DrawTick(g, largeTickPositions[i], this.LargeTickSize, tickLabel, new Point(0, 0), physicalMin, physicalMax, out point, out bounds);
                // Only large ticks feed the label offset and bounding box used to place the axis
                // label.
                Axis.UpdateOffsetAndBounds(ref labelOffset, ref boundingBox, point, bounds);
            }
        }

        /// <summary>
        /// Unlike DrawTicks, this never hands off to LinearAxis and always labels through
        /// LargeTickLabel. Small ticks are drawn after the large ones.
        /// </summary>
        protected override void DrawTicks3D(Graphics g, Point physicalMin, Point physicalMax, out object labelOffset, out object boundingBox, ITransform3D transform, double xWorldLocation, double yWorldLocation, double zWorldLocation)
        {
            labelOffset = this.getDefaultLabelOffset(physicalMin, physicalMax);
            boundingBox = null;

            Point point;
            Rectangle bounds;

            List<double> largeTickPositions, smallTickPositions;
            this.WorldTickPositions(physicalMin, physicalMax, out largeTickPositions, out smallTickPositions);

            labelOffset = new Point(0, 0);
            boundingBox = null;

            if (largeTickPositions.Count > 0)
            {
                // Draw all the large ticks.
                for (int i = 0; i < largeTickPositions.Count; ++i)
                {
                    TimeSpan tickSpan = new TimeSpan((long)(largeTickPositions[i] * 1E7));
                    string tickLabel = LargeTickLabel(tickSpan);
                    this.DrawTick3D(g, largeTickPositions[i], this.LargeTickSize, tickLabel, new Point(0, 0), physicalMin, physicalMax, out point, out bounds, transform, xWorldLocation, yWorldLocation, zWorldLocation);
                    Axis.UpdateOffsetAndBounds(ref labelOffset, ref boundingBox, point, bounds);
                }
            }

            // Draw all the small ticks.
            for (int i = 0; i < smallTickPositions.Count; ++i)
            {
                this.DrawTick3D(g, smallTickPositions[i], this.SmallTickSize, string.Empty, new Point(0, 0), physicalMin, physicalMax, out point, out bounds, transform, xWorldLocation, yWorldLocation, zWorldLocation);
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Builds a label from the TimeSpan components. In every time layout whole days are counted
        /// into the hours: 27 h labels as "27h". Leading zero units are stripped: 65 s goes from
        /// "0h01m05s" to "1m05s".
        /// </summary>
        private string LargeTickLabel(TimeSpan tickSpan)
        {
            string tickLabel = string.Empty;
            int hours = tickSpan.Days * 24 + tickSpan.Hours;
            if (_largeTickLabelType == LargeTickLabelType.Hour)
            {
                tickLabel = string.Format("{0}h", hours);
            }
            else if (_largeTickLabelType == LargeTickLabelType.HourMinute)
            {
                // TimeSpan components share the sign of the whole span, so any negative component
                // means a negative value. Magnitudes are then written after a single leading
                // minus.
                if (tickSpan.Minutes < 0 || hours < 0)
                {
                    tickLabel = string.Format("-{0}h{1:00}m", Math.Abs(hours), Math.Abs(tickSpan.Minutes));
                }
                else
                {
                    tickLabel = string.Format("{0}h{1:00}m", hours, tickSpan.Minutes);
                }
                // Drops a zero hour field. 1800 s gives "30m" and -1800 s gives "-30m", while 5400
                // s stays "1h30m".
                if (tickLabel.StartsWith("-0h"))
                {
                    tickLabel = tickLabel.Remove(1, 2);
                }
                else if (tickLabel.StartsWith("0h"))
                {
                    tickLabel = tickLabel.Remove(0, 2);
                }
            }
            else if (_largeTickLabelType == LargeTickLabelType.HourMinuteSecond)
            {
                // Example: -90 s is first written as "-0h01m30s". The steps below turn it into
                // "-01m30s" and then "-1m30s".
                if (tickSpan.Seconds < 0 || tickSpan.Minutes < 0 || hours < 0 || tickSpan.Milliseconds < 0)
                {
                    if (tickSpan.Milliseconds != 0)
                    {
                        tickLabel = string.Format("-{0}h{1:00}m{2:00}.{3:000}s", Math.Abs(hours), Math.Abs(tickSpan.Minutes), Math.Abs(tickSpan.Seconds), Math.Abs(tickSpan.Milliseconds));
                    }
                    else
                    {
                        tickLabel = string.Format("-{0}h{1:00}m{2:00}s", Math.Abs(hours), Math.Abs(tickSpan.Minutes), Math.Abs(tickSpan.Seconds));
                    }
                    if (tickLabel.StartsWith("-0h"))
                    {
                        tickLabel = tickLabel.Remove(1, 2);
                    }
                    if (tickLabel.StartsWith("-00m"))
                    {
                        tickLabel = tickLabel.Remove(1, 3);
                    }
                    // The "-0." test keeps the single zero in front of the decimal point, so -0.5
                    // s ends as "-0.500s".
                    if (tickLabel.StartsWith("-0") && !tickLabel.StartsWith("-0.") && !tickLabel.StartsWith("-0,"))
                    {
                        tickLabel = tickLabel.Remove(1, 1);
                    }
                }
                else
                {
                    if (tickSpan.Milliseconds != 0)
                    {
                        tickLabel = string.Format("{0}h{1:00}m{2:00}.{3:000}s", hours, tickSpan.Minutes, tickSpan.Seconds, tickSpan.Milliseconds);
                    }
                    else
                    {
                        tickLabel = string.Format("{0}h{1:00}m{2:00}s", hours, tickSpan.Minutes, tickSpan.Seconds);
                    }
                    // Example: 5 s goes from "0h00m05s" to "00m05s" to "05s" to "5s". 0.5 s ends
                    // at "0.500s" because the last step spares a zero in front of the decimal
                    // point.
                    if (tickLabel.StartsWith("0h"))
                    {
                        tickLabel = tickLabel.Remove(0, 2);
                    }
                    if (tickLabel.StartsWith("00m"))
                    {
                        tickLabel = tickLabel.Remove(0, 3);
                    }
                    if (tickLabel.StartsWith("0") && !tickLabel.StartsWith("0.") && !tickLabel.StartsWith("0,"))
                    {
                        tickLabel = tickLabel.Remove(0, 1);
                    }
                }
            }
            else
            {
                // Reached with type None, which happens on the 3D path. The whole span is shown in
                // seconds, so 75.5 s labels as "75.500s".
                tickLabel = string.Format("{0:0.000}s", tickSpan.TotalSeconds);
            }
            return tickLabel;
        }

        internal override void WorldTickPositions_FirstPass(Point physicalMin, Point physicalMax, out List<double> largeTickPositions, out List<double> smallTickPositions)
        {
            smallTickPositions = null;
            largeTickPositions = new List<double>();

            // The cast comes before the multiply, so the span and both ends are truncated to whole
            // seconds. For example, WorldMin 100.7 gives t0 = 100 s.
            TimeSpan axisSpan = new TimeSpan((long)Math.Abs(this.WorldMax - this.WorldMin) * 10000000);

            TimeSpan t0 = new TimeSpan((long)this.WorldMin * 10000000);
            TimeSpan t1 = new TimeSpan((long)this.WorldMax * 10000000);
            // A zero step chooses spacing from the span. A non-zero LargeTickSpanStep goes
            // straight to the loop at the end.
            if (this.LargeTickSpanStep == TimeSpan.Zero)
            {
                // The label type returns to None in this case.
                if (axisSpan < new TimeSpan(0, 1, 0))
                {
                    // Spans under a minute use LinearAxis spacing, and the None type routes
                    // drawing back to LinearAxis in 2D.
                    this._largeTickLabelType = LargeTickLabelType.None;
                    base.WorldTickPositions_FirstPass(physicalMin, physicalMax, out largeTickPositions, out smallTickPositions);
                    return;
                }
                // Spans from one to two minutes step in whole seconds. For example, a 90 s span
                // gives 15 s steps.
                if (axisSpan < new TimeSpan(0, 2, 0))
                {
                    this._largeTickLabelType = LargeTickLabelType.HourMinuteSecond;

                    //find first <nearest> tick before start of axis
                    int tickStep;
                    if (axisSpan < new TimeSpan(0, 0, 10))
                    {
                        tickStep = 1;
                    }
                    else if (axisSpan < new TimeSpan(0, 0, 20))
                    {
                        tickStep = 2;
                    }
                    else if (axisSpan < new TimeSpan(0, 0, 50))
                    {
                        tickStep = 5;
                    }
                    else if (axisSpan < new TimeSpan(0, 2, 30))
                    {
                        tickStep = 15;
                    }
                    else
                    {
                        tickStep = 30;
                    }

                    // Starts at t0's whole second and stops before t1, keeping only values inside
                    // [WorldMin, WorldMax]. For example, WorldMin 100.4, WorldMax 190 and step 15
                    // try 100, which is dropped, and keep 115 through 175.
                    TimeSpan nt0 = new TimeSpan(t0.Days, t0.Hours, t0.Minutes, t0.Seconds, 0);
                    while (nt0 < t1)
                    {
                        double ticks = nt0.Ticks / 1E7;
                        if (ticks >= this.WorldMin && ticks <= this.WorldMax)
                        {
                            largeTickPositions.Add(ticks);
                        }
                        nt0 = nt0.Add(new TimeSpan(0, 0, tickStep));
                    }
                    return;
                }
                // Spans from two minutes to two hours step in minutes. For example, a 45 minute
                // span gives 5 minute steps.
                if (axisSpan < new TimeSpan(2, 0, 0))
                {
                    this._largeTickLabelType = LargeTickLabelType.HourMinute;

                    //find first <nearest> tick before start of axis
                    int tickStep;
                    if (axisSpan < new TimeSpan(0, 10, 0))
                    {
                        tickStep = 1;
                    }
                    else if (axisSpan < new TimeSpan(0, 20, 0))
                    {
                        tickStep = 2;
                    }
                    else if (axisSpan < new TimeSpan(0, 50, 0))
                    {
                        tickStep = 5;
                    }
                    else if (axisSpan < new TimeSpan(2, 30, 0))
                    {
                        tickStep = 15;
                    }
                    else
                    {
                        tickStep = 30;
                    }

                    // Seconds are cleared so ticks fall on whole minutes, counted from t0's minute
                    // rather than from a multiple of the step.
                    TimeSpan nt0 = new TimeSpan(t0.Days, t0.Hours, t0.Minutes, 0, 0);
                    while (nt0 < t1)
                    {
                        double ticks = nt0.Ticks / 1E7;
                        if (ticks >= this.WorldMin && ticks <= this.WorldMax)
                        {
                            largeTickPositions.Add(ticks);
                        }
                        nt0 = nt0.Add(new TimeSpan(0, tickStep, 0));
                    }
                    return;
                }
                // Spans under two days step in whole hours from t0's hour. For example, a 15 h
                // span gives a tick every 2 hours.
                if (axisSpan < new TimeSpan(2, 0, 0, 0))
                {
                    this._largeTickLabelType = LargeTickLabelType.HourMinute;

                    //find first <nearest> tick before start of axis
                    int tickStep;
                    if (axisSpan < new TimeSpan(10, 0, 0))
                    {
                        tickStep = 1;
                    }
                    else if (axisSpan < new TimeSpan(20, 0, 0))
                    {
                        tickStep = 2;
                    }
                    else
                    {
                        tickStep = 6;
                    }

                    TimeSpan nt0 = new TimeSpan(t0.Days, t0.Hours, 0, 0, 0);
                    while (nt0 < t1)
                    {
                        double ticks = nt0.Ticks / 1E7;
                        if (ticks >= this.WorldMin && ticks <= this.WorldMax)
                        {
                            largeTickPositions.Add(ticks);
                        }
                        nt0 = nt0.Add(new TimeSpan(tickStep, 0, 0));
                    }
                    return;
                }

                this._largeTickLabelType = LargeTickLabelType.Hour;

                // Longer spans divide the total hours by eight, rounding down. For example, 3 days
                // is 72 h, which gives 9 h steps.
                int tickHourStepSize = (axisSpan.Days * 24 + axisSpan.Hours) / 8;

                //find first <nearest> tick before start of axis
                TimeSpan nt = new TimeSpan(t0.Days, t0.Hours, 0, 0, 0);
                while (nt < t1)
                {
                    double ticks = nt.Ticks / 1E7;
                    if (ticks >= this.WorldMin && ticks <= this.WorldMax)
                    {
                        largeTickPositions.Add(ticks);
                    }
                    nt = nt.Add(new TimeSpan(tickHourStepSize, 0, 0));
                }
                return;
            }

            // Explicit step: ticks run from t0 up to but not including t1, with no range filter,
            // and the label type is not updated here.
            for (TimeSpan t = t0; t < t1; t += this.LargeTickSpanStep)
            {
                largeTickPositions.Add(t.Ticks / 1E7);
            }
        }

        /// <summary>
        /// Outside None the axis has no small ticks, so an empty list replaces the null that the
        /// first pass leaves.
        /// </summary>
        internal override void WorldTickPositions_SecondPass(Point physicalMin, Point physicalMax, List<double> largeTickPositions, ref List<double> smallTickPositions)
        {
            if (_largeTickLabelType == LargeTickLabelType.None)
            {
                base.WorldTickPositions_SecondPass(physicalMin, physicalMax, largeTickPositions, ref smallTickPositions);
                return;
            }

            smallTickPositions = new List<double>();
            //// do nothing since no small ticks
        }


        /// <summary>
        /// TimeSpan.Zero, the initial value, lets the first pass choose the spacing from the span.
        /// </summary>
        public TimeSpan LargeTickSpanStep
        {
            get
            {
                return _largeTickSpanStep;
            }
            set
            {
                _largeTickSpanStep = value;
            }
        }

        /// <summary>
        /// None hands ticks to LinearAxis. The other values choose which units LargeTickLabel
        /// writes.
        /// </summary>
        private enum LargeTickLabelType
        {
            None = 0,
            HourMinute = 4,
            HourMinuteSecond = 5,
            Hour = 6
        }
        /// <summary>
        /// Set by WorldTickPositions_FirstPass and read by the drawing methods, the second pass and
        /// LargeTickLabel. It keeps its value between calls.
        /// </summary>
        private LargeTickLabelType _largeTickLabelType;

        private TimeSpan _largeTickSpanStep = TimeSpan.Zero;

        #endregion

    }
}
