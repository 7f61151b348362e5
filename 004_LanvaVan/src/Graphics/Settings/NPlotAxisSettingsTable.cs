/*
 * Holds one axis's display options as named entries in a wrapped settings table and copies them
 * onto an IEcoAxis. Each getter reads its entry through GetValue with a per-property fallback, and
 * each setter writes through SetValue, so the table carries all the state. The object can start
 * from a new table or wrap an existing one to merge into. The label and the tick text each keep
 * their font and colour together in one FontStoreObject entry. ApplyTo pushes the options to the
 * axis but skips an empty label and null fonts, so the axis keeps its own in those cases.
 */
using System;
using System.Drawing;
using LanvaVan.Graphics.ThirdParty.NPlotChart;
using LanvaVan.NPlot;
using LanvaVan.Utils.Datastore;
using LanvaVan.Graphics.Datastore;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Properties;

namespace LanvaVan.Graphics.Settings
{
    [Serializable]
    public class NPlotAxisSettingsTable : SettingsTableWrapperbase
    {
        /// <summary>
        /// These constants are the fallbacks that the getters below pass to GetValue. The 2D and 3D
        /// subclasses inherit them.
        /// </summary>
        private const NumberFormatter.Style DefaultFormatStyle = NumberFormatter.Style.General;
        private const bool DefaultShowLabel = true;
        private const int DefaultNumberSignificantDigits = 5;
        private const ScaleMode DefaultScaleMode = ScaleMode.Auto;
        /// <summary>
        /// ApplyTo copies these bounds on every call, whatever ScaleMode is, so an untouched table
        /// sends 1 and 10 to the axis.
        /// </summary>
        private const double DefaultScaleMinValue = 1.0;
        private const double DefaultScaleMaxValue = 10.0;
        private const float DefaultTickTextAngle = 0.0f;
        private const AxisType DefaultAxisType = AxisType.Linear;
        private const bool DefaultReversed = false;

        /// <summary>
        /// Reads and writes go to the given table, so several wrappers over one table see each
        /// other's changes.
        /// </summary>
        public NPlotAxisSettingsTable(SettingsTable mergeTable)
            : base(mergeTable)
        {
        }

        /// <summary>
        /// Starts from a new SettingsTable of its own rather than sharing one. The parameterless 2D
        /// and 3D constructors reach this one.
        /// </summary>
        public NPlotAxisSettingsTable()
            : base(new SettingsTable())
        {
        }

        [DisplayName("Number formatting style")]
        public NumberFormatter.Style FormatStyle
        {
            get
            {
                return (NumberFormatter.Style)GetValue("FormatStyle", DefaultFormatStyle);
            }
            set
            {
                SetValue("FormatStyle", value);
            }
        }

        [DisplayName("Show Label")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool ShowLabel
        {
            get
            {
                return (bool)GetValue("ShowLabel", DefaultShowLabel);
            }
            set
            {
                SetValue("ShowLabel", value);
            }
        }

        [DisplayName("Label")]
        public string Label
        {
            get
            {
                string DefaultLabel = string.Empty;
                return (string)GetValue("Label", DefaultLabel);
            }
            set
            {
                SetValue("Label", value);
            }
        }

        /// <summary>
        /// Hidden from property grids. LabelFont and LabelColor are the visible faces of this one
        /// stored object, and a null entry sends both to their fallbacks.
        /// </summary>
        [Browsable(false)]
        public FontStoreObject LabelFontStore
        {
            get
            {
                return (FontStoreObject)GetValue("LabelFontStore", null);
            }
            set
            {
                SetValue("LabelFontStore", value);
            }
        }

        [DisplayName("Label font")]
        public Font LabelFont
        {
            get
            {
                // With no store yet, the font comes from a table value or from a 12-pixel regular
                // Arial that is built anew on each such read.
                if (LabelFontStore == null)
                {
                    Font DefaultFont = new Font(new FontFamily("Arial"), 12, FontStyle.Regular, GraphicsUnit.Pixel);
                    return (Font)GetValue("TickTextFont", DefaultFont);
                }
                return LabelFontStore.GetFont();
            }
            set
            {
                // Rebuilds the shared store around the new font and the colour currently reported,
                // so setting the font keeps the colour. For example, with no store yet, the colour
                // kept is Black.
                LabelFontStore = new FontStoreObject(value, LabelColor);
            }
        }

        [DisplayName("Label color")]
        public Color LabelColor
        {
            get
            {
                if (LabelFontStore == null)
                {
                    return Color.Black;
                }
                return LabelFontStore.GetColor();
            }
            set
            {
                // Mirror of the font setter: the current LabelFont, possibly the Arial fallback,
                // is bundled with the new colour. The first colour set therefore also fixes a font
                // in the store.
                LabelFontStore = new FontStoreObject(LabelFont, value);
            }
        }

        [DisplayName("Number of significant digits")]
        public int NumberSignificantDigits
        {
            get
            {
                return (int)GetValue("NumberSignificantDigits", DefaultNumberSignificantDigits);
            }
            set
            {
                SetValue("NumberSignificantDigits", value);
            }
        }

        [DisplayName("Scaling mode")]
        public ScaleMode ScaleMode
        {
            get
            {
                return (ScaleMode)GetValue("ScaleMode", DefaultScaleMode);
            }
            set
            {
                SetValue("ScaleMode", value);
            }
        }

        [DisplayName("Scaling mode minimum")]
        public double ScaleMinValue
        {
            get
            {
                // The direct cast unboxes what GetValue hands back, so the entry must hold a
                // double. A boxed int such as 5 stored here would throw InvalidCastException
                // instead of reading as 5.0. The same holds for ScaleMaxValue and the float
                // TickTextAngle.
                return (double)GetValue("ScaleMinValue", DefaultScaleMinValue);
            }
            set
            {
                SetValue("ScaleMinValue", value);
            }
        }

        [DisplayName("Scaling mode maximum")]
        public double ScaleMaxValue
        {
            get
            {
                return (double)GetValue("ScaleMaxValue", DefaultScaleMaxValue);
            }
            set
            {
                SetValue("ScaleMaxValue", value);
            }
        }

        [Browsable(false)]
        public FontStoreObject TickTextFontStore
        {
            get
            {
                return (FontStoreObject)GetValue("TickTextFontStore", null);
            }
            set
            {
                SetValue("TickTextFontStore", value);
            }
        }

        [DisplayName("Tick text font")]
        public Font TickTextFont
        {
            get
            {
                if (TickTextFontStore == null)
                {
                    // Same fallback scheme as LabelFont, but 10 pixels, so unstyled tick text is
                    // smaller than the 12-pixel label.
                    Font DefaultFont = new Font(new FontFamily("Arial"), 10, FontStyle.Regular, GraphicsUnit.Pixel);
                    return (Font)GetValue("TickTextFont", DefaultFont);
                }
                return TickTextFontStore.GetFont();
            } 
            set
            {
                // Tick text font and colour share TickTextFontStore the way the label pair shares
                // LabelFontStore, and each setter preserves the other half.
                TickTextFontStore = new FontStoreObject(value, TickTextColor);
            }
        }

        [DisplayName("Tick text color")]
        public Color TickTextColor
        {
            get
            {
                if (TickTextFontStore == null )
                {
                    return Color.Black;
                }
                return TickTextFontStore.GetColor();
            }
            set
            {
                TickTextFontStore = new FontStoreObject(TickTextFont, value);
            }
        }

        [DisplayName("Color")]
        public Color AxisColor
        {
            get
            {
                Color DefaultColor = Color.Black;
                return (Color)GetValue("AxisColor", DefaultColor);
            }
            set
            {
                SetValue("AxisColor", value);
            }
        }

        [DisplayName("Tick text angle")]
        public float TickTextAngle
        {
            get
            {
                return (float)GetValue("TickTextAngle", DefaultTickTextAngle);
            }
            set
            {
                SetValue("TickTextAngle", value);
            }
        }

        [DisplayName("Axis type")]
        public AxisType AxisType
        {
            get
            {
                return (AxisType)GetValue("AxisType", DefaultAxisType);
            }
            set
            {
                SetValue("AxisType", value);
            }
        }

        [DisplayName("Reversed")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool Reversed
        {
            get
            {
                return (bool)GetValue("Reversed", DefaultReversed);
            }
            set
            {
                SetValue("Reversed", value);
            }
        }

        /// <summary>
        /// Copies every option to the axis in one pass. It is virtual so the 3D table can set
        /// Position first and then call this.
        /// </summary>
        public virtual void ApplyTo(IEcoAxis axis)
        {
            axis.AxisType = AxisType;
            axis.FormatStyle = FormatStyle;
            axis.ShowLabel = ShowLabel;
            // A null or empty label is not sent, so the axis keeps whatever label it already
            // carries.
            if (!string.IsNullOrEmpty(Label))
            {
                axis.Label = Label;
            }
            // Only a non-null font replaces the axis's font. The tick text font below follows the
            // same rule.
            if (LabelFont != null)
            {
                axis.LabelFont = LabelFont;
            }
            // Colours are always sent, Black when no font store exists, so an unset table resets
            // an axis's label colour to Black.
            axis.LabelColor = LabelColor;
            axis.NumberSignificantDigits = NumberSignificantDigits;
            axis.Reversed = Reversed;
            axis.ScaleMode = ScaleMode;
            axis.ScaleMinValue = ScaleMinValue;
            axis.ScaleMaxValue = ScaleMaxValue;
            if (TickTextFont != null)
            {
                axis.TickTextFont = TickTextFont;
            }
            axis.TickTextColor = TickTextColor;
            axis.AxisColor = AxisColor;
            axis.TickTextAngle = TickTextAngle;
        }

        /// <summary>
        /// Builds a one-line summary. For example, AxisType Linear, ScaleMode Auto and Label Force
        /// give: Linear, Auto, "Force".
        /// </summary>
        public override string ToString()
        {
            string label;
            if (string.IsNullOrEmpty(Label))
            {
                // An axis without a label shows the Signal resource string in angle brackets
                // instead of empty quotes.
                label = string.Format("<{0}>", Resource.Signal);
            }
            else
            {
                label = string.Format("\"{0}\"", Label);
            }
            return string.Format("{0}, {1}, {2}", this.AxisType, this.ScaleMode, label);
        }
    }
}
