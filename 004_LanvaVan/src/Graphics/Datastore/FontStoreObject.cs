using System;
using LanvaVan.NPlot;

using System.Xml.Serialization;
using System.Drawing;
using LanvaVan.Utils;
using System.Windows.Forms;

namespace LanvaVan.Graphics.Datastore
{
    /// <summary>
    /// Font defined by FontStyle and FontSize to store in databases
    /// </summary>
    [Serializable()]
    public class FontStoreObject
    {
        #region Fields
        /// <summary>
        /// Font color value
        /// </summary>
        public int FontColor;

        /// <summary>
        /// Font family name
        /// </summary>
        public string FontFamilyName = "Arial";

        /// <summary>
        /// Font size in points
        /// </summary>
        public float FontSize;

        /// <summary>
        /// Font style
        /// </summary>
        public FontStyle FontStyle;
        #endregion

        /// <summary>
        /// Parameter-less constructor
        /// </summary>
        public FontStoreObject()
        {
        }

        /// <summary>
        /// Constructs a font to store from a Font object
        /// </summary>
        /// <param name="font"></param>
        /// <returns></returns>
        public FontStoreObject(System.Drawing.Font font)
        {
            // A null font keeps the defaults: Arial, size 0 and Regular style, and the colour is
            // always black with this overload.
            if (font != null)
            {
                FontFamilyName = font.Name;
                FontSize = font.SizeInPoints;
                FontStyle = font.Style;
            }
            FontColor = System.Drawing.Color.Black.ToArgb();
        }

        /// <summary>
        /// Constructs a font to store from a Font object
        /// </summary>
        /// <param name="font"></param>
        /// <returns></returns>
        public FontStoreObject(System.Drawing.Font font, System.Drawing.Color color)
        {
            if (font != null)
            {
                FontFamilyName = font.Name;
                FontSize = font.SizeInPoints;
                FontStyle = font.Style;
            }
            FontColor = color.ToArgb();
        }

        /// <summary>
        /// Assumes that the serialized string is a known font
        /// </summary>
        /// <returns></returns>
        public Font GetFont()
        {
            // Returns null only for a null or empty family name; a stored size of 0, as left by a
            // null font, makes the Font constructor throw.
            if (string.IsNullOrEmpty(FontFamilyName))
            {
                return null;
            }
            return new System.Drawing.Font(FontFamilyName,
                    FontSize, FontStyle);
        }

        public Color GetColor()
        {
            // FontColor holds a full ARGB value, so the alpha channel is restored as well.
            return Color.FromArgb(FontColor);
        }
    }
}
