/*
 * Settings table for 3D plots. It stores the projection type, the user rotation and scale
 * matrices, the projection-on-axes flag and its alpha, plus X, Y and Z axis sub-tables, each under
 * a key in the base table with a default used when the key is absent. ApplyTo pushes the base
 * settings onto the plot first, then the 3D values and each axis table, with plot events
 * suppressed. ValidateSettings throws on a fixed axis scale or a legend placed outside the plot.
 * FixSettings rewrites those same cases to Auto and to the matching inside position. Both methods
 * finish by calling the base version.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using LanvaVan.NPlot;
using LanvaVan.NPlot.P3D;
using LanvaVan.Graphics;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.Utils.Datastore;

namespace LanvaVan.Graphics.Settings
{
    /// <summary>
    /// NPlotSettingsTable specialized for 3D NPlotting
    /// </summary>
    [Serializable()]
    public class NPlotSettingsTable3D : NPlotSettingsTable
    {
        private const LanvaVan.NPlot.P3D.ProjectionType DefaultProjectionType = LanvaVan.NPlot.P3D.ProjectionType.Perspective;
        private const bool DefaultProjectionOnAxes = false;
        /// <summary>
        /// An alpha of 64 out of 255 gives a projection at roughly a quarter of full opacity.
        /// </summary>
        private const int DefaultProjectionAlphaValue = 64;

        /// <summary>
        /// Preferred constructor
        /// </summary>
        /// <param name="mergeTable"></param>
        public NPlotSettingsTable3D(SettingsTable mergeTable)
            : base(mergeTable)
        {
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public NPlotSettingsTable3D()
            : base()
        {
            // Only this constructor seeds the three axis tables; after the merge constructor, an
            // axis getter falls back to the new NPlotAxisSettingsTable3D it passes as the default.
            SetValue("X_settingsTable", new NPlotAxisSettingsTable3D());
            SetValue("Y_settingsTable", new NPlotAxisSettingsTable3D());
            SetValue("Z_settingsTable", new NPlotAxisSettingsTable3D());
        }

        #region Properties
        /// <summary>
        /// Defines the number system for euclidic surface
        /// </summary>
        [Category("Appearance")]
        [DisplayName("Projection")]
        public LanvaVan.NPlot.P3D.ProjectionType ProjectionType
        {
            get
            {
                // Perspective is used when no ProjectionType has been stored.
                return (LanvaVan.NPlot.P3D.ProjectionType)GetValue("ProjectionType", LanvaVan.NPlot.P3D.ProjectionType.Perspective);
            }
            set
            {
                SetValue("ProjectionType", value);
            }
        }

        /// <summary>
        /// Defines the user supplied rotation matrix.
        /// </summary>
        [Browsable(false)]
        public LanvaVan.NPlot.MathExtra.Matrix3 UserRotationMatrix
        {
            get
            {
                // A new default matrix is built on each read, from RotationXYZ with π as the first
                // angle and 0 for the other two.
                LanvaVan.NPlot.MathExtra.Matrix3 defaultTransformMatrix = LanvaVan.NPlot.MathExtra.Matrix3.RotationXYZ(Math.PI, 0.0, 0.0);
                return (LanvaVan.NPlot.MathExtra.Matrix3)GetValue("UserRotationMatrix", defaultTransformMatrix);
            }
            set
            {
                SetValue("UserRotationMatrix", value);
            }
        }

        /// <summary>
        /// Defines the user supplied scale matrix.
        /// </summary>
        [Browsable(false)]
        public LanvaVan.NPlot.MathExtra.Matrix3 UserScaleMatrix
        {
            get
            {
                // The default scale is 1.05 on each of the three axes.
                LanvaVan.NPlot.MathExtra.Matrix3 defaultTransformMatrix = LanvaVan.NPlot.MathExtra.Matrix3.ScaleXYZ(1.05, 1.05, 1.05);
                return (LanvaVan.NPlot.MathExtra.Matrix3)GetValue("UserScaleMatrix", defaultTransformMatrix);
            }
            set
            {
                SetValue("UserScaleMatrix", value);
            }
        }

        /// <summary>
        /// Data projection on axes in 3D views
        /// </summary>
        [Category("Appearance")]
        [DisplayName("Data projection on axes")]
        public bool ProjectionOnAxes
        {
            get
            {
                // The stored value is unboxed to bool, so it must have been saved as a bool.
                return (bool)GetValue("ProjectionOnAxes", DefaultProjectionOnAxes);
            }
            set
            {
                SetValue("ProjectionOnAxes", value);
            }
        }

        /// <summary>
        /// Data projection visibility in 3D views
        /// </summary>
        [Category("Appearance")]
        [DisplayName("Data projection visibility")]
        public int ProjectionAlphaValue
        {
            get
            {
                return (int)GetValue("ProjectionAlphaValue", DefaultProjectionAlphaValue);
            }
            set
            {
                // The value is clamped into 0..255 before it is stored: 300 is saved as 255, -10
                // as 0, and 128 as given.
                if (value > 255)
                {   // value in a range 0..255 required
                    value = 255;
                }
                if (value < 0)
                {   // value in a range 0..255 required
                    value = 0;
                }
                SetValue("ProjectionAlphaValue", value);
            }
        }

        /// <summary>
        /// 3D X-axis settings
        /// </summary>
        [Category("Axes")]
        [DisplayName("X-axis")]
        public override NPlotAxisSettingsTable Axis_X
        {
            get
            {
                // The cast requires that the stored X table is an NPlotAxisSettingsTable3D; any
                // other stored type throws InvalidCastException.
                return (NPlotAxisSettingsTable3D)GetValue("X_settingsTable", new NPlotAxisSettingsTable3D());
            }
        }

        /// <summary>
        /// 3D Y-axis settings
        /// </summary>
        [Category("Axes")]
        [DisplayName("Y-axis")]
        public override NPlotAxisSettingsTable Axis_Y
        {
            get
            {
                return (NPlotAxisSettingsTable3D)GetValue("Y_settingsTable", new NPlotAxisSettingsTable3D());
            }
        }

        /// <summary>
        /// 3D Z-axis settings
        /// </summary>
        [Category("Axes")]
        [DisplayName("Z-axis")]
        public NPlotAxisSettingsTable Axis_Z
        {
            get
            {
                // Z has no base-class counterpart, so this property is not an override, and
                // ApplyTo and the validators reach it directly.
                return (NPlotAxisSettingsTable3D)GetValue("Z_settingsTable", new NPlotAxisSettingsTable3D());
            }
        }
        #endregion

        #region Methods

        #region ApplyTo

        /// <summary>
        /// Applies the 3D settings to the specified PeldaDor3D plot
        /// </summary>
        /// <param name="plot"></param>
        public override void ApplyTo(IPeldaDor plot)
        {
            // The shared base settings are applied before the 3D-specific ones.
            base.ApplyTo(plot);
            // The previous IgnoreEvents state is saved so that the final line restores it rather
            // than forcing it to false.
            bool ignoreEvents = plot.IgnoreEvents;
            plot.IgnoreEvents = true;
            // The plot must be an NPlot3DPlot; otherwise the `as` cast gives null and the next
            // assignment throws.
            NPlot3DPlot plot3D = plot as NPlot3DPlot;
            // apply 3D specific plot settings
            plot3D.ProjectionType = this.ProjectionType;
            plot3D.UserRotationMatrix = this.UserRotationMatrix;
            plot3D.UserScaleMatrix = this.UserScaleMatrix;
            plot3D.ProjectionOnAxes = this.ProjectionOnAxes;
            plot3D.ProjectionAlphaValue = this.ProjectionAlphaValue;
            // Axes 0, 1 and 2 receive the X, Y and Z tables, so the plot needs at least three
            // axes.
            Axis_X.ApplyTo(plot.Axes[0]);
            Axis_Y.ApplyTo(plot.Axes[1]);
            Axis_Z.ApplyTo(plot3D.Axes[2]);
            plot.IgnoreEvents = ignoreEvents;
        }

        #endregion//ApplyTo

        #region ValidateSettings

        /// <summary>
        /// Checks run in order (axes, then legend, then base), and the first failing check throws,
        /// so later checks are not reached.
        /// </summary>
        public override void ValidateSettings()
        {
            ValidateAxisSettings(this.Axis_X);
            ValidateAxisSettings(this.Axis_Y);
            ValidateAxisSettings(this.Axis_Z);
            // All four legend positions outside the plot surface are rejected; the inside
            // positions pass.
            if (LegendPosition == PositionLegend.BottomLeftOut)
            {
                throw new Exception("Position of legend can not be set outside plotsurface for 3D plots");
            }
            if (LegendPosition == PositionLegend.BottomRightOut)
            {
                throw new Exception("Position of legend can not be set outside plotsurface for 3D plots");
            }
            if (LegendPosition == PositionLegend.TopLeftOut)
            {
                throw new Exception("Position of legend can not be set outside plotsurface for 3D plots");
            }
            if (LegendPosition == PositionLegend.TopRightOut)
            {
                throw new Exception("Position of legend can not be set outside plotsurface for 3D plots");
            }
            base.ValidateSettings();
        }

        private void ValidateAxisSettings(NPlotAxisSettingsTable axis)
        {
            if (axis.ScaleMode == ScaleMode.Fixed)
            {
                throw new Exception("Fixed scale mode not supported for 3D plot");
            }
        }

        /// <summary>
        /// Mirrors ValidateSettings but repairs instead of throwing, so that a following
        /// ValidateSettings passes these checks; for example, TopRightOut becomes TopRightIn.
        /// </summary>
        public override void FixSettings()
        {
            FixAxisSettings(this.Axis_X);
            FixAxisSettings(this.Axis_Y);
            FixAxisSettings(this.Axis_Z);
            if (LegendPosition == PositionLegend.BottomLeftOut)
            {
                LegendPosition = PositionLegend.BottomLeftIn;
            }
            if (LegendPosition == PositionLegend.BottomRightOut)
            {
                LegendPosition = PositionLegend.BottomRightIn;
            }
            if (LegendPosition == PositionLegend.TopLeftOut)
            {
                LegendPosition = PositionLegend.TopLeftIn;
            }
            if (LegendPosition == PositionLegend.TopRightOut)
            {
                LegendPosition = PositionLegend.TopRightIn;
            }
            base.FixSettings();
        }

        private void FixAxisSettings(NPlotAxisSettingsTable axis)
        {
            if (axis.ScaleMode == ScaleMode.Fixed)
            {
                // Only Fixed is replaced with Auto; MinimumSize and other modes are left as they
                // are.
                axis.ScaleMode = ScaleMode.Auto;
            }
        }
        #endregion//ValidateSettings

        #endregion
    }
}
