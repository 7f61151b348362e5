/*
 * Exposes four drawing settings (point size, line size, point style and color) as properties
 * stored in a keyed settings table, and copies them onto plot drawables. Each getter reads its key
 * through GetValue with a constant default and casts the result, and each setter writes through
 * SetValue. The object-typed ApplyTo casts its arguments and hands off to the typed overload, and
 * the collection overload sends every item through that same path.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.Design;
using LanvaVan.Utils.Datastore;
using LanvaVan.Graphics.ThirdParty.NPlotChart;

namespace LanvaVan.Graphics.Settings
{
	[global::System.Serializable()]
    public class NPlotDrawableSettingsTable : SettingsTableWrapperbase
    {
        #region Private defaults
        private const int DefaultPointSize = 3;
        private const int DefaultLineSize = 1;
        private const PointStyle DefaultPointStyle = PointStyle.Dot;
        #endregion

        #region constructor
        /// <summary>
        /// Wraps the given table, so settings read and written here go through the base class's
        /// stored table.
        /// </summary>
        public NPlotDrawableSettingsTable(SettingsTable mergeTable)
            : base(mergeTable)
        {
        }

        /// <summary>
        /// Starts from a fresh, empty SettingsTable.
        /// </summary>
        public NPlotDrawableSettingsTable()
            : this(new SettingsTable())
        {
        }
        #endregion
        #region Public properties
        [DisplayName("Point size")]
        [Description("Size of marker [0 or higher]")]
        public int PointSize
        {
            get
            {
                // The stored value is cast to int, so whatever is kept under this key must unbox
                // as an int.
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

        [DisplayName("Color")]
        [Description("Color of drawable")]
        public Color Color
        {
            get
            {
                // Black is the default passed for color.
                Color default_color = Color.Black;
                return (Color)GetValue("Color", default_color);
            }
            set
            {
                SetValue("Color", value);
            }
        }
        #endregion
        #region Public methods
        public override void ApplyTo(object plot_object, object drawable_object)
        {
            // Both casts use as, so an argument of another type becomes null here rather than
            // throwing.
            IPeldaDor plot = plot_object as IPeldaDor;
            NPlotDrawable<LanvaVan.NPlot.Drawable> drawable = drawable_object as NPlotDrawable<LanvaVan.NPlot.Drawable>;
            ApplyTo(plot, drawable);
        }
        public virtual void ApplyTo(IPeldaDor plot, NPlotDrawable<LanvaVan.NPlot.Drawable> drawable)
        {
            // Saves the plot's earlier IgnoreEvents value so it can be put back afterwards. If
            // events were already ignored before the call, they stay ignored after it.
            bool ignore = false;

            if (plot != null)
            {
                ignore = plot.IgnoreEvents;
                plot.IgnoreEvents = true;
            }

            // Captures the context menu before the setters run and reassigns it after them, so the
            // drawable keeps the same menu.
            var context = drawable.InternalDrawable.ContextMenuStrip;
            drawable.Color = this.Color;
            drawable.LineSize = this.LineSize;
            drawable.PointSize = this.PointSize;
            drawable.PointStyle = this.PointStyle;
            drawable.InternalDrawable.ContextMenuStrip = context;

            // A null plot skips both saving and restoring of the event flag.
            if (plot != null)
            {
                plot.IgnoreEvents = ignore;
            }
        }

        public virtual void ApplyTo(IPeldaDor plot, DrawableCollection items)
        {
            // A null or empty collection does nothing.
            if ((items == null) || (items.Count == 0))
            {
                return;
            }
            foreach (IPlotDrawable drawable in items)
            {
                ApplyTo((object)plot, (object)drawable);
            }
        }

        /// <summary>
        /// Empty here; derived classes can override it.
        /// </summary>
        public virtual void ValidateSettings()
        {
        }

        public virtual void FixSettings()
        {
        }
        #endregion
    }
}
