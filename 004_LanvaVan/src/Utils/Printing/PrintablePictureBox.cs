/*
 * Prints the Image of a PictureBox at the left margin, at the box's on-screen pixel size. Its
 * height is the box's Height alone, whatever width is asked for.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;


namespace LanvaVan.Utils.Printing
{
    public class PrintablePictureBox : PrintableObjectBase
    {
        private readonly PictureBox _pictureBox;

        public PrintablePictureBox(PictureBox pictureBox)
        {
            _pictureBox = pictureBox;
        }

        protected override void OnPrint(object sender, PrintPageEventArgs e, float yPosition)
        {
            // Unscaled: the image keeps its own size and is cut off at the box's rectangle instead
            // of being stretched to fit it.
            e.Graphics.DrawImageUnscaledAndClipped(_pictureBox.Image,
                                         new System.Drawing.Rectangle(e.MarginBounds.Left,
                                         (int) yPosition,
                                         _pictureBox.Width,
                                         _pictureBox.Height));
        }

        protected override float OnGetHeight(object sender, System.Drawing.Graphics graphics, int width)
        {
            // Example: a box 120 high reports 120.5. The width argument is ignored.
            return Convert.ToSingle(_pictureBox.Height + 0.5);
        }
    }
}
