/*
 * A fixed 12-by-12 transparent Windows Forms control that paints a marker cross in its ForeColor.
 * It also has a helper that offsets a location so the control's middle falls on a given point. The
 * constructor sets the marker type and paint styles, and OnPaint draws strokes across the full
 * client size.
 */
using System.Windows.Forms;
using System.Drawing;

namespace LanvaVan.NPlot
{
    /// <summary>
    /// Summary description for MarkerControl.
    /// </summary>
    public class MarkerControl : Control
    {
        private readonly Marker.MarkerType _markerType;

        /// <summary>
        /// Create a marker control.
        /// </summary>
        public MarkerControl()
        {
            _markerType = Marker.MarkerType.HorizontalCross;
            // A transparent BackColor needs SupportsTransparentBackColor set before the assignment
            // below; otherwise Windows Forms rejects the assignment.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.UserMouse, false);
            SetStyle(ControlStyles.FixedWidth | ControlStyles.FixedHeight, true);
            SetStyle(ControlStyles.ResizeRedraw, false);
            BackColor = Color.Transparent;
            Height = 12;
            Width = 12;
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            var p = new Pen(ForeColor);
            base.OnPaint(e);
            // Half the size, 6 for the default 12x12, puts the strokes through the middle of the
            // control.
            int h = Height / 2;
            int w = Width / 2;
            switch (_markerType)
            {
                case Marker.MarkerType.HorizontalCross:
                    Utils.DrawLine(e.Graphics, p, w, 0, w, Height);
                    Utils.DrawLine(e.Graphics, p, 0, h, Width, h);
                    break;
                case Marker.MarkerType.DiagonalCross:
                    Utils.DrawLine(e.Graphics, p, 0, 0, Width, Height);
                    Utils.DrawLine(e.Graphics, p, 0, Height, Width, 0);
                    break;
                case Marker.MarkerType.Star:
                    Utils.DrawLine(e.Graphics, p, w, 0, w, Height);
                    Utils.DrawLine(e.Graphics, p, 0, h, Width, h);
                    Utils.DrawLine(e.Graphics, p, 0, 0,  Width, Height);
                    Utils.DrawLine(e.Graphics, p, 0,  Height, Width, 0);
                    break;
                default:
                    break;
            }
        }

        public Point GetCenteredPosition(Point location)
        {
            var h = Height / 2;
            var w = Width / 2;
            // Shifts the location up and left by half the control's extent so its middle lands on
            // it. At 12x12 both offsets are 6, so (100, 40) becomes (94, 34).
            location.X -= h;
            location.Y -= w;
            return location;

        }


    }
}
