/*
 * Gives one editing surface over a 2D and a 3D plot settings table. It covers axis labels, colors,
 * fonts, types, number formats and direction, plus the title, grid, background brush, legend and
 * axis coupling. Getters read the 2D table, or the 3D table for Z-axis values, which only it
 * holds. Setters push the value to every table that has the option, and AllTheSame properties
 * report whether the copies still agree so an editor can show a mixed state. Axis color and font
 * fan one value out to label and tick text on all five axes, setting Title or SubTitle also
 * switches title visibility, and two reset methods restore defaults through the component model.
 */
using System.ComponentModel;
using LanvaVan.Graphics;
using LanvaVan.Graphics.Settings;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.NPlot;

namespace LanvaVan.Overall.Settings
{
    public class PlotSettingsController
	{
        public NPlotSettingsTable2D PlotSettings2D { get; set; }
        public NPlotSettingsTable3D PlotSettings3D { get; set; }

        /// <summary>
        /// Takes the 2D X-axis label color as the reference and checks it against the label and
        /// tick text colors of all five axes. The first mismatch returns false, so true means all
        /// ten slots hold one color. For example, if only the 3D Z tick text is red while the rest
        /// are black, every check passes until that last comparison, which returns false.
        /// </summary>
        public bool AxesColorAllTheSame
		{
            get
			{
                var labelUseColor = PlotSettings2D.Axis_X.LabelColor;
                if (labelUseColor != PlotSettings2D.Axis_Y.LabelColor) return false;
                if (labelUseColor != PlotSettings3D.Axis_X.LabelColor) return false;
                if (labelUseColor != PlotSettings3D.Axis_Y.LabelColor) return false;
                if (labelUseColor != PlotSettings3D.Axis_Z.LabelColor) return false;

                if (labelUseColor != PlotSettings2D.Axis_X.TickTextColor) return false;
                if (labelUseColor != PlotSettings2D.Axis_Y.TickTextColor) return false;
                if (labelUseColor != PlotSettings3D.Axis_X.TickTextColor) return false;
                if (labelUseColor != PlotSettings3D.Axis_Y.TickTextColor) return false;
                if (labelUseColor != PlotSettings3D.Axis_Z.TickTextColor) return false;

                return true;
			}
		}
        /// <summary>
        /// Reading returns just the 2D X-axis label color, which stands for all ten slots only
        /// while AxesColorAllTheSame is true. Writing sets the label and tick text color on both 2D
        /// axes and all three 3D axes.
        /// </summary>
        public System.Drawing.Color AxesColor
		{
            get
			{
                return PlotSettings2D.Axis_X.LabelColor;
			}
            set
			{
                PlotSettings2D.Axis_X.LabelColor = value;
                PlotSettings2D.Axis_Y.LabelColor = value;
                PlotSettings3D.Axis_X.LabelColor = value;
                PlotSettings3D.Axis_Y.LabelColor = value;
                PlotSettings3D.Axis_Z.LabelColor = value;

                PlotSettings2D.Axis_X.TickTextColor = value;
                PlotSettings2D.Axis_Y.TickTextColor = value;
                PlotSettings3D.Axis_X.TickTextColor = value;
                PlotSettings3D.Axis_Y.TickTextColor = value;
                PlotSettings3D.Axis_Z.TickTextColor = value;
			}
		}

        public bool LabelAxisXAllTheSame
		{
            get
			{
                // Uses string equality, which is case-sensitive, so "Time" and "time" count as
                // different, and a null label equals only another null.
                if (LabelAxisX != PlotSettings3D.Axis_X.Label)
                {
                    return false;
                }
                return true;
            }
		}
        /// <summary>
        /// The getter returns only the 2D X-axis label. The setter copies the same string, null
        /// included, to the 3D X axis.
        /// </summary>
        public string LabelAxisX
		{
            get { return PlotSettings2D.Axis_X.Label; }
            set
            {
                PlotSettings2D.Axis_X.Label = value;
                PlotSettings3D.Axis_X.Label = value;
            }
		}

        public bool LabelAxisYAllTheSame
        {
            get
            {
                if (LabelAxisY != PlotSettings3D.Axis_Y.Label)
                {
                    return false;
                }
                return true;
            }
        }
        public string LabelAxisY
        {
            get { return PlotSettings2D.Axis_Y.Label; }
            set
            {
                PlotSettings2D.Axis_Y.Label = value;
                PlotSettings3D.Axis_Y.Label = value;
            }
        }

        /// <summary>
        /// Always true, because the Z axis exists only in the 3D table, so its label has no 2D
        /// counterpart.
        /// </summary>
        public bool LabelAxisZAllTheSame
        {
            get { return true; }
        }
        public string LabelAxisZ
        {
            get { return PlotSettings3D.Axis_Z.Label; }
            set
            {
                PlotSettings3D.Axis_Z.Label = value;
            }
        }

        public bool GridTypeAllTheSame
        {
            get
            {
                if (GridType != PlotSettings3D.GridType)
                {
                    return false;
                }
                return true;
            }
        }
        public LanvaVan.Graphics.GridType GridType
        {
            get { return PlotSettings2D.GridType; }
            set
            {
                PlotSettings2D.GridType = value;
                PlotSettings3D.GridType = value;
            }
        }

        public bool PlotBackBrushStyleAllTheSame
        {
            get { return (PlotSettings2D.PlotBackBrushStyle == PlotSettings3D.PlotBackBrushStyle); }
        }

        public BrushType PlotBackBrushStyle
        {
            get { return PlotSettings2D.PlotBackBrushStyle; }
            set
            {
                PlotSettings2D.PlotBackBrushStyle = value;
                PlotSettings3D.PlotBackBrushStyle = value;
            }
        }

        public bool ShowLegendAllTheSame
        {
            get
            {
                if (ShowLegend != PlotSettings3D.ShowLegend)
                {
                    return false;
                }
                return true;
            }
        }
        public bool ShowLegend
        {
            get { return PlotSettings2D.ShowLegend; }
            set
            {
                PlotSettings2D.ShowLegend = value;
                PlotSettings3D.ShowLegend = value;
            }
        }

        
        /// <summary>
        /// Treats two fonts as equal when their name, size and style all match, ignoring other Font
        /// members and whether they are the same instance. A freshly built font that matches an
        /// existing one therefore compares true. Both arguments must be non-null, because their
        /// members are read without a check.
        /// </summary>
        public static bool FontCompare(System.Drawing.Font f1, System.Drawing.Font f2)
        {
            if( f1.Name != f2.Name ) return false;
            if( f1.Size != f2.Size ) return false;
            if( f1.Style != f2.Style ) return false;
            return true;
        }
        /// <summary>
        /// Follows the same pattern as AxesColorAllTheSame. It checks, with FontCompare, the 2D
        /// X-axis label font against the label and tick text fonts of all five axes.
        /// </summary>
        public bool AxesFontAllTheSame
		{
            get
			{
                var labelUseFont = PlotSettings2D.Axis_X.LabelFont;
                if (!FontCompare(labelUseFont, PlotSettings2D.Axis_Y.LabelFont)) return false;
                if (!FontCompare(labelUseFont, PlotSettings3D.Axis_X.LabelFont)) return false;
                if (!FontCompare(labelUseFont, PlotSettings3D.Axis_Y.LabelFont)) return false;
                if (!FontCompare(labelUseFont, PlotSettings3D.Axis_Z.LabelFont)) return false;

                if (!FontCompare(labelUseFont, PlotSettings2D.Axis_X.TickTextFont)) return false;
                if (!FontCompare(labelUseFont, PlotSettings2D.Axis_Y.TickTextFont)) return false;
                if (!FontCompare(labelUseFont, PlotSettings3D.Axis_X.TickTextFont)) return false;
                if (!FontCompare(labelUseFont, PlotSettings3D.Axis_Y.TickTextFont)) return false;
                if (!FontCompare(labelUseFont, PlotSettings3D.Axis_Z.TickTextFont)) return false;

                return true;
			}
		}
        public System.Drawing.Font AxesFont
		{
            get
			{
                return PlotSettings2D.Axis_X.LabelFont;
			}
            // The one Font instance passed in is stored in all ten label and tick text slots, so
            // those slots share that object rather than holding copies.
            set
			{
                PlotSettings2D.Axis_X.LabelFont = value;
                PlotSettings2D.Axis_Y.LabelFont = value;
                PlotSettings3D.Axis_X.LabelFont = value;
                PlotSettings3D.Axis_Y.LabelFont = value;
                PlotSettings3D.Axis_Z.LabelFont = value;

                PlotSettings2D.Axis_X.TickTextFont = value;
                PlotSettings2D.Axis_Y.TickTextFont = value;
                PlotSettings3D.Axis_X.TickTextFont = value;
                PlotSettings3D.Axis_Y.TickTextFont = value;
                PlotSettings3D.Axis_Z.TickTextFont = value;
			}
		}

        public bool AxisTypeXAllTheSame
        {
            get
            {
                if (AxisTypeX != PlotSettings3D.Axis_X.AxisType)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// The X axis type is read from the 2D table and written to both tables;
        /// AxisTypeXAllTheSame reports when the 3D value differs.
        /// </summary>
        public AxisType AxisTypeX
        {
            get { return PlotSettings2D.Axis_X.AxisType; }
            set
            {
                PlotSettings2D.Axis_X.AxisType = value;
                PlotSettings3D.Axis_X.AxisType = value;
            }
        }

        public bool AxisTypeYAllTheSame
        {
            get
            {
                if (AxisTypeY != PlotSettings3D.Axis_Y.AxisType)
                {
                    return false;
                }
                return true;
            }
        }
        public AxisType AxisTypeY
        {
            get { return PlotSettings2D.Axis_Y.AxisType; }
            set
            {
                PlotSettings2D.Axis_Y.AxisType = value;
                PlotSettings3D.Axis_Y.AxisType = value;
            }
        }

        /// <summary>
        /// Both sides of this comparison read the 3D Z-axis type, the only table with a Z axis, so
        /// the result is always true.
        /// </summary>
        public bool AxisTypeZAllTheSame
        {
            get
            {
                if (AxisTypeZ != PlotSettings3D.Axis_Z.AxisType)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// The Z axis type lives only in the 3D table, so both the getter and the setter go
        /// straight to it.
        /// </summary>
        public AxisType AxisTypeZ
        {
            get { return PlotSettings3D.Axis_Z.AxisType; }
            set
            {
                PlotSettings3D.Axis_Z.AxisType = value;
            }
        }

        public bool FormatStyleXAllTheSame
        {
            get
            {
                if (FormatStyleX != PlotSettings3D.Axis_X.FormatStyle)
                {
                    return false;
                }
                return true;
            }
        }
        public LanvaVan.NPlot.NumberFormatter.Style FormatStyleX
        {
            get { return PlotSettings2D.Axis_X.FormatStyle; }
            set
            {
                PlotSettings2D.Axis_X.FormatStyle = value;
                PlotSettings3D.Axis_X.FormatStyle = value;
            }
        }
        
        public bool FormatStyleYAllTheSame
        {
            get
            {
                if (FormatStyleY != PlotSettings3D.Axis_Y.FormatStyle)
                {
                    return false;
                }
                return true;
            }
        }
        public LanvaVan.NPlot.NumberFormatter.Style FormatStyleY
        {
            get { return PlotSettings2D.Axis_Y.FormatStyle; }
            set
            {
                PlotSettings2D.Axis_Y.FormatStyle = value;
                PlotSettings3D.Axis_Y.FormatStyle = value;
            }
        }
        
        /// <summary>
        /// Like AxisTypeZAllTheSame, both sides read the 3D Z-axis format style, so this is always
        /// true.
        /// </summary>
        public bool FormatStyleZAllTheSame
        {
            get
            {
                if (FormatStyleZ != PlotSettings3D.Axis_Z.FormatStyle)
                {
                    return false;
                }
                return true;
            }
        }
        public LanvaVan.NPlot.NumberFormatter.Style FormatStyleZ
        {
            get { return PlotSettings3D.Axis_Z.FormatStyle; }
            set
            {
                PlotSettings3D.Axis_Z.FormatStyle = value;
            }
        }

        /// <summary>
        /// Uses string equality, so any difference in case or whitespace makes the titles count as
        /// different.
        /// </summary>
        public bool TitleAllTheSame
        {
            get
            {
                if (Title != PlotSettings3D.Title)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Writes both tables before calling CheckTitleOnOff, which reads Title and SubTitle back
        /// from the 2D table. That order makes the visibility decision use the new value.
        /// </summary>
        public string Title
        {
            get { return PlotSettings2D.Title; }
            set
            {
                PlotSettings2D.Title = value;
                PlotSettings3D.Title = value;
                CheckTitleOnOff();
            }
        }

        public bool SubTitleAllTheSame
        {
            get
            {
                if (SubTitle != PlotSettings3D.SubTitle)
                {
                    return false;
                }
                return true;
            }
        }
        public string SubTitle
        {
            get { return PlotSettings2D.SubTitle; }
            set
            {
                PlotSettings2D.SubTitle = value;
                PlotSettings3D.SubTitle = value;
                CheckTitleOnOff();
            }
        }

        /// <summary>
        /// Hides the title on both tables when Title and SubTitle are both null or empty, or when,
        /// after lowercasing, they equal the placeholder texts "title" and "sub title". Any other
        /// combination shows the title. For example, Title "Title" with SubTitle "Sub Title" hides
        /// it, while Title "Run 1" with SubTitle "" shows it. Visibility is set on both tables
        /// together, so they agree after this runs.
        /// </summary>
        private void CheckTitleOnOff()
        {
            if ((string.IsNullOrEmpty(Title) && string.IsNullOrEmpty(SubTitle)) ||
                (Title.ToLower() == "title" && SubTitle.ToLower() == "sub title"))
            {
                PlotSettings2D.ShowTitle = false;
                PlotSettings3D.ShowTitle = false;
            }
            else
            {
                PlotSettings2D.ShowTitle = true;
                PlotSettings3D.ShowTitle = true;
            }
        }

        /// <summary>
        /// Compares with the Color == operator, which also compares how the color was named, so a
        /// named color and the same ARGB value built numerically count as different.
        /// </summary>
        public bool TitleColorAllTheSame
        {
            get
            {
                if (TitleColor != PlotSettings3D.TitleColor)
                {
                    return false;
                }
                return true;

            }
        }
        public System.Drawing.Color TitleColor
        {
            get { return PlotSettings2D.TitleColor; }
            set
            {
                PlotSettings2D.TitleColor = value;
                PlotSettings3D.TitleColor = value;
            }
        }

        /// <summary>
        /// Uses FontCompare rather than reference equality, so separately created fonts with the
        /// same name, size and style count as equal.
        /// </summary>
        public bool TitleFontAllTheSame
        {
            get
            {
                if (!FontCompare(TitleFont, PlotSettings3D.TitleFont))
                {
                    return false;
                }
                return true;
            }
        }
        public System.Drawing.Font TitleFont
        {
            get { return PlotSettings2D.TitleFont; }
            set
            {
                PlotSettings2D.TitleFont = value;
                PlotSettings3D.TitleFont = value;
            }
        }

        /// <summary>
        /// Always true, because axis coupling is stored only in the 2D table.
        /// </summary>
        public bool AxesCoupledAllTheSame
        {
            get { return true; }
        }
        public AxesCoupling AxesCoupled
        {
            get { return PlotSettings2D.AxesCoupled; }
            set
            {
                PlotSettings2D.AxesCoupled = value;
            }
        }

        /// <summary>
        /// Compares 2D and 3D X reversal directly instead of through the ReversedX getter. The
        /// result is the same, since that getter reads the 2D value.
        /// </summary>
        public bool ReversedXAllTheSame
        {
            get { return (PlotSettings2D.Axis_X.Reversed == PlotSettings3D.Axis_X.Reversed); }
        }
        public bool ReversedX
        {
            get { return PlotSettings2D.Axis_X.Reversed; }
            set
            {
                PlotSettings2D.Axis_X.Reversed = value;
                PlotSettings3D.Axis_X.Reversed = value;
            }
        }

        public bool ReversedYAllTheSame
        {
            get { return (PlotSettings2D.Axis_Y.Reversed == PlotSettings3D.Axis_Y.Reversed); }
        }
        public bool ReversedY
        {
            get { return PlotSettings2D.Axis_Y.Reversed; }
            set
            {
                PlotSettings2D.Axis_Y.Reversed = value;
                PlotSettings3D.Axis_Y.Reversed = value;
            }
        }

        /// <summary>
        /// Z reversal is read from and written to the 3D table only, the only table with a Z axis.
        /// </summary>
        public bool ReversedZ
        {
            get { return PlotSettings3D.Axis_Z.Reversed; }
            set
            {
                PlotSettings3D.Axis_Z.Reversed = value;
            }
        }

		/// <summary>
		/// Restores default values on the five axis objects only, visiting 2D X and Y and then 3D
		/// X, Y and Z. Each property is reset only where its descriptor's CanResetValue allows it,
		/// which in the component model needs a declared default such as DefaultValueAttribute or a
		/// ResetXxx method. Table-level options such as title, grid or legend are left untouched.
		/// </summary>
		public void ResetAxesSettings()
		{
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(PlotSettings2D.Axis_X))
            {
                if (d.CanResetValue(PlotSettings2D.Axis_X))
                {
                    d.ResetValue(PlotSettings2D.Axis_X);
                }
            }
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(PlotSettings2D.Axis_Y))
            {
                if (d.CanResetValue(PlotSettings2D.Axis_Y))
                {
                    d.ResetValue(PlotSettings2D.Axis_Y);
                }
            }
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(PlotSettings3D.Axis_X))
            {
                if (d.CanResetValue(PlotSettings3D.Axis_X))
                {
                    d.ResetValue(PlotSettings3D.Axis_X);
                }
            }
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(PlotSettings3D.Axis_Y))
            {
                if (d.CanResetValue(PlotSettings3D.Axis_Y))
                {
                    d.ResetValue(PlotSettings3D.Axis_Y);
                }
            }
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(PlotSettings3D.Axis_Z))
            {
                if (d.CanResetValue(PlotSettings3D.Axis_Z))
                {
                    d.ResetValue(PlotSettings3D.Axis_Z);
                }
            }
        }

        /// <summary>
        /// Resets the table-level properties of both tables first and then each axis object. The
        /// axes need their own passes because TypeDescriptor.GetProperties lists only the table's
        /// own properties, and resetting a table property does not descend into the objects it
        /// refers to. Because the axis passes run last, they act on whatever axis objects the
        /// tables hold after the table pass.
        /// </summary>
        public void ResetPlotSettings()
        {
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(PlotSettings2D))
            {
                if (d.CanResetValue(PlotSettings2D))
                {
                    d.ResetValue(PlotSettings2D);
                }
            }
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(PlotSettings3D))
            {
                if (d.CanResetValue(PlotSettings3D))
                {
                    d.ResetValue(PlotSettings3D);
                }
            }
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(PlotSettings2D.Axis_X))
            {
                if (d.CanResetValue(PlotSettings2D.Axis_X))
                {
                    d.ResetValue(PlotSettings2D.Axis_X);
                }
            }
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(PlotSettings2D.Axis_Y))
            {
                if (d.CanResetValue(PlotSettings2D.Axis_Y))
                {
                    d.ResetValue(PlotSettings2D.Axis_Y);
                }
            }
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(PlotSettings3D.Axis_X))
            {
                if (d.CanResetValue(PlotSettings3D.Axis_X))
                {
                    d.ResetValue(PlotSettings3D.Axis_X);
                }
            }
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(PlotSettings3D.Axis_Y))
            {
                if (d.CanResetValue(PlotSettings3D.Axis_Y))
                {
                    d.ResetValue(PlotSettings3D.Axis_Y);
                }
            }
            foreach (PropertyDescriptor d in TypeDescriptor.GetProperties(PlotSettings3D.Axis_Z))
            {
                if (d.CanResetValue(PlotSettings3D.Axis_Z))
                {
                    d.ResetValue(PlotSettings3D.Axis_Z);
                }
            }
        }

	}
}
