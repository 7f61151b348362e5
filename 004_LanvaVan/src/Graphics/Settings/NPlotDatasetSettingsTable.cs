/*
 * Stores one dataset's drawing options in a wrapped settings table and copies them onto an
 * IDataset. Getters read entries with per-property fallbacks and setters write them back, so the
 * table holds all the state. ApplyTo raises the plot's IgnoreEvents while it assigns and then
 * restores the previous flag. ValidateSettings and FixSettings both police the marker rate: the
 * first throws, the second clamps.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
using System.ComponentModel;
using LanvaVan.Graphics.Datastore;

namespace LanvaVan.Graphics.Settings
{
    [Serializable]
    public class NPlotDatasetSettingsTable :SettingsTableWrapperbase
    {
        /// <summary>
        /// These are the fallbacks for entries the table lacks. The style constructor below
        /// overwrites PointSize, LineSize or both, depending on the style.
        /// </summary>
        private const PlotStyle DefaultPlotStyle = PlotStyle.PointPlot;
        private const int DefaultPointSize = 3;
        private const int DefaultLineSize = 1;
        private const PointStyle DefaultPointStyle = PointStyle.Dot;
        private const int DefaultDatapointVsMarkerRate = 1;
        private const bool DefaultUseDefaultYAxis = true;

        public NPlotDatasetSettingsTable(SettingsTable mergeTable)
            : base(mergeTable)
        {
        }

        public NPlotDatasetSettingsTable()
            : this(new SettingsTable())
        {
        }

        /// <summary>
        /// Convenience constructor for one style, size and colour: the colour goes to both points
        /// and lines, and the size is spread by style below.
        /// </summary>
        public NPlotDatasetSettingsTable(PlotStyle plotStyle, int size, Color color)
            : this(new SettingsTable())
        {
            this.PlotStyle = plotStyle;
            PointColor = color;
            LineColor = color;
            switch (plotStyle)
            {
                case PlotStyle.PointPlot:
                    // Markers are drawn two larger than the given size: size 1 gives PointSize 3,
                    // and LineSize keeps its fallback of 1.
                    this.PointSize = size + 2;
                    break;
                case PlotStyle.CombiPlot:
                    // Combined plots set both sizes: size 2 gives PointSize 4 and LineSize 2.
                    this.PointSize = size + 2;
                    this.LineSize = size;
                    break;
                default:
                    // Any other style only sets LineSize, and PointSize stays at its fallback of
                    // 3.
                    this.LineSize = size;
                    break;
            }
        }

        [DisplayName("Plot style")]
        [Description("Style in which plot is drawn.")]
        public PlotStyle PlotStyle
        {
            get
            {
                return (PlotStyle)GetValue("PlotStyle", DefaultPlotStyle);
            }
            set
            {
                SetValue("PlotStyle", value);
            }
        }

        [DisplayName("Point size")]
        [Description("Size of marker [0 or higher]")]
        public int PointSize
        {
            get
            {
                return (int)GetValue("PointSize", DefaultPointSize);
            }
            set
            {
                SetValue("PointSize", value);
            }
        }

        [DisplayName("Line size")]
        [Description("Thickness of line [0 or higher]")]
        public int LineSize
        {
            get
            {
                return (int)GetValue("LineSize", DefaultLineSize);
            }
            set
            {
                SetValue("LineSize", value);
            }
        }

        [DisplayName("Point style")]
        [Description("Marker type")]
        public PointStyle PointStyle
        {
            get
            {
                return (PointStyle)GetValue("PointStyle", DefaultPointStyle);
            }
            set
            {
                SetValue("PointStyle", value);
            }
        }

        [DisplayName("Point color")]
        [Description("Color of marker")]
        public Color PointColor
        {
            get
            {
                Color DefaultPointColor = Color.Blue;
                return (Color)GetValue("PointColor", DefaultPointColor);
            }
            set
            {
                SetValue("PointColor", value);
            }
        }

        [DisplayName("Line color")]
        [Description("Color of line")]
        public Color LineColor
        {
            get
            {
                Color DefaultLineColor = Color.Blue;
                return (Color)GetValue("LineColor", DefaultLineColor);
            }
            set
            {
                SetValue("LineColor", value);
            }
        }

        [DisplayName("Datapoint vs Marker rate")]
        [Description("Indicates for combi plot style for how many datapoints one marker is drawn. [1 or higher]")]
        public int DatapointVsMarkerRate
        {
            get
            {
                return (int)GetValue("DatapointVsMarkerRate", DefaultDatapointVsMarkerRate);
            }
            set
            {
                SetValue("DatapointVsMarkerRate", value);
            }
        }

        [DisplayName("Use left Y-Axis")]
        [Description("Use the default Y-Axis (left)")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        [Browsable(false)]
        public virtual bool UseDefaultYAxis
        {
            // Virtual and hidden here. The 2D subclass overrides it with Browsable(true) so the
            // grid shows it there.
            get
            {
                return (bool)GetValue("UseDefaultYAxis", DefaultUseDefaultYAxis);
            }
            set
            {
                SetValue("UseDefaultYAxis", value);
            }
        }

        [DisplayName("Additional items")]
        [Description("Additional user items.")]
        [Browsable(false)]
        public StorableDrawableItemCollection StorableItems
        {
            get
            {
                // A new empty collection is the fallback, so a table without this entry still
                // yields a collection. The storage key is DrawableItems, not the property name.
                StorableDrawableItemCollection emptyCollection = new StorableDrawableItemCollection();
                return (StorableDrawableItemCollection)GetValue("DrawableItems", emptyCollection);
            }
            set
            {
                SetValue("DrawableItems", value);
            }
        }

        [DisplayName("Line style")]
        [Description("The style in which lines are drawn.")]
        public DashStyle LineStyle
        {
            get
            {
                return (DashStyle)GetValue("LineStyle", DashStyle.Solid);
            }
            set
            {
                SetValue("LineStyle", value);
            }
        }

        [DisplayName("Realtime buffersize")]
        [Description("The size of the plot-buffer used during measurements (max. 15000).")]
        public int RealtimeDatasetSize
        {
            get
            {
                // The buffer size falls back to 10000 when the table has no entry.
                return (int)GetValue("RealtimeDatasetSize", 10000);
            }
            set
            {
                // Values above 15000 throw before SetValue runs, so the table keeps its old value.
                // 15000 itself is accepted.
                if (value > 15000)
                {
                    throw new ArgumentOutOfRangeException("Realtime buffersize", "Maxiumum size is 15000");
                }
                SetValue("RealtimeDatasetSize", value);
            }
        }

        /// <summary>
        /// Untyped entry point from the base class. A plot_object that is not an IPeldaDor becomes
        /// null and is tolerated, but dataset_object must be an IDataset, or the typed overload
        /// fails on its first assignment.
        /// </summary>
        public override void ApplyTo(object plot_object, object dataset_object)
        {
            IPeldaDor plot = plot_object as IPeldaDor;
            IDataset dataset = dataset_object as IDataset;

            ApplyTo(plot, dataset);
        }

        public virtual void ApplyTo(IPeldaDor plot, IDataset dataset)
        {
            // Keeps the caller's IgnoreEvents value so it can be put back afterwards. This lets
            // the method run inside a batch that has already suppressed events without switching
            // them back on.
            bool ignoreEvents = false;
            if (plot != null)
            {
                ignoreEvents = plot.IgnoreEvents;
                plot.IgnoreEvents = true;
            }

            // The dataset must be non-null here. Every assignment below happens while the plot's
            // IgnoreEvents is true.
            dataset.LineColor = LineColor;
            dataset.LineSize = LineSize;
            dataset.PlotStyle = PlotStyle;
            dataset.PointColor = PointColor;
            dataset.PointSize = PointSize;
            dataset.PointStyle = PointStyle;
            dataset.DatapointVsMarkerRate = DatapointVsMarkerRate;
            dataset.UseDefaultYAxis = UseDefaultYAxis;
            dataset.LineStyle = LineStyle;
            // The getter falls back to an empty collection, so this test only skips a null that is
            // stored in the table.
            if (StorableItems != null)
            {
                StorableItems.ApplyTo(dataset.DrawableItemsAdditional);
            }

            if (plot != null)
            {
                // Restores the saved value rather than false, so an outer suppression stays in
                // force.
                plot.IgnoreEvents = ignoreEvents;
            }
        }

        /// <summary>
        /// Strict check: a rate below 1, such as 0 or -2, throws.
        /// </summary>
        public virtual void ValidateSettings()
        {
            if (DatapointVsMarkerRate < 1)
            {
                throw new Exception("DatapointVsMarkerRate should be 1 or higher");
            }
        }

        /// <summary>
        /// Clamps instead of throwing: a rate of 0 or -2 becomes 1, and rates of 1 or more are
        /// untouched. ValidateSettings passes afterwards.
        /// </summary>
        public virtual void FixSettings()
        {
            if (DatapointVsMarkerRate < 1)
            {
                DatapointVsMarkerRate = 1;
            }
        }
    }
}
