/*
 * Keeps a serializable copy of one plot axis's settings so that they can be stored and later
 * written back onto an axis. The IEcoAxis constructor takes a snapshot of the axis, packing each
 * font together with its colour into a FontStoreObject. RestoreSettings copies the same fields
 * back, unpacking colour and font again. LoadFromSettingsDictionary fills the fields from a keyed
 * settings dictionary and leaves any field unchanged when its key yields null. The parameterless
 * constructor leaves both font fields null, so RestoreSettings needs them set first, either by the
 * IEcoAxis constructor, by loading or by deserialization.
 */
using System;
using LanvaVan.NPlot;
using System.Xml.Serialization;
using System.Drawing;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Graphics;

namespace LanvaVan.Graphics.Datastore
{
    [Serializable()]
    public class AxisStoreObject
    {
        #region AxisSettingsProperties

        #region Properties
        public AxisType AxisType;

        public NumberFormatter.Style FormatStyle;

        public string Label;

        /// <summary>
        /// Holds both the label font and the label colour, because the axis exposes these as
        /// separate properties.
        /// </summary>
        public FontStoreObject LabelFont;

        public int NumberSignificantDigits;

        public AxisPosition Position;

        public bool Reversed;

        public ScaleMode ScaleMode;

        /// <summary>
        /// Like LabelFont, this pairs the tick text font with the tick text colour.
        /// </summary>
        public FontStoreObject TickTextFont;

        public float TickTextAngle;
        #endregion

        #region Methods

        #region Constructors and finalizers

        /// <summary>
        /// Used by serializers; every field keeps its default, and both font objects stay null
        /// until they are assigned.
        /// </summary>
        public AxisStoreObject()
        {
        }

        /// <summary>
        /// Constructs AxisSettingsTable to use for plot axis from an existing axis
        /// </summary>
        /// <param name="axis"></param>
        /// <returns></returns>
        public AxisStoreObject(IEcoAxis axis)
        {
            AxisType = axis.AxisType;
            FormatStyle = axis.FormatStyle;
            // A null label stays null; only a non-null label is passed through Clone.
            if (axis.Label != null)
            {
                Label = (string)axis.Label.Clone();
            }
            else
            {
                Label = null;
            }
            // The font and colour are combined here and split again by GetFont and GetColor in
            // RestoreSettings.
            LabelFont = new FontStoreObject(axis.LabelFont, axis.LabelColor);
            NumberSignificantDigits = axis.NumberSignificantDigits;
            Position = axis.Position;
            Reversed = axis.Reversed;
            ScaleMode = axis.ScaleMode;
            TickTextFont = new FontStoreObject(axis.TickTextFont, axis.TickTextColor);
            TickTextAngle = axis.TickTextAngle;
        }

        #endregion

        #region Other methods

        /// <summary>
        /// Writes each stored field onto the given axis. A null LabelFont or TickTextFont makes the
        /// GetColor call throw before the font is set.
        /// </summary>
        public void RestoreSettings(IEcoAxis axis)
        {
            axis.AxisType = this.AxisType;
            axis.FormatStyle = this.FormatStyle;
            if (this.Label != null)
            {
                axis.Label = (string)this.Label.Clone();
            }
            else
            {
                axis.Label = null;
            }
            axis.LabelColor = this.LabelFont.GetColor();
            axis.LabelFont = this.LabelFont.GetFont();
            axis.NumberSignificantDigits = this.NumberSignificantDigits;
            axis.Position = this.Position;
            axis.Reversed = this.Reversed;
            axis.ScaleMode = this.ScaleMode;
            axis.TickTextColor = this.TickTextFont.GetColor();
            axis.TickTextFont = this.TickTextFont.GetFont();
            axis.TickTextAngle = this.TickTextAngle;
        }

        /// <summary>
        /// Each key is read in turn. A null result, such as a key that was never stored, keeps the
        /// current value. Each non-null value is unboxed or cast directly, so a value of another
        /// type throws InvalidCastException; for example, a boxed double under TickTextAngle cannot
        /// unbox to float.
        /// </summary>
        public void LoadFromSettingsDictionary(SettingsDictionary axisTable)
        {
            object val = axisTable["AxisType"];
            if(val != null)
            {   // axis type requires special care in case of old settings defined by int (e.g. 1)
                AxisType = (AxisType)val;
            }
            val = axisTable["FormatStyle"];
            if (val != null)
            {
                FormatStyle = (LanvaVan.NPlot.NumberFormatter.Style)val;
            }
            val = axisTable["Label"];
            if (val != null)
            {
                Label = (string)val;
            }
            val = axisTable["LabelFont"];
            if (val != null)
            {
                // The object stored in the dictionary is assigned by reference, so this instance
                // and the dictionary then share one FontStoreObject.
                LabelFont = (FontStoreObject)val;
            }
            val = axisTable["NumberSignificantDigits"];
            if (val != null)
            {
                NumberSignificantDigits = (int)val;
            }
            val = axisTable["Position"];
            if (val != null)
            {
                Position = (AxisPosition)val;
            }
            val = axisTable["Reversed"];
            if (val != null)
            {
                Reversed = (bool)val;
            }
            val = axisTable["ScaleMode"];
            if (val != null)
            {
                ScaleMode = (ScaleMode)val;
            }
            val = axisTable["TickTextFont"];
            if (val != null)
            {
                TickTextFont = (FontStoreObject)val;
            }
            val = axisTable["TickTextAngle"];
            if (val != null)
            {
                TickTextAngle = (float)val;
            }

        }
        #endregion

        #endregion
        #endregion
    }
}
