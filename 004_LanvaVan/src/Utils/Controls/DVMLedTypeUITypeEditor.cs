/*
 * Provides a property-grid editor for DVMLedType values. It draws a small black polygon preview
 * for each value and edits the value through a drop-down control. PaintValue builds a six-point
 * polygon from a few size and offset settings, and the four corner values use a narrower, shifted
 * set of these settings. EditValue passes the editor service and the current value to a
 * DVMLedTypeEditor, shows that control as a drop-down, and returns its LedType once the drop-down
 * closes. GetEditStyle reports DropDown when a context is given.
 */
namespace LanvaVan.Utils.Controls
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    public class DVMLedTypeUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// Set on each EditValue call and kept after that call returns.
        /// </summary>
        private IWindowsFormsEditorService editorsvc = null;

        /// <summary>
        /// Returning true for every context makes the property grid call PaintValue to draw a
        /// preview beside the value.
        /// </summary>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        [SuppressMessage("Microsoft.Usage", "CA2219:DoNotRaiseExceptionsInUnexpectedLocations")]
        public override void PaintValue(PaintValueEventArgs e)
        {
            base.PaintValue(e);
            // The array always holds six points. Shapes with fewer corners repeat their last point
            // to fill it. A value the switch does not match leaves every point at the origin, so
            // the fill covers no area.
            Point[] points = new Point[6];
            int offsetX = 0;
            // These defaults suit the horizontal shapes. offsetX1 and offsetY place the shape in
            // the box, atW is its width and atH its thickness.
            int offsetY = 5;
            int offsetX1 = 3;
            int atW = 15;
            const int atH = 5;
            // The value is unboxed directly, so e.Value must hold a DVMLedType.
            DVMLedType ledType = (DVMLedType)e.Value;
            // Corner values are tall and thin: width 5, shifted right to x 6, starting at y 2.
            // offsetX becomes their height, 10.
            if (ledType == DVMLedType.TopLeft || ledType == DVMLedType.TopRight || ledType == DVMLedType.BottomLeft ||
                ledType == DVMLedType.BottomRight)
            {
                offsetY = 2;
                offsetX1 = 6;
                atW = 5;
                offsetX = 10;
            }

            switch (ledType)
            {
                case DVMLedType.Middle:
                    // Integer division gives 2, the mid height. With the defaults the hexagon is
                    // (3,7), (7,5), (14,5), (18,7), (13,10), (8,10).
                    offsetX = atH / 2;
                    points[0] = new Point(offsetX1, offsetX + offsetY);
                    points[1] = new Point(atH + offsetX1 - 1, offsetY);
                    points[2] = new Point((atW - atH) + offsetX1 + 1, offsetY);
                    points[3] = new Point(atW + offsetX1, offsetX + offsetY);
                    points[4] = new Point((atW - atH) + offsetX1, atH + offsetY);
                    points[5] = new Point(atH + offsetX1, atH + offsetY);
                    break;

                case DVMLedType.Top:
                    // This is a trapezoid, wide at the top: (3,5), (18,5), (13,10), (8,10), with
                    // the last point repeated.
                    points[0] = new Point(offsetX1, offsetY);
                    points[1] = new Point(atW + offsetX1, offsetY);
                    points[2] = new Point((atW - atH) + offsetX1, offsetY + atH);
                    points[3] = new Point(atH + offsetX1, offsetY + atH);
                    points[4] = new Point(atH + offsetX1, offsetY + atH);
                    points[5] = new Point(atH + offsetX1, offsetY + atH);
                    break;

                case DVMLedType.Bottom:
                    // This is a trapezoid, wide at the bottom: (8,5), (13,5), (18,10), (3,10).
                    points[0] = new Point(atH + offsetX1, offsetY);
                    points[1] = new Point((atW - atH) + offsetX1, offsetY);
                    points[2] = new Point(atW + offsetX1, atH + offsetY);
                    points[3] = new Point(offsetX1, atH + offsetY);
                    points[4] = new Point(offsetX1, atH + offsetY);
                    points[5] = new Point(offsetX1, atH + offsetY);
                    break;

                case DVMLedType.TopLeft:
                    // With the corner settings the points are (6,2), (11,5), (11,9), (6,12). The
                    // left edge is full height and the right edge is shorter. BottomLeft uses the
                    // same points.
                    points[0] = new Point(offsetX1, offsetY);
                    points[1] = new Point(atW + offsetX1, (atW / 2) + offsetY + 1);
                    points[2] = new Point(atW + offsetX1, (offsetX - (atW / 2)) + offsetY - 1);
                    points[3] = new Point(offsetX1, offsetX + offsetY);
                    points[4] = new Point(offsetX1, offsetX + offsetY);
                    points[5] = new Point(offsetX1, offsetX + offsetY);
                    break;

                case DVMLedType.TopRight:
                    // This mirrors TopLeft: (6,5), (11,2), (11,12), (6,9), then (6,7) twice, which
                    // lies on the left edge. BottomRight uses the same points.
                    points[0] = new Point(offsetX1, (atW / 2) + offsetY + 1);
                    points[1] = new Point(atW + offsetX1, offsetY);
                    points[2] = new Point(atW + offsetX1, offsetX + offsetY);
                    points[3] = new Point(offsetX1, (offsetX - (atW / 2)) + offsetY - 1);
                    points[4] = new Point(offsetX1, atW + offsetY);
                    points[5] = new Point(offsetX1, atW + offsetY);
                    break;

                case DVMLedType.BottomLeft:
                    points[0] = new Point(offsetX1, offsetY);
                    points[1] = new Point(atW + offsetX1, (atW / 2) + offsetY + 1);
                    points[2] = new Point(atW + offsetX1, (offsetX - (atW / 2)) + offsetY - 1);
                    points[3] = new Point(offsetX1, offsetX + offsetY);
                    points[4] = new Point(offsetX1, offsetX + offsetY);
                    points[5] = new Point(offsetX1, offsetX + offsetY);
                    break;

                case DVMLedType.BottomRight:
                    points[0] = new Point(offsetX1, (atW / 2) + offsetY + 1);
                    points[1] = new Point(atW + offsetX1, offsetY);
                    points[2] = new Point(atW + offsetX1, offsetX + offsetY);
                    points[3] = new Point(offsetX1, (offsetX - (atW / 2)) + offsetY - 1);
                    points[4] = new Point(offsetX1, atW + offsetY);
                    points[5] = new Point(offsetX1, atW + offsetY);
                    break;

                case DVMLedType.Point:
                    // This is a 5 by 5 square from (8,5) to (13,10).
                    points[0] = new Point(offsetX1 + atH, offsetY);
                    points[1] = new Point(atW - atH + offsetX1, offsetY);
                    points[2] = new Point(atW - atH + offsetX1, atH + offsetY);
                    points[3] = new Point(offsetX1 + atH, atH + offsetY);
                    points[4] = new Point(offsetX1 + atH, atH + offsetY);
                    points[5] = new Point(offsetX1 + atH, atH + offsetY);
                    break;
            }

            e.Graphics.FillPolygon(new SolidBrush(Color.Black), points);
        }

        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            // The service is fetched from the provider on every call rather than reused from the
            // field.
            editorsvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (editorsvc != null)
            {
                DVMLedTypeEditor _DVMLedTypeEditor = new DVMLedTypeEditor(editorsvc);
                // The incoming value is unboxed, so it must be a DVMLedType.
                _DVMLedTypeEditor.LedType = (DVMLedType)value;

                // DropDownControl blocks until the drop-down closes, so the next line reads the
                // value chosen in the control.
                editorsvc.DropDownControl(_DVMLedTypeEditor);
                return _DVMLedTypeEditor.LedType;
            }

            //in case anything goes wrong we'll simply return the last value
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null)
            {
                return UITypeEditorEditStyle.DropDown;
            }

            // With no context, the base class decides the style.
            return base.GetEditStyle(context);
        }
    }
}
