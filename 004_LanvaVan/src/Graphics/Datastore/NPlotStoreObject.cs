/*
 * Captures a plot's visible settings into plain fields and applies them back later, so a plot's
 * look can be stored and restored. The constructor reads every setting from an IPeldaDor.
 * RestoreSettings writes them to a plot with its events muted. LoadFromSettingsDictionary overlays
 * values from a settings table onto an already filled object. Axes are stored one AxisStoreObject
 * per plot axis at the same index, and both restoring and table loading only touch axis slots that
 * exist on both sides.
 */
using System;
using LanvaVan.NPlot;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Graphics.Datastore
{
    /// <summary>
    /// The storable settings of a plot (title, legend, grid, styles, axes, user drawables), taken
    /// from an IPeldaDor and written back to one. Public fields, so it serializes like the other
    /// store objects.
    /// </summary>
    [Serializable()]
    public class NPlotStoreObject
    {
        public string Title;
        public string SubTitle;
        public bool ShowTitle;
        public FontStoreObject TitleFont;
        public PositionTitle TitlePosition;

        public bool ShowLegend;
        public PositionLegend LegendPosition;
        public FontStoreObject LegendFont;
        public LegendBase.BorderType LegendBorderStyle;

        public GridType GridType;
        public PlotStyle DefaultPlotStyle;
        public PointStyle DefaultPointStyle;
        public int DefaultPointSize;
        public int DefaultLineSize;
        public bool AntiAliasing;
        public bool ShrinkEnable;
        public int ShrinkSize;
        public bool ShowOrigin;
        public bool ShowZ;
        public RealTimeMarkerType RealTimeMarkerType;

        /// <summary>
        /// One entry per plot axis at the same index. An entry is null where the plot had no axis
        /// there, and the whole array is null when the plot's axis array was null.
        /// </summary>
        public AxisStoreObject[] Axes;

        public StorableDrawableItemCollection DrawableItems;

        /// <summary>
        /// Leaves every field at its default, for creation before the fields are filled in by
        /// deserialization or LoadFromSettingsDictionary.
        /// </summary>
        public NPlotStoreObject()
        {
        }

        public NPlotStoreObject(IPeldaDor plot)
        {
            Title = plot.Title;
            SubTitle = plot.SubTitle;
            ShowTitle = plot.ShowTitle;
            // Font and colour are kept together in one FontStoreObject; RestoreSettings splits
            // them again.
            TitleFont = new FontStoreObject(plot.TitleFont, plot.TitleColor);
            TitlePosition = plot.TitlePosition;

            ShowLegend = plot.ShowLegend;
            LegendPosition = plot.LegendPosition;
            LegendFont = new FontStoreObject(plot.LegendFont, plot.LegendTextColor);
            LegendBorderStyle = plot.LegendBorderStyle;

            GridType = plot.GridType;
            DefaultPlotStyle = plot.DefaultPlotStyle;
            DefaultPointStyle = plot.DefaultPointStyle;
            DefaultPointSize = plot.DefaultPointSize;
            DefaultLineSize = plot.DefaultLineSize;
            AntiAliasing = plot.AntiAliasing;
            ShrinkEnable = plot.ShrinkEnable;
            ShrinkSize = plot.ShrinkSize;
            ShowOrigin = plot.ShowOrigin;
            ShowZ = plot.ShowZ;
            RealTimeMarkerType = plot.RealTimeMarkerType;

            if (plot.Axes != null)
            {
                // The array has the plot's length, so indexes line up with the plot's axes when
                // restoring.
                Axes = new AxisStoreObject[plot.Axes.Length];
                for (int i = 0; i < Axes.Length; i++)
                {
                    if (plot.Axes[i] != null)
                        Axes[i] = new AxisStoreObject(plot.Axes[i]);
                }
            }

            DrawableItems = plot.GetStorableCollection();
        }

        /// <summary>
        /// Writes the stored settings to the plot. Events are held back meanwhile, and the plot is
        /// refreshed once at the end.
        /// </summary>
        public void RestoreSettings(IPeldaDor plot)
        {
            // The previous IgnoreEvents value is kept and put back rather than set to false, so a
            // caller that had already muted events keeps them muted.
            bool ignore = plot.IgnoreEvents;
            plot.IgnoreEvents = true;
            try
            {
                plot.Title = Title;
                plot.SubTitle = SubTitle;
                plot.ShowTitle = ShowTitle;
                // A null font object, as in an object built with the empty constructor, leaves the
                // plot's font and colour as they are.
                if (TitleFont != null)
                {
                    plot.TitleFont = TitleFont.GetFont();
                    plot.TitleColor = TitleFont.GetColor();
                }
                plot.TitlePosition = TitlePosition;

                plot.ShowLegend = ShowLegend;
                plot.LegendPosition = LegendPosition;
                if (LegendFont != null)
                {
                    plot.LegendFont = LegendFont.GetFont();
                    plot.LegendTextColor = LegendFont.GetColor();
                }
                plot.LegendBorderStyle = LegendBorderStyle;

                plot.GridType = GridType;
                plot.DefaultPlotStyle = DefaultPlotStyle;
                plot.DefaultPointStyle = DefaultPointStyle;
                plot.DefaultPointSize = DefaultPointSize;
                plot.DefaultLineSize = DefaultLineSize;
                plot.AntiAliasing = AntiAliasing;
                plot.ShrinkEnable = ShrinkEnable;
                plot.ShrinkSize = ShrinkSize;
                plot.ShowOrigin = ShowOrigin;
                plot.ShowZ = ShowZ;
                plot.RealTimeMarkerType = RealTimeMarkerType;

                if (Axes != null && plot.Axes != null)
                {
                    // Axes are paired by index up to the shorter array: with 3 stored and 2 on the
                    // plot, only axes 0 and 1 are restored.
                    for (int i = 0; i < Axes.Length && i < plot.Axes.Length; i++)
                    {
                        if (Axes[i] != null && plot.Axes[i] != null)
                            Axes[i].RestoreSettings(plot.Axes[i]);
                    }
                }

                if (DrawableItems != null)
                    plot.ApplyStorableCollection(DrawableItems);
            }
            finally
            {
                // Runs even when a setter throws, so this method never leaves the plot's events
                // muted.
                plot.IgnoreEvents = ignore;
            }
            // A single full refresh after all setters, while events are live again; it is skipped
            // when a setter throws.
            plot.Refresh(true);
        }

        /// <summary>
        /// Takes over the entries of a settings table, keyed by the field names; the axes are
        /// sub-tables "Axis0", "Axis1", ... Missing keys leave the field as it is.
        /// </summary>
        public void LoadFromSettingsDictionary(SettingsDictionary table)
        {
            // Each value is unboxed with an exact cast, so a table entry of the wrong type, such
            // as a long for an int field, throws InvalidCastException. A null value leaves the
            // field unchanged, so a table cannot set Title to null.
            object val;
            if ((val = table["Title"]) != null) Title = (string)val;
            if ((val = table["SubTitle"]) != null) SubTitle = (string)val;
            if ((val = table["ShowTitle"]) != null) ShowTitle = (bool)val;
            if ((val = table["TitleFont"]) != null) TitleFont = (FontStoreObject)val;
            if ((val = table["TitlePosition"]) != null) TitlePosition = (PositionTitle)val;
            if ((val = table["ShowLegend"]) != null) ShowLegend = (bool)val;
            if ((val = table["LegendPosition"]) != null) LegendPosition = (PositionLegend)val;
            if ((val = table["LegendFont"]) != null) LegendFont = (FontStoreObject)val;
            if ((val = table["LegendBorderStyle"]) != null) LegendBorderStyle = (LegendBase.BorderType)val;
            if ((val = table["GridType"]) != null) GridType = (GridType)val;
            if ((val = table["DefaultPlotStyle"]) != null) DefaultPlotStyle = (PlotStyle)val;
            if ((val = table["DefaultPointStyle"]) != null) DefaultPointStyle = (PointStyle)val;
            if ((val = table["DefaultPointSize"]) != null) DefaultPointSize = (int)val;
            if ((val = table["DefaultLineSize"]) != null) DefaultLineSize = (int)val;
            if ((val = table["AntiAliasing"]) != null) AntiAliasing = (bool)val;
            if ((val = table["ShrinkEnable"]) != null) ShrinkEnable = (bool)val;
            if ((val = table["ShrinkSize"]) != null) ShrinkSize = (int)val;
            if ((val = table["ShowOrigin"]) != null) ShowOrigin = (bool)val;
            if ((val = table["ShowZ"]) != null) ShowZ = (bool)val;
            if ((val = table["RealTimeMarkerType"]) != null) RealTimeMarkerType = (RealTimeMarkerType)val;
            // Sub-tables only update axis objects that already exist. With Axes null or a null
            // slot, the table's Axis entries are ignored, and keys beyond Axes.Length, such as
            // Axis3 for three axes, are never read. DrawableItems is not taken from the table.
            if (Axes != null)
            {
                for (int i = 0; i < Axes.Length; i++)
                {
                    var axisTable = table["Axis" + i] as SettingsDictionary;
                    if (axisTable != null && Axes[i] != null)
                        Axes[i].LoadFromSettingsDictionary(axisTable);
                }
            }
        }
    }
}
