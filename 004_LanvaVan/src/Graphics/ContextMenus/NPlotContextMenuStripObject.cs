/*
 * A context menu strip that holds one Drawable. The ControlOnNPlot property reads and writes that
 * same Drawable, and setting it to any ControlOnNPlot that is not a Drawable throws.
 */
using System;

using System.Windows.Forms;
using System.Drawing;

using LanvaVan.NPlot;
using LanvaVan.Utils.Collections.Images;
using LanvaVan.Properties;

namespace LanvaVan.Graphics.ContextMenus
{
    public class NPlotContextMenuStripObject : ContextMenuStrip
    {
        #region Attributes and properties

        public ControlOnNPlot ControlOnNPlot
        {
            get
            { return Drawable; }
            set
            {
                if (value is Drawable)
                    Drawable = (Drawable)value;
                else
                    throw new Exception("this type of ControlOnNPlot not supported yet (Only Drawable)");
            }
        }

        public Drawable Drawable { get; set; }

        #endregion
    }
}
