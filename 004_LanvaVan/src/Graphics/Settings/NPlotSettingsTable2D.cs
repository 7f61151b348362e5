using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using LanvaVan.Graphics;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.NPlot;
using LanvaVan.Utils.Datastore;

namespace LanvaVan.Graphics.Settings
{
    /// <summary>
    /// NPlotSettingsTable specialized for 2D NPlotting
    /// </summary>
    [Serializable()]
    public class NPlotSettingsTable2D : NPlotSettingsTable
    {
        private const AxesCoupling DefaultAxesCoupling = AxesCoupling.Independent;

        /// <summary>
        /// Preferred constructor
        /// </summary>
        /// <param name="mergeTable"></param>
        public NPlotSettingsTable2D(SettingsTable mergeTable)
            : base(mergeTable)
        {
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public NPlotSettingsTable2D()
            : base()
        {
            SetValue("X_settingsTable", new NPlotAxisSettingsTable2D());
            SetValue("Y_settingsTable", new NPlotAxisSettingsTable2D());
        }

        #region Properties

        /// <summary>
        /// Defines if the x- and y-axes of a NPlot should be coupled. 
        /// (This feature is only available for normal axis types 
        /// - Linear, Tick_Text - and for 2D objects)
        /// </summary>
        [Category("Axes")]
        [DisplayName("Coupling of X- and Y-axis")]
        public AxesCoupling AxesCoupled
        {
            get
            {
                return (AxesCoupling)GetValue("AxesCoupled", AxesCoupling.Independent);
            }
            set { SetValue("AxesCoupled", value); }
        }

        /// <summary>
        /// 2D X-axis settings
        /// </summary>
        [Category("Axes")]
        public override NPlotAxisSettingsTable Axis_X
        {
            get
            {
                return (NPlotAxisSettingsTable2D)GetValue("X_settingsTable", new NPlotAxisSettingsTable2D());
            }
        }

        /// <summary>
        /// 2D Y-axis settings
        /// </summary>
        [Category("Axes")]
        public override NPlotAxisSettingsTable Axis_Y
        {
            get
            {
                return (NPlotAxisSettingsTable2D)GetValue("Y_settingsTable", new NPlotAxisSettingsTable2D());
            }
        }
        #endregion

        #region Methods

        #region ApplyTo

        /// <summary>
        /// Applies the 2D settings to the specified PeldaDor2D plot
        /// </summary>
        /// <param name="plot"></param>
        public override void ApplyTo(IPeldaDor plot)
        {
            // Delegates to the overload with true, so the y-axis settings always go to
            // plot.Axes[1] on this path.
            ApplyTo(plot, true);
        }

        /// <summary>
        /// Provides loose coupling mechanism for LanvaVan.Graphics.PlotPad.ApplyPePlotSettings and LanvaVan.Graphics.PlotPad.ApplyPePlotSettings2
        /// </summary>
        /// <param name="plot_object"></param>
        /// <param name="dataset_object"></param>
        public override void ApplyTo(object plot_object, object dataset_object)
        {
            // Only a bool in the dataset slot selects the 2D overload; any other combination,
            // including a null dataset, falls through to the base implementation.
            if (dataset_object is bool && plot_object is IPeldaDor)
            {
                this.ApplyTo((IPeldaDor)plot_object, (bool)dataset_object);
            }
            else
            {
                base.ApplyTo(plot_object, dataset_object);
            }
        }

        /// <summary>
        /// Applies the 2D settings to the specified PeldaDor2D plot
        /// </summary>
        /// <param name="plot"></param>
        public void ApplyTo(IPeldaDor plot, bool useDefaultYAxis)
        {
            base.ApplyTo(plot);
            // The previous IgnoreEvents value is saved and restored at the end so a caller that
            // already suppressed events keeps that state; if an axis ApplyTo throws, the restore
            // is skipped and events stay suppressed.
            bool ignoreEvents = plot.IgnoreEvents;
            plot.IgnoreEvents = true;
            // Coupling is set before the axes are applied, while events are suppressed, so the
            // plot does not react to each axis change one at a time.
            plot.AxesCoupled = AxesCoupled;
            Axis_X.ApplyTo(plot.Axes[0]);
            if (useDefaultYAxis == true)
            {   // default
                Axis_Y.ApplyTo(plot.Axes[1]);
            }
            else
            {   // zoomed in echemplot (assumed Auto)
                // With useDefaultYAxis false the y settings go to the third axis when there is
                // one; a plot with only two axes falls back to Axes[1], so this never indexes past
                // the array.
                if (plot.Axes.Length > 2)
                {
                    Axis_Y.ApplyTo(plot.Axes[2]);
                }
                else
                {   // default
                    Axis_Y.ApplyTo(plot.Axes[1]);
                }
            }
            plot.IgnoreEvents = ignoreEvents;
        }

        #endregion//ApplyTo

        #region ValidateSettings

        /// <summary>
        /// Currently validation is not suppotred for axis number formats.
        /// So don't specify labels format styles.
        /// </summary>
        public override void ValidateSettings()
        {
            // x-axis validation
            ValidateAxisSettings(Axis_X);
            // y-axis validation:
            ValidateAxisSettings(Axis_Y);
            // Axis checks run first, so an axis rule violation is reported before any base
            // validation.
            base.ValidateSettings();
        }


        /// <summary>
        /// Checks for illegal settings in axes
        /// </summary>
        /// <param name="axis"></param>
        private void ValidateAxisSettings(NPlotAxisSettingsTable axis)
        {
            // The as-cast yields null for a non-2D axis table, and the AxisType checks below would
            // then throw a NullReferenceException, but only when the axes are coupled.
            NPlotAxisSettingsTable2D ax = axis as NPlotAxisSettingsTable2D;
            // Axes coupling
            if (this.AxesCoupled != AxesCoupling.Independent)
            {
                // Any coupling other than Independent requires both axes to be non-sqrt, non-log
                // and automatically scaled; the first rule broken throws with its resource
                // message.
                if (ax.AxisType == AxisType.SquareRootAbsolute)
                {
                    throw new Exception(Properties.Resource.AxisCouplingSqrtAxisWarning);
                }
                if (ax.AxisType == AxisType.LogarithmicAbsolute)
                {
                    throw new Exception(Properties.Resource.AxisCouplingLogAxisWarning);
                }
                if (axis.ScaleMode == ScaleMode.Fixed || axis.ScaleMode == ScaleMode.MinimumSize)
                {
                    throw new Exception(Properties.Resource.NonAutomaticAxisCouplingWarning);
                }
            }
        }

        #endregion//ValidateSettings

        #endregion//Methods
    }
}
