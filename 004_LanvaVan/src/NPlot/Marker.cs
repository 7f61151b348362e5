/*
 * Draws one plot symbol of a chosen shape, size and colour centred on a pixel position, and
 * returns the square it covers. The assigned size is turned into two stored values, a full extent
 * and a half extent, and every shape places its vertices at offsets of these from the centre. The
 * floating-point and Point overloads of Draw both pass into the integer overload. That overload
 * picks a pen, gives a shared solid brush the pen's colour, and then either stamps a single pixel
 * or builds the shape through the Utils helpers. Closed shapes go through Paint or PaintFilled,
 * which outline a polygon path and then fill it, either plainly or with a white-centred gradient
 * when FadeBrush is set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using LanvaVan.NPlot.P3D.Transform3D;

namespace LanvaVan.NPlot
{
    using Graphics = System.Drawing.Graphics;

    /// <summary>
    /// Represents a marker symbol drawn on a plot.
    /// </summary>
    public class Marker
    {
        /// <summary>
        /// Holds the assigned size minus one, which is the full extent of most shapes in pixels. A
        /// value of zero makes Draw stamp a single pixel instead of a shape.
        /// </summary>
        private int _size;
        /// <summary>
        /// Pen given at construction or through the Pen property. When it is null, Draw makes a new
        /// pen of Color for that call only.
        /// </summary>
        private Pen _pen;
        private bool _dropLine;
        /// <summary>
        /// Solid brush reused across Draw calls for plain fills. Draw sets its colour to the
        /// current pen colour every time, so fills follow the pen rather than Color.
        /// </summary>
        private SolidBrush _b;

        /// <summary>
        /// One-pixel bitmap reused to stamp a single dot when _size is 0. Each such draw overwrites
        /// its pixel with Color.
        /// </summary>
        private readonly Bitmap _bm = new Bitmap(1, 1);
        /// <summary>
        /// Half extent used to offset vertices from the centre, and never less than 1. For example,
        /// Size 11 gives _size 10 and _h 5.
        /// </summary>
        private int _h = 1;

        /// <summary>
        /// Marker fades brush at edges.
        /// </summary>
        public bool FadeBrush;

        /// <summary>
        /// Represents the different type of marker symbol.
        /// </summary>
        public enum MarkerType 
        {
        DiagonalCross,
        HorizontalCross,
        Star,
        Circle,
        CircleFilled,
        Square,
        SquareFilled,
        Diamond,
        DiamondFilled,
        Pyramid,
        PyramidFilled,
        UpsidedownPyramid,
        UpsidedownPyramidFilled,
        TriangleUp,
        TriangleUpFilled,
        TriangleDown,
        TriangleDownFilled,
        TriangleLeft,
        TriangleLeftFilled,
        TriangleRight,
        TriangleRightFilled,
        ArrowUp,
        ArrowUpFilled,
        ArrowDown,
        ArrowDownFilled,
        ArrowLeft,
        ArrowLeftFilled,
        ArrowRight,
        ArrowRightFilled,
        FlagUp,
        FlagUpFilled,
        FlagDown,
        FlagDownFilled,
        Diabolo,
        DiaboloFilled,
        DiaboloSide,
        DiaboloSideFilled,
        Point,
        PositioningsCross,
        None
        }

        /// <summary>
        /// Marker constructor.
        /// By default the marker produced is a black square of height 0.
        /// </summary>
        public Marker() : this(MarkerType.Square)
        {
        }

        /// <summary>
        /// Marker constructor.
        /// </summary>
        /// <param name="markertype">marker symbol type</param>
        public Marker(MarkerType markertype) : this(markertype, 0, Color.Black)
        {
        }

        /// <summary>
        /// Marker constructor.
        /// </summary>
        /// <param name="markertype">marker symbol type</param>
        /// <param name="size">size of the marker symbol in units (pixels).</param>
        public Marker(MarkerType markertype, int size) : this(markertype, size, Color.Black)
        {
        }

        /// <summary>
        /// Marker constructor.
        /// </summary>
        /// <param name="markertype">marker symbol type</param>
        /// <param name="size">size of the marker symbol in units (pixels).</param>
        /// <param name="color">colour of the marker symbol's pen</param>
        public Marker(MarkerType markertype, int size, Color color) : this(markertype, size, new Pen(color))
        {

        }

        /// <summary>
        /// Marker constructor.
        /// </summary>
        /// <param name="markertype">marker symbol type</param>
        /// <param name="size">size of the marker symbol in units (pixels).</param>
        /// <param name="pen">pen used for drawing the marker</param>
        public Marker(MarkerType markertype, int size, Pen pen) : this(markertype, size, pen, false)
        {
        }

        /// <summary>
        /// Marker constructor.
        /// </summary>
        /// <param name="markertype">marker symbol type</param>
        /// <param name="size">size of the marker symbol in units (pixels).</param>
        /// <param name="pen">pen used for drawing the marker</param>
        public Marker(MarkerType markertype, int size, Pen pen, bool fill)
        {
            // Goes through the Size setter, so the clamping and the _size/_h derivation apply from
            // construction on.
            Size = size;
            Type = markertype;
            _pen = pen;
            // Reads pen.Color, so pen must not be null. Color starts equal to the pen colour but
            // is separate afterwards, and assigning Pen later does not change it.
            Color = pen.Color;
            Filled = fill;
        }

        /// <summary>
        /// Type of marker symbol.
        /// </summary>
        public MarkerType Type { get; set; }

        /// <summary>
        /// Whether horizontal and vertical dropped lines from the marker back down to the
        /// axis are to be drawn.
        /// </summary>
        public bool DropLine
        {
            get { return _dropLine; }
            set { _dropLine = value; }
        }

        /// <summary>
        /// Size of the marker in units (pixels)
        /// </summary>
        public int Size
        {
            get { return _size; }
            
            set
            {
                // Values below 1, including 0 and negatives, are raised to 1, which stores _size 0
                // and selects the one-pixel drawing.
                if (value < 1)
                    value = 1;

                // Stored one less than assigned, so vertices at x-_h and x+_h span the requested
                // count including the centre pixel. For example, Size 11 gives _size 10 and
                // vertices at x-5 and x+5, an 11-pixel span.
                _size = value - 1;
                // Integer division drops the remainder of an odd _size; for example, _size 7 gives
                // _h 3.
                _h = _size/2;
                
                // Keeps shapes at least 2 pixels across when _size is 0 or 1. For example, Size 2
                // stores _size 1 and _h 0, which is then raised to 1.
                if (_h == 0)
                    _h = 1;
            }
        }
        
        /// <summary>
        /// Whether the marker, if it has an enclosed area, should be filled.
        /// </summary>
        public bool Filled { get; set; }
        
        /// <summary>
        /// The colour of the marker symbol.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// The pen used to draw the marker symbol.
        /// </summary>
        public Pen Pen
        {
            // Creates and caches a pen of the current Color the first time it is read with none
            // set. Later changes to Color do not update that cached pen.
            get { return _pen ?? (_pen = new Pen(Color)); }
            set { _pen = value; }
        }


        /// <summary>
        /// Draws the Marker centered at the PointF position specified with the current settings.
        /// </summary>
        /// <param name="g">GraphicsPath onto which to draw.</param>
        /// <param name="point">the PointF at which the marker is to be centred.</param>
        /// <returns>Bounding box for the drawn object.</returns>
        public Rectangle Draw(Graphics g, PointF point)
        {
            // Infinite or NaN coordinates cannot be mapped to a pixel, so nothing is drawn and an
            // empty rectangle is returned.
            if (float.IsNegativeInfinity(point.X) ||
                float.IsNegativeInfinity(point.Y) ||
                float.IsPositiveInfinity(point.X) ||
                float.IsPositiveInfinity(point.Y) ||
                float.IsNaN(point.X) ||
                float.IsNaN(point.Y))
            {
                return Rectangle.Empty;
            }

            // Adding 0.5 before the int cast rounds non-negative coordinates to the nearest pixel;
            // for example, 3.6 becomes 4 and 3.4 becomes 3.
            return Draw(g, (int)(point.X + 0.5f), (int)(point.Y + 0.5f));
        }

        /// <summary>
        /// Draws the Marker centered at the Point position specified with the current settings.
        /// </summary>
        /// <param name="g">GraphicsPath onto which to draw.</param>
        /// <param name="point">the Point at which the marker is to be centred.</param>
        /// <returns>Bounding box for the drawn object.</returns>
        public Rectangle Draw(Graphics g, Point point)
        {
            return Draw(g, point.X, point.Y);
        }
            
        /// <summary>
        /// Draws the Marker centered at the given (x,y) position with the current markers settings.
        /// </summary>
        /// <param name="g">GraphicsPath onto which to draw.</param>
        /// <param name="x">x position where the marker is to be centered.</param>
        /// <param name="y">y position where the marker is to be centered.</param>
        /// <returns>Bounding box for the drawn object.</returns>
        public Rectangle Draw(Graphics g, int x, int y)
        {
            // The box is centred on (x, y) with side 2*_h; for example, _h 5 at (100, 50) gives
            // (95, 45, 10, 10). Flags and arrow shafts reach up to _size or 2*_h from the centre,
            // so they extend past this box.
            var boundingBox = new Rectangle(x - _h, y - _h, 2 * _h, 2 * _h);

            Pen p;
            // Uses the stored pen directly. When it is null, a new pen of Color is made for this
            // call and not kept, unlike the Pen getter.
            if (_pen != null)
                p = _pen;
            else
                p = new Pen(Color);

            // The brush is created once and then only recoloured, so plain fills always use this
            // call's pen colour.
            if (_b == null)
                _b = new SolidBrush(p.Color);
            else
                _b.Color = p.Color;

            // A _size of zero means a one-pixel marker. Every type except None is drawn as a
            // single dot in Color rather than the pen colour, and the shape switch is skipped.
            if ((_size == 0) && (Type != MarkerType.None))
            {
                _bm.SetPixel(0, 0, Color);
                // The bitmap's top-left corner is placed at (x, y), so the dot falls on the
                // rounded position itself.
                Utils.DrawImageUnscaled(g, _bm, x, y);
                return boundingBox;
            }

            // Each case offsets its vertices from the centre by _h, or by _size for flags.
            // Outline-only types go through Paint, which still fills when Filled is set. The
            // Filled types go through PaintFilled, which always fills.
            switch (Type)
            {
                // Two diagonals running corner to corner of the 2*_h square.
                case MarkerType.DiagonalCross:
                    Utils.DrawLine(g, p, x - _h, y + _h, x + _h, y - _h);
                    Utils.DrawLine(g, p, x + _h, y + _h, x - _h, y - _h);
                    break;
                // A plus sign made of a vertical and a horizontal stroke through the centre.
                case MarkerType.HorizontalCross:
                    Utils.DrawLine(g, p, x, y - _h, x, y + _h);
                    Utils.DrawLine(g, p, x - _h, y, x + _h, y);
                    break;
                // Both crosses combined, giving eight spokes from the centre.
                case MarkerType.Star:
                    Utils.DrawLine(g, p, x - _h, y + _h, x + _h, y - _h);
                    Utils.DrawLine(g, p, x + _h, y + _h, x - _h, y - _h);
                    Utils.DrawLine(g, p, x, y - _h, x, y + _h);
                    Utils.DrawLine(g, p, x - _h, y, x + _h, y);
                    break;
                case MarkerType.Circle:
                    // Circle honours the Filled property, and with it set it draws the same as
                    // CircleFilled.
                    if (Filled)
                    {
                        if (FadeBrush)
                        {
                            // The ellipse is added to a path so that one outline serves both as
                            // the pen stroke and as the gradient brush's shape.
                            var gp = new GraphicsPath();
                            Utils.AddEllipse(g, gp, x - _h, y - _h, _size, _size);
                            Utils.DrawPath(g, p, gp);

                            // The gradient runs from opaque white at the brush centre to the pen
                            // colour at the ellipse edge, giving a faded fill.
                            var pthGrBrush = new PathGradientBrush(gp);
                            pthGrBrush.CenterColor = Color.FromArgb(255, 255, 255, 255);
                            var surroundColors = new[] { p.Color };
                            pthGrBrush.SurroundColors = surroundColors;

                            // The gradient fill is painted after the outline with the same _size
                            // bounds, so it covers the inner part of the stroke.
                            Utils.FillEllipse(g, pthGrBrush, x - _h, y - _h, _size, _size);
                        }
                        else
                            Utils.FillEllipse(g, _b, x - _h, y - _h, _size + 1, _size + 1);
                    }
                    else
                        Utils.DrawEllipse(g, p, x - _h, y - _h, _size, _size);
                    break;
                case MarkerType.CircleFilled:
                    // Drawn the same as a filled Circle, whatever the Filled property holds.
                    if (FadeBrush)
                    {
                        var gp = new GraphicsPath();
                        Utils.AddEllipse(g, gp, x - _h, y - _h, _size, _size);
                        Utils.DrawPath(g, p, gp);

                        var pthGrBrush = new PathGradientBrush(gp);
                        pthGrBrush.CenterColor = Color.FromArgb(255, 255, 255, 255);
                        var surroundColors = new[] { p.Color };
                        pthGrBrush.SurroundColors = surroundColors;

                        Utils.FillEllipse(g, pthGrBrush, x - _h, y - _h, _size, _size);
                    }
                    else
                        Utils.FillEllipse(g, _b, x - _h, y - _h, _size + 1, _size + 1);
                    break;
                case MarkerType.Square:
                    {
                        // Corners are listed clockwise on screen starting at the top-left, and the
                        // polygon is closed back to the first point.
                        var pt1 = new Point(x - _h, y - _h);
                        var pt2 = new Point(x + _h, y - _h);
                        var pt3 = new Point(x + _h, y + _h);
                        var pt4 = new Point(x - _h, y + _h);
                        Point[] p2 = { pt1, pt2, pt3, pt4 };
                        Paint(p2, g, p);
                    }
                    break;
                case MarkerType.SquareFilled:
                    {
                        var pt1 = new Point(x - _h, y - _h);
                        var pt2 = new Point(x + _h, y - _h);
                        var pt3 = new Point(x + _h, y + _h);
                        var pt4 = new Point(x - _h, y + _h);
                        Point[] p2 = { pt1, pt2, pt3, pt4 };
                        PaintFilled(p2, g, p);
                    }
                    break;
                case MarkerType.Diamond:
                    {
                        // Vertices sit at the left, top, right and bottom midpoints of the box,
                        // giving a square turned by 45 degrees.
                        var pt1 = new Point(x - _h, y);
                        var pt2 = new Point(x, y - _h);
                        var pt3 = new Point(x + _h, y);
                        var pt4 = new Point(x, y + _h);
                        Point[] p2 = { pt1, pt2, pt3, pt4 };
                        Paint(p2, g, p);
                    }
                    break;
                case MarkerType.DiamondFilled:
                    {
                        var pt1 = new Point(x - _h, y);
                        var pt2 = new Point(x, y - _h);
                        var pt3 = new Point(x + _h, y);
                        var pt4 = new Point(x, y + _h);
                        Point[] p2 = { pt1, pt2, pt3, pt4 };
                        PaintFilled(p2, g, p);
                    }
                    break;
                case MarkerType.FlagUp:
                    {
                        // The pole's foot is at (x, y). pt2 is the pole top _size above it, pt3
                        // the pennant tip _size to the right, and pt4 the pole point halfway down.
                        // For example, _size 10 gives (x, y-10), (x+10, y-7) and (x, y-5).
                        var pt1 = new Point(x, y);
                        var pt2 = new Point(x, y - _size);
                        var pt3 = new Point(x + _size, y - _size + _size / 3);
                        var pt4 = new Point(x, y - _size / 2);

                        // The pole is a separate line; only the triangle pt2, pt3, pt4 is closed
                        // and possibly filled.
                        Utils.DrawLine(g, p, pt1, pt2);
                        Point[] p2 = { pt2, pt3, pt4 };
                        Paint(p2, g, p);
                    }
                    break;
                case MarkerType.FlagUpFilled:
                    {
                        var pt1 = new Point(x, y);
                        var pt2 = new Point(x, y - _size);
                        var pt3 = new Point(x + _size, y - _size + _size / 3);
                        var pt4 = new Point(x, y - _size / 2);

                        Utils.DrawLine(g, p, pt1, pt2);
                        Point[] p2 = { pt2, pt3, pt4 };
                        PaintFilled(p2, g, p);
                    }
                    break;
                case MarkerType.FlagDown:
                    {
                        // Mirror of FlagUp below the centre; for example, _size 10 gives the pole
                        // end (x, y+10), the tip (x+10, y+7) and (x, y+5).
                        var pt1 = new Point(x, y);
                        var pt2 = new Point(x, y + _size);
                        var pt3 = new Point(x + _size, y + _size - _size / 3);
                        var pt4 = new Point(x, y + _size / 2);

                        Utils.DrawLine(g, p, pt1, pt2);
                        Point[] p2 = { pt2, pt3, pt4 };
                        Paint(p2, g, p);
                    }
                    break;
                case MarkerType.FlagDownFilled:
                    {
                        var pt1 = new Point(x, y);
                        var pt2 = new Point(x, y + _size);
                        var pt3 = new Point(x + _size, y + _size - _size / 3);
                        var pt4 = new Point(x, y + _size / 2);

                        Utils.DrawLine(g, p, pt1, pt2);
                        Point[] p2 = { pt2, pt3, pt4 };
                        PaintFilled(p2, g, p);
                    }
                    break;
                case MarkerType.Pyramid:
                    {
                        // Centred triangle with its base along y+_h and its apex at the top-centre
                        // of the box.
                        var pt1 = new Point(x - _h, y + _h);
                        var pt2 = new Point(x, y - _h);
                        var pt3 = new Point(x + _h, y + _h);
                        Point[] p2 = { pt1, pt2, pt3 };
                        Paint(p2, g, p);
                    }
                    break;
                case MarkerType.PyramidFilled:
                    {
                        var pt1 = new Point(x - _h, y + _h);
                        var pt2 = new Point(x, y - _h);
                        var pt3 = new Point(x + _h, y + _h);
                        Point[] p2 = { pt1, pt2, pt3 };
                        PaintFilled(p2, g, p);
                    }
                    break;
                case MarkerType.UpsidedownPyramid:
                    {
                        // Centred triangle with its base along y-_h and its apex at the
                        // bottom-centre.
                        var pt1 = new Point(x - _h, y - _h);
                        var pt2 = new Point(x, y + _h);
                        var pt3 = new Point(x + _h, y - _h);
                        Point[] p2 = { pt1, pt2, pt3 };
                        Paint(p2, g, p);
                    }
                    break;
                case MarkerType.UpsidedownPyramidFilled:
                    {
                        var pt1 = new Point(x - _h, y - _h);
                        var pt2 = new Point(x, y + _h);
                        var pt3 = new Point(x + _h, y - _h);
                        Point[] p2 = { pt1, pt2, pt3 };
                        PaintFilled(p2, g, p);
                    }
                    break;
                case MarkerType.TriangleDown:
                    {
                        // Unlike UpsidedownPyramid, the apex is the centre itself, so the triangle
                        // lies entirely above (x, y) and points down at it.
                        var pt1 = new Point(x - _h, y - _h);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x + _h, y - _h);
                        Point[] p2 = { pt1, pt2, pt3 };
                        Paint(p2, g, p);
                    }
                    break;
                case MarkerType.TriangleDownFilled:
                    {
                        var pt1 = new Point(x - _h, y - _h);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x + _h, y - _h);
                        Point[] p2 = { pt1, pt2, pt3 };
                        PaintFilled(p2, g, p);
                    }
                    break;
                case MarkerType.TriangleUp:
                    {
                        // The apex is at the centre and the base along y+_h, so the triangle lies
                        // below (x, y) and points up at it.
                        var pt1 = new Point(x - _h, y + _h);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x + _h, y + _h);
                        Point[] p2 = { pt1, pt2, pt3 };
                        Paint(p2, g, p);
                    }
                    break;
                case MarkerType.TriangleUpFilled:
                    {
                        var pt1 = new Point(x - _h, y + _h);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x + _h, y + _h);
                        Point[] p2 = { pt1, pt2, pt3 };
                        PaintFilled(p2, g, p);
                    }
                    break;
                case MarkerType.TriangleLeft:
                    {
                        // The apex is at the centre and the base along x+_h, so the triangle lies
                        // right of (x, y) and points left.
                        var pt1 = new Point(x + _h, y - _h);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x + _h, y + _h);
                        Point[] p2 = { pt1, pt2, pt3 };
                        Paint(p2, g, p);
                    }
                    break;
                case MarkerType.TriangleLeftFilled:
                    {
                        var pt1 = new Point(x + _h, y - _h);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x + _h, y + _h);
                        Point[] p2 = { pt1, pt2, pt3 };
                        PaintFilled(p2, g, p);
                    }
                    break;
                case MarkerType.TriangleRight:
                    {
                        // The apex is at the centre and the base along x-_h, so the triangle lies
                        // left of (x, y) and points right.
                        var pt1 = new Point(x - _h, y - _h);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x - _h, y + _h);
                        Point[] p2 = { pt1, pt2, pt3 };
                        Paint(p2, g, p);
                    }
                    break;
                case MarkerType.TriangleRightFilled:
                    {
                        var pt1 = new Point(x - _h, y - _h);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x - _h, y + _h);
                        Point[] p2 = { pt1, pt2, pt3 };
                        PaintFilled(p2, g, p);
                    }
                    break;
                case MarkerType.ArrowUp:
                    {
                        // The arrowhead tip is at (x, y), with its base _h below and only _h/2 to
                        // each side; the shaft then runs from _h to 2*_h below. For example, _h 5
                        // gives a base from x-2 to x+2 at y+5 and a shaft down to y+10.
                        var pt1 = new Point(x - _h / 2, y + _h);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x + _h / 2, y + _h);
                        Point[] p2 = { pt1, pt2, pt3 };

                        Paint(p2, g, p);
                        Utils.DrawLine(g, p, x, y + _h, x, y + 2 * _h);
                    }
                    break;
                case MarkerType.ArrowUpFilled:
                    {
                        var pt1 = new Point(x - _h / 2, y + _h);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x + _h / 2, y + _h);
                        Point[] p2 ={pt1,pt2,pt3};

                        PaintFilled(p2, g, p);
                        Utils.DrawLine(g, p, x, y + _h, x, y + 2 * _h);
                    }
                    break;
                case MarkerType.ArrowDown:
                    {
                        // Same construction as ArrowUp mirrored above the centre: the tip is at
                        // (x, y), the head base at y-_h, and the shaft runs up to y-2*_h.
                        var pt1 = new Point(x - _h / 2, y - _h);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x + _h / 2, y - _h);
                        Point[] p2 = { pt1, pt2, pt3 };

                        Paint(p2, g, p);
                        Utils.DrawLine(g, p, x, y - _h, x, y - 2 * _h);
                    }
                    break;
                case MarkerType.ArrowDownFilled:
                    {
                        var pt1 = new Point(x - _h / 2, y - _h);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x + _h / 2, y - _h);
                        Point[] p2 = { pt1, pt2, pt3 };

                        PaintFilled(p2, g, p);
                        Utils.DrawLine(g, p, x, y - _h, x, y - 2 * _h);
                    }
                    break;
                case MarkerType.ArrowLeft:
                    {
                        // The tip is at (x, y) pointing left, with the head base at x+_h and
                        // half-width _h/2. The shaft runs right up to x+2*_h.
                        var pt1 = new Point(x + _h, y - _h / 2);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x + _h, y + _h / 2);
                        Point[] p2 = { pt1, pt2, pt3 };

                        Paint(p2, g, p);
                        Utils.DrawLine(g, p, x + _h, y, x + 2 * _h, y);
                    }
                    break;
                case MarkerType.ArrowLeftFilled:
                    {
                        var pt1 = new Point(x + _h, y - _h / 2);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x + _h, y + _h / 2);
                        Point[] p2 = { pt1, pt2, pt3 };

                        PaintFilled(p2, g, p);
                        Utils.DrawLine(g, p, x + _h, y, x + 2 * _h, y);
                    }
                    break;
                case MarkerType.ArrowRight:
                    {
                        // The tip points right, and the head and shaft extend to the left of the
                        // centre up to x-2*_h.
                        var pt1 = new Point(x - _h, y - _h / 2);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x - _h, y + _h / 2);
                        Point[] p2 = { pt1, pt2, pt3 };

                        Paint(p2, g, p);
                        Utils.DrawLine(g, p, x - _h, y, x - 2 * _h, y);
                    }
                    break;
                case MarkerType.ArrowRightFilled:
                    {
                        var pt1 = new Point(x - _h, y - _h / 2);
                        var pt2 = new Point(x, y);
                        var pt3 = new Point(x - _h, y + _h / 2);
                        Point[] p2 = { pt1, pt2, pt3 };

                        PaintFilled(p2, g, p);
                        Utils.DrawLine(g, p, x - _h, y, x - 2 * _h, y);
                    }
                    break;
                case MarkerType.Diabolo:
                    {
                        // The vertices alternate across the diagonals, so the closed path crosses
                        // itself at the centre. This forms two triangles, one above and one below,
                        // meeting tip to tip.
                        var pt1 = new Point(x - _h, y - _h);
                        var pt2 = new Point(x + _h, y + _h);
                        var pt3 = new Point(x - _h, y + _h);
                        var pt4 = new Point(x + _h, y - _h);
                        Point[] p2 = { pt1, pt2, pt3, pt4 };
                        Paint(p2, g, p);
                    }
                    break;
                case MarkerType.DiaboloFilled:
                    {
                        var pt1 = new Point(x - _h, y - _h);
                        var pt2 = new Point(x + _h, y + _h);
                        var pt3 = new Point(x - _h, y + _h);
                        var pt4 = new Point(x + _h, y - _h);
                        Point[] p2 = { pt1, pt2, pt3, pt4 };
                        PaintFilled(p2, g, p);
                    }
                    break;
                case MarkerType.DiaboloSide:
                    {
                        // The same crossing path turned sideways, so the two triangles lie left
                        // and right of the centre.
                        var pt1 = new Point(x + _h, y - _h);
                        var pt2 = new Point(x - _h, y + _h);
                        var pt3 = new Point(x - _h, y - _h);
                        var pt4 = new Point(x + _h, y + _h);
                        Point[] p2 = { pt1, pt2, pt3, pt4 };
                        Paint(p2, g, p);
                    }
                    break;
                case MarkerType.DiaboloSideFilled:
                    {
                        var pt1 = new Point(x + _h, y - _h);
                        var pt2 = new Point(x - _h, y + _h);
                        var pt3 = new Point(x - _h, y - _h);
                        var pt4 = new Point(x + _h, y + _h);
                        Point[] p2 = { pt1, pt2, pt3, pt4 };
                        PaintFilled(p2, g, p);
                    }
                    break;
                // Point, PositioningsCross and None draw nothing here. Point only shows through
                // the one-pixel branch when _size is 0.
                case MarkerType.Point:
                    break;
                case MarkerType.PositioningsCross:
                    break;
                case MarkerType.None:
                    break;
            }
            return boundingBox;
        }


        /// <summary>
        /// Used by the outline-only types. It builds a closed polygon path from pts and strokes it
        /// with p. It fills the path only when Filled is set, using a white-to-pen-colour gradient
        /// if FadeBrush is set and the shared _b otherwise.
        /// </summary>
        private void Paint(Point[] pts, Graphics g, Pen p)
        {
            var path = new GraphicsPath();
            Utils.AddPolygon(g, path, pts);
            Utils.DrawPath(g, p, path);
            // This check lets outline-only types be filled too, so Square with Filled set looks
            // like SquareFilled.
            if (Filled)
            {
                if (FadeBrush)
                {
                    // The gradient brush is built anew on each call because its shape comes from
                    // this path. It fades from opaque white at the centre to p.Color at the
                    // vertices.
                    var pthGrBrush = new PathGradientBrush(path);
                    pthGrBrush.CenterColor = Color.FromArgb(255, 255, 255, 255);
                    var surroundColors = new[] { p.Color };
                    pthGrBrush.SurroundColors = surroundColors;
                    Utils.FillPath(g, pthGrBrush, path);
                }
                else
                    Utils.FillPath(g, _b, path);
            }                
        }

        /// <summary>
        /// Used by the Filled variants; it works like Paint but fills whatever the Filled property
        /// holds.
        /// </summary>
        private void PaintFilled(Point[] pts, Graphics g, Pen p)
        {
            var path = new GraphicsPath();
            Utils.AddPolygon(g, path, pts);
            Utils.DrawPath(g, p, path);
            if (FadeBrush)
            {
                var pthGrBrush = new PathGradientBrush(path);
                pthGrBrush.CenterColor = Color.FromArgb(255, 255, 255, 255);
                var surroundColors = new[] { p.Color };
                pthGrBrush.SurroundColors = surroundColors;
                Utils.FillPath(g, pthGrBrush, path);
            }
            else
                Utils.FillPath(g, _b, path);
        }
    }
}
