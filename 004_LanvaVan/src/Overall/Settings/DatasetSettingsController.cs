/*
 * Presents one set of dataset display options over two settings tables, one for 2D plots and one
 * for 3D plots, so that a single editor can change both at once. Every option pair works the same
 * way. The value getter reads only the 2D table, and the setter writes the same value to both
 * tables. The matching AllTheSame property reports whether the 3D table still agrees with the 2D
 * one, which lets a caller tell a uniform value from a mixed one. Both table properties must be
 * assigned before any option is read or written, since every accessor dereferences them without a
 * check.
 */
using System.ComponentModel;
using LanvaVan.Graphics;
using LanvaVan.Graphics.Settings;

namespace LanvaVan.Overall.Settings
{
    public class DatasetSettingsController
    {
        public NPlotDatasetSettingsTable DatasetSettings2D { get; set; }
        public NPlotDatasetSettingsTable DatasetSettings3D { get; set; }

        /// <summary>
        /// Compares the 2D color, read through PointColor, with the 3D table's color. False means
        /// the two tables hold different colors, so PointColor alone does not describe both. Color
        /// equality with != also compares how a color was named, so a named color and the same ARGB
        /// value built numerically count as different.
        /// </summary>
        public bool PointColorAllTheSame
        {
            get
            {
                if (PointColor != DatasetSettings3D.PointColor)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Reads from the 2D table only. After a set, both tables hold the value, so the 2D read
        /// stands for both until either table is changed directly.
        /// </summary>
        public System.Drawing.Color PointColor
        {
            get { return DatasetSettings2D.PointColor; }
            set
            {
                DatasetSettings2D.PointColor = value;
                DatasetSettings3D.PointColor = value;
            }
        }

        public bool LineColorAllTheSame
        {
            get
            {
                if (LineColor != DatasetSettings3D.LineColor)
                {
                    return false;
                }
                return true;
            }
        }
        public System.Drawing.Color LineColor
        {
            get { return DatasetSettings2D.LineColor; }
            set
            {
                DatasetSettings2D.LineColor = value;
                DatasetSettings3D.LineColor = value;
            }
        }

        public bool PointStyleAllTheSame
        {
            get
            {
                if (PointStyle != DatasetSettings3D.PointStyle)
                {
                    return false;
                }
                return true;
            }
        }
        public PointStyle PointStyle
        {
            get { return DatasetSettings2D.PointStyle; }
            set
            {
                DatasetSettings2D.PointStyle = value;
                DatasetSettings3D.PointStyle = value;
            }
        }

        public bool PointSizeAllTheSame
        {
            get
            {
                if (PointSize != DatasetSettings3D.PointSize)
                {
                    return false;
                }
                return true;
            }
        }
        public int PointSize
        {
            get { return DatasetSettings2D.PointSize; }
            set
            {
                DatasetSettings2D.PointSize = value;
                DatasetSettings3D.PointSize = value;
            }
        }

        /// <summary>
        /// Same comparison as the other AllTheSame checks, applied to DatapointVsMarkerRate. For
        /// example, a 2D rate of 5 and a 3D rate of 10 gives false.
        /// </summary>
        public bool DatapointVsMarkerRateAllTheSame
        {
            get
            {
                if (DatapointVsMarkerRate != DatasetSettings3D.DatapointVsMarkerRate)
                {
                    return false;
                }
                return true;
            }
        }
        public int DatapointVsMarkerRate
        {
            get { return DatasetSettings2D.DatapointVsMarkerRate; }
            set
            {
                DatasetSettings2D.DatapointVsMarkerRate = value;
                DatasetSettings3D.DatapointVsMarkerRate = value;
            }
        }
        /// <summary>
        /// Always true because UseDefaultYAxis is held only in the 2D table, so there is no second
        /// value to disagree with.
        /// </summary>
        public bool UseDefaultYAxisAllTheSame
        {
            get { return true; }
        }

        public bool UseDefaultYAxis
        {
            get { return DatasetSettings2D.UseDefaultYAxis; }
            set
            {
                DatasetSettings2D.UseDefaultYAxis = value;
            }
        }

        public bool PlotStyleAllTheSame
        {
            get
            {
                if (PlotStyle != DatasetSettings3D.PlotStyle)
                {
                    return false;
                }
                return true;
            }
        }
        public PlotStyle PlotStyle
        {
            get { return DatasetSettings2D.PlotStyle; }
            set
            {
                DatasetSettings2D.PlotStyle = value;
                DatasetSettings3D.PlotStyle = value;
            }
        }

        public bool LineSizeAllTheSame
        {
            get
            {
                if (LineSize != DatasetSettings3D.LineSize)
                {
                    return false;
                }
                return true;
            }
        }
        public int LineSize
        {
            get { return DatasetSettings2D.LineSize; }
            set
            {
                DatasetSettings2D.LineSize = value;
                DatasetSettings3D.LineSize = value;
            }
        }

        public bool LineStyleAllTheSame
        {
            get { return (DatasetSettings2D.LineStyle == DatasetSettings3D.LineStyle); }
        }
        public System.Drawing.Drawing2D.DashStyle LineStyle
        {
            get { return DatasetSettings2D.LineStyle; }
            set
            {
                // The chained assignment writes the 3D table first and then the 2D table, both
                // with value.
                DatasetSettings2D.LineStyle = DatasetSettings3D.LineStyle = value;
            }
        }
    
        /// <summary>
        /// Walks each table's properties through TypeDescriptor and resets only those whose
        /// descriptor says they can be reset. In the standard component model, that requires a
        /// DefaultValueAttribute or a ResetXxx method to declare a default, and properties with
        /// neither are left as they are. The 2D and 3D tables are reset one after the other,
        /// independently.
        /// </summary>
        public void ResetAllSettings()
		{
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(DatasetSettings2D))
            {
                if (d.CanResetValue(DatasetSettings2D))
                {
                    d.ResetValue(DatasetSettings2D);
                }
            }
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(DatasetSettings3D))
            {
                if (d.CanResetValue(DatasetSettings3D))
                {
                    d.ResetValue(DatasetSettings3D);
                }
            }
        }

	}
}
