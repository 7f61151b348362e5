/*
 * Abstract base that keeps plot-wide display and data-shrinking options as entries in a wrapped
 * settings table. Subclasses must supply the X and Y axis tables, which carry their own ApplyTo.
 * ApplyTo(IPeldaDor) copies the plot-level entries in one batch with IgnoreEvents raised and then
 * restores the earlier flag. The axes are not copied there. Title and legend fonts pair with their
 * colours through a FontStoreObject entry each, as in the axis table.
 */
using System;
using System.Drawing;
using LanvaVan.NPlot;
using LanvaVan.Utils.Datastore;
using LanvaVan.Graphics.Datastore;
using System.ComponentModel;
using LanvaVan.Utils;

namespace LanvaVan.Graphics.Settings
{
    [Serializable]
    public abstract class NPlotSettingsTable : SettingsTableWrapperbase
    {
        private const GridType DefaultGridType = GridType.Coarse;
        private const LegendBase.BorderType DefaultLegendBorderStyle = LegendBase.BorderType.None;
        private const PositionLegend DefaultLegendPosition = PositionLegend.TopRightIn;
        private const bool DefaultShowCoordinates = false;
        private const bool DefaultShowLegend = false;
        private const bool DefaultShowOrigin = false;
        /// <summary>
        /// Protected and not const, unlike the other fallbacks, so a subclass can change the
        /// ShowTitle fallback for an instance, for example in its constructor.
        /// </summary>
        protected bool DefaultShowTitle = false;
        private const bool DefaultShrinkEnable = false;
        private const int DefaultShrinkSize = 10000;
        /// <summary>
        /// Placeholder subtitle: ApplyTo turns exactly this text into an empty subtitle on the
        /// plot.
        /// </summary>
        private const string DefaultSubTitle = "Sub title";
        /// <summary>
        /// This constant is also the storage key used by Title, so editing its text changes where
        /// the title is stored.
        /// </summary>
        private const string DefaultTitle = "Title";
        private const PositionTitle DefaultTitlePosition = PositionTitle.TopCenter;
        private const ThirdParty.NPlotChart.BrushType DefaultPlotBackBrushStyle =
            ThirdParty.NPlotChart.BrushType.HorizontalCenterFade;


        public NPlotSettingsTable(SettingsTable mergeTable)
            : base(mergeTable)
        {
            
        }

        /// <summary>
        /// Chains to the other constructor with a new SettingsTable.
        /// </summary>
        public NPlotSettingsTable()
            : this(new SettingsTable())
        {
        }

        /// <summary>
        /// Subclasses return the table for each direction. The property is typed as the base axis
        /// table, so either the 2D or the 3D variant fits.
        /// </summary>
        [Category("Axes")]
        [DisplayName("X-axis")]
        public abstract NPlotAxisSettingsTable Axis_X
        {
            get;
        }

        [Category("Axes")]
        [DisplayName("Y-axis")]
        public abstract NPlotAxisSettingsTable Axis_Y
        {
            get;
        }

        [Category("Appearance")]
        [DisplayName("Grid")]
        public GridType GridType
        {
            get
            {
                return (GridType)GetValue("GridType", DefaultGridType);
            }
            set
            {
                SetValue("GridType", value);
            }
        }

        [Category("Appearance")]
        [DisplayName("Legend border style")]
        public LegendBase.BorderType LegendBorderStyle
        {
            get
            {
                return (LegendBase.BorderType)GetValue("LegendBorderStyle", DefaultLegendBorderStyle);
            }
            set
            {
                SetValue("LegendBorderStyle", value);
            }
        }

        [Category("Appearance")]
        [DisplayName("Legend position")]
        public PositionLegend LegendPosition
        {
            get
            {
                return (PositionLegend)GetValue("LegendPosition", DefaultLegendPosition);
            }
            set
            {
                SetValue("LegendPosition", value);
            }
        }

        [Category("Appearance")]
        [DisplayName("Show coordinates")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool ShowCoordinates
        {
            get
            {
                return (bool)GetValue("ShowCoordinates", DefaultShowCoordinates);
            }
            set
            {
                SetValue("ShowCoordinates", value);
            }
        }

        [Category("Appearance")]
        [DisplayName("Show legend")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool ShowLegend
        {
            get
            {
                return (bool)GetValue("ShowLegend", DefaultShowLegend);
            }
            set
            {
                SetValue("ShowLegend", value);
            }
        }

        [Category("Appearance")]
        [DisplayName("Show origin")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool ShowOrigin
        {
            get
            {
                return (bool)GetValue("ShowOrigin", DefaultShowOrigin);
            }
            set
            {
                SetValue("ShowOrigin", value);
            }
        }

        [Category("Appearance")]
        [DisplayName("Show title")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool ShowTitle
        {
            get
            {
                return (bool)GetValue("ShowTitle", DefaultShowTitle);
            }
            set
            {
                SetValue("ShowTitle", value);
            }
        }

        [Category("Data")]
        [DisplayName("Enable shrinking data")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool ShrinkEnable
        {
            get
            {
                return (bool)GetValue("ShrinkEnable", DefaultShrinkEnable);
            }
            set
            {
                SetValue("ShrinkEnable", value);
            }
        }

        [Category("Data")]
        [DisplayName("Maximum size of shrinked data")]
        public int ShrinkSize
        {
            get
            {
                return (int)GetValue("ShrinkSize", DefaultShrinkSize);
            }
            set
            {
                SetValue("ShrinkSize", value);
            }
        }

        [Category("Appearance")]
        [DisplayName("Subtitle")]
        public string SubTitle
        {
            get
            {
                return (string)GetValue("SubTitle", DefaultSubTitle);
            }
            set
            {
                SetValue("SubTitle", value);
            }
        }

        [Category("Appearance")]
        [DisplayName("Title")]
        public string Title
        {
            get
            {
                // Key and fallback both come from DefaultTitle, so the key is the text Title, and
                // a table without that entry reports Title.
                return (string)GetValue(DefaultTitle, DefaultTitle);
            }
            set
            {
                SetValue(DefaultTitle, value);
            }
        }

        /// <summary>
        /// Hidden store behind TitleFont and TitleColor. A null entry sends the font to a table
        /// value or 12-pixel Arial, and sends the colour to Black.
        /// </summary>
        [Browsable(false)]
        public FontStoreObject TitleFontStore
        {
            get
            {
                return (FontStoreObject)GetValue("TitleFontStore", null);
            }
            set
            {
                SetValue("TitleFontStore", value);
            }
        }

        [Category("Appearance")]
        [DisplayName("Title font")]
        public Font TitleFont
        {
            get
            {
                if (TitleFontStore == null)
                {
                    Font DefaultFont = new Font(new System.Drawing.FontFamily("Arial"), 12, FontStyle.Regular, GraphicsUnit.Pixel);
                    return (Font)GetValue("TitleFont", DefaultFont);
                }
                return TitleFontStore.GetFont();
            }
            set
            {
                // Keeps the current TitleColor, which is Black if there is no store yet, when
                // replacing the font.
                TitleFontStore = new FontStoreObject(value, TitleColor);
            }
        }

        [Category("Appearance")]
        [DisplayName("Title color")]
        public Color TitleColor
        {
            get
            {
                if (TitleFontStore == null)
                {
                    return Color.Black;
                }
                return TitleFontStore.GetColor();
            }
            set
            {
                // Keeps the current TitleFont, possibly the Arial fallback, when replacing the
                // colour.
                TitleFontStore = new FontStoreObject(TitleFont, value);
            }
        }

        [Browsable(false)]
        public FontStoreObject LegendFontStore
        {
            get
            {
                return (FontStoreObject)GetValue("LegendFontStore", null);
            }
            set
            {
                SetValue("LegendFontStore", value);
            }
        }

        [Category("Appearance")]
        [DisplayName("Legend font")]
        public Font LegendFont
        {
            get
            {
                if (LegendFontStore == null)
                {
                    Font DefaultFont = new Font(new System.Drawing.FontFamily("Arial"), 12, FontStyle.Regular, GraphicsUnit.Pixel);
                    return (Font)GetValue("LegendFont", DefaultFont);
                }
                return LegendFontStore.GetFont();
            }
            set
            {
                // Legend font and colour share LegendFontStore in the same way, and each setter
                // preserves the other half.
                LegendFontStore = new FontStoreObject(value, LegendTextColor);
            }
        }

        [Category("Appearance")]
        [DisplayName("Legend text color")]
        public Color LegendTextColor
        {
            get
            {
                if (LegendFontStore == null)
                {
                    return Color.Black;
                }
                return LegendFontStore.GetColor();
            }
            set
            {
                LegendFontStore = new FontStoreObject(LegendFont, value);
            }
        }

        [Category("Appearance")]
        [DisplayName("Title position")]
        public PositionTitle TitlePosition
        {
            get
            {
                return (PositionTitle)GetValue("TitlePosition", DefaultTitlePosition);
            }
            set
            {
                SetValue("TitlePosition", value);
            }
        }

        [Category("Appearance")]
        [DisplayName("Plot background style")]
        public ThirdParty.NPlotChart.BrushType PlotBackBrushStyle
        {
            get
            {
                return (ThirdParty.NPlotChart.BrushType)GetValue("PlotBackBrushStyle", DefaultPlotBackBrushStyle);
            }
            set
            {
                SetValue("PlotBackBrushStyle", value);
            }
        }

        [Category("Data")]
        [Browsable(false)]
        public StorableDrawableItemCollection StorableItems
        {
            get
            {
                // The fallback here is null, unlike in the dataset table, which yields an empty
                // collection, so ApplyTo checks for null. The key is also StorableItems here, not
                // DrawableItems.
                return (StorableDrawableItemCollection)GetValue("StorableItems", null);
            }
            set
            {
                SetValue("StorableItems", value);
            }
        }

        /// <summary>
        /// A target that is not an IPeldaDor becomes null, and the typed overload then fails on its
        /// first access.
        /// </summary>
        public override void ApplyTo(object target)
        {
            ApplyTo( target as IPeldaDor);
        }

        /// <summary>
        /// The plot must be non-null, because its IgnoreEvents is read at once. The method is
        /// virtual so subclasses can extend the batch.
        /// </summary>
        public virtual void ApplyTo(IPeldaDor plot)
        {
            // Saves the caller's flag rather than assuming false, so nested batches keep an outer
            // suppression.
            bool ignoreEvents = plot.IgnoreEvents;
            plot.IgnoreEvents = true;

            plot.GridType = GridType;
            plot.LegendBorderStyle = LegendBorderStyle;
            plot.LegendPosition = LegendPosition;
            // Fonts are only sent when non-null, but colours always are, so an unset table sets
            // legend and title text to Black.
            if (LegendFont != null)
            {
                plot.LegendFont = LegendFont;
            }
            plot.LegendTextColor = LegendTextColor;
            plot.PlotBackBrushStyle = PlotBackBrushStyle;
            plot.ShowCoordinates = ShowCoordinates;
            plot.ShowLegend = ShowLegend;
            plot.ShowOrigin = ShowOrigin;
            plot.ShrinkSize = ShrinkSize;
            plot.ShrinkEnable = ShrinkEnable;
            // The placeholder is never shown: a SubTitle equal to Sub title becomes an empty
            // string, and any other text, including an empty one, passes unchanged.
            plot.SubTitle = SubTitle == DefaultSubTitle ? string.Empty : SubTitle;
            // Unlike SubTitle, the fallback text Title is sent unchanged, and ShowTitle follows
            // it.
            plot.Title = Title;
            plot.ShowTitle = ShowTitle;
            if (TitleFont != null)
            {
                plot.TitleFont = TitleFont;
            }
            plot.TitleColor = TitleColor;
            plot.TitlePosition = TitlePosition;
            // Additional items go through the collection's own ApplyTo into the plot's
            // DrawableItemsAdditional.
            if (StorableItems != null)
            {
                StorableItems.ApplyTo(plot.DrawableItemsAdditional);
            }

            // Puts back the saved flag. Axis_X and Axis_Y are applied separately through their own
            // ApplyTo.
            plot.IgnoreEvents = ignoreEvents;
        }

        /// <summary>
        /// An empty hook that subclasses may override. The dataset table's same-named methods, for
        /// comparison, check its marker rate.
        /// </summary>
        public virtual void ValidateSettings()
        {

        }

        /// <summary>
        /// Does nothing here. Subclasses may override it to repair their entries instead of
        /// rejecting them.
        /// </summary>
        public virtual void FixSettings()
        {

        }
    }
}
