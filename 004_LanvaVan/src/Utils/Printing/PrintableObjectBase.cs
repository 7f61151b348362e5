/*
 * Base class for printable items. The public IPrintableObject methods only forward to two abstract
 * hooks, so a subclass supplies just the drawing and the height measurement. The page-based
 * GetHeight overload measures against the width of the page's margin box.
 */
using System.Drawing;
using System.Drawing.Printing;


namespace LanvaVan.Utils.Printing
{
    /// <summary>
    /// 	Prototype for all printing objects... All printable controls must 
    /// 	inherit this class
    /// </summary>
    public abstract class PrintableObjectBase : IPrintableObject
    {
        protected abstract void OnPrint(object sender, PrintPageEventArgs e, float yPosition);

        protected abstract float OnGetHeight(object sender, System.Drawing.Graphics graphics, int width);
        #region IPrintable Members

        public void Print(object sender, PrintPageEventArgs e, float yPosition)
        {
            OnPrint(sender, e, yPosition);
        }

        /// <summary>
        /// Measures at the margin width of the page being printed, which is the same width OnPrint
        /// implementations lay out against.
        /// </summary>
        public float GetHeight(object sender, PrintPageEventArgs e)
        {
            return OnGetHeight(sender, e.Graphics, e.MarginBounds.Width);
        }

        public float GetHeight(object sender, System.Drawing.Graphics graphics, int width)
        {
            return OnGetHeight(sender, graphics, width);
        }

        #endregion
    }
}
