/*
 * Two-dimensional dataset settings that show the left-Y-axis choice in property grids. They
 * override UseDefaultYAxis with Browsable(true), keeping the same key and a fallback of true.
 * ApplyTo runs the full base copy, then assigns UseDefaultYAxis once more inside its own
 * save-and-restore of the plot's IgnoreEvents flag.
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
    public class NPlotDatasetSettingsTable2D: NPlotDatasetSettingsTable
    {
        private const bool DefaultUseDefaultYAxis = true;

        public NPlotDatasetSettingsTable2D(SettingsTable mergeTable)
            : base(mergeTable)
        {

        }

        public NPlotDatasetSettingsTable2D()
        {

        }

        [DisplayName("Use left Y-Axis")]
        [Description("Use the default Y-Axis (left)")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        [Browsable(true)]
        public override bool UseDefaultYAxis
        {
            get
            {
                return (bool)GetValue("UseDefaultYAxis", DefaultUseDefaultYAxis);
            }
            set
            {
                SetValue("UseDefaultYAxis", value);
            }
        }

        public override void ApplyTo(IPeldaDor plot, IDataset dataset)
        {
            base.ApplyTo(plot, dataset);
            bool ignoreEvents = false;
            if (plot != null)
            {
                ignoreEvents = plot.IgnoreEvents;
                plot.IgnoreEvents = true;
            }

            // The base call has already put back its own flag, so this assignment is wrapped
            // again. The plot may be null, but the dataset may not.
            dataset.UseDefaultYAxis = UseDefaultYAxis;

            if (plot != null)
            {
                plot.IgnoreEvents = ignoreEvents;
            }
        }
    }
}
