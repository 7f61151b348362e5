/*
 * Draws an annotation arrow whose head points at a world position, with a text label at its tail,
 * on a 2D plot or a 3D projected view. Both Draw overloads follow the same path. They map the
 * target to pixels and normalise the stored angle to [0, 360). They step the tip back by the head
 * offset and draw the shaft and a filled triangular head. They then place the label so that the
 * tail point lies on the label rectangle's edge. Each Draw resets a shared pixel bounding box,
 * widens it through AdjustBoundingBox and returns it.
 */
namespace LanvaVan.NPlot
{
    using System;
    using System.Drawing;

    using LanvaVan.NPlot.P3D;
    using LanvaVan.NPlot.P3D.Transform3D;

    /// <summary>
    /// Summary description for ArrowTextItem.
    /// </summary>
    [Serializable]
    public class ArrowTextItem : Drawable
    {
        #region File Private Members

        private bool _textVisible;
        /// <summary>
        /// Holds the negation of the public Angle, so stored values are often negative. Every
        /// constructor and the Angle property flip the sign, and Draw normalises the value before
        /// use.
        /// </summary>
        private double _angle; // angle from horizontal (0 to 360 anticlockwise)
        private float _physicalLength; // length of the arrow in physical units
        /// <summary>
        /// World position the arrow head points at. The 2D Draw reads only X and Y, and the 3D Draw
        /// skips drawing when any coordinate is NaN.
        /// </summary>
        private PointD3D _to;
        private float _headSize;
        /// <summary>
        /// This is the full spread, and each edge of the head sits half of it to either side of the
        /// shaft, so the default 40 gives ±20°.
        /// </summary>
        private float _headAngle; // angle of arrow head spread
        /// <summary>
        /// Only the 2D Draw reads this flag, to mirror the angle when an axis is reversed.
        /// </summary>
        private bool _autoAdjustAngle;
        private const double DegreesToRadians = Math.PI / 180.0;

        /// <summary>
        /// Pixel extents of everything drawn in the current Draw call. Each Draw resets them and
        /// AdjustBoundingBox widens them.
        /// </summary>
        private double _minX;
        private double _maxX;
        private double _minY;
        private double _maxY;

        /// <summary>
        /// Pixels between the world point and the arrow tip, measured along the shaft toward the
        /// tail.
        /// </summary>
        private int _headOffset;
        private bool _alwaysShowLabel;
        private bool _showLabelBorder;

        /// <summary>
        /// Every constructor runs this first, directly or through chaining. The stored angle -45
        /// reads back as Angle 45, which puts the tail up and to the right of the head.
        /// </summary>
        private void Init()
        {
            this._angle = -45;
            this._physicalLength = 40;
            this._headSize = 10;
            this._headAngle = 40;
            this._textVisible = true;
            this._headOffset = 2;
            this._alwaysShowLabel = false;
            this._showLabelBorder = false;
            this._autoAdjustAngle = true;
        }
        #endregion
        /// <summary>
        /// Pixel gap kept between a clamped label and the clip edges when AlwaysShowLabel is set.
        /// </summary>
        private readonly float borderMargin = 10.0f;
        private Brush _arrowBrush = new SolidBrush(Color.Black);
        private readonly Pen _pen = new Pen(Color.Black);
        /// <summary>
        /// Used by the 3D Draw for projected copies. Its colour comes from the arrow colour through
        /// GetProjectionColor, and ArrowColor refreshes it.
        /// </summary>
        private readonly Pen _projectionPen = new Pen(BaseSequencePlot3D.GetProjectionColor(Color.Black));
        private Brush _projectionBrush = new SolidBrush(BaseSequencePlot3D.GetProjectionColor(Color.Black));
        #region Construction

        /// <summary>
        /// Construct the drawable.
        /// </summary>
        /// <param name="position">Position in the plot area.</param>
        public ArrowTextItem(PointD position)
        {
            this.Init();

            // The point is lifted to 3D so that both Draw overloads share one field.
            this._to = position.ToPointD3D();
        }

        /// <summary>
        /// Construct the drawable.
        /// </summary>
        /// <param name="position">Position in plot area.</param>
        /// <param name="angle">Angle from horizontal, measured in degrees.</param>
        public ArrowTextItem(PointD position, double angle)
            : this(position)
        {
            // The sign is flipped to match the stored convention. Angle reads it back as the value
            // passed here.
            this._angle = -angle;
        }

        /// <summary>
        /// Construct the drawable.
        /// </summary>
        /// <param name="position">Position in the plot area.</param>
        /// <param name="angle">Angle from the horizontal measured in degrees.</param>
        /// <param name="text">Arrow text.</param>
        public ArrowTextItem(PointD position, double angle, string text)
            : this(position, angle)
        {
            this.Text = text;
        }

        public ArrowTextItem(PointD3D position)
        {
            this.Init();
            this._to = position;
        }

        public ArrowTextItem(PointD3D position, double angle)
        {
            this.Init();
            this._to = position;
            this._angle = -angle;
        }

        public ArrowTextItem(PointD3D position, double angle, string text)
        {
            this.Init();
            this._to = position;
            this._angle = -angle;
            this.Text = text;
        }

        #endregion

        #region Public Methods

        public bool TextVisible
        {
            get { return _textVisible; }
            set { _textVisible = value; }
        }

        /// <summary>
        /// Angle from horizontal in degrees.
        /// </summary>
        public double Angle
        {
            get
            {
                return -this._angle;
            }
            set
            {
                // The early return means OnSettingChanged fires only on a real change. The other
                // property setters raise no notification.
                if (this._angle == -value)
                {
                    return;
                }
                this._angle = -value;
                this.OnSettingChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Length of arrow in physical units.
        /// </summary>
        public float PhysicalLength
        {
            get
            {
                return this._physicalLength;
            }
            set
            {
                this._physicalLength = value;
            }
        }

        /// <summary>
        /// Position of head of arrow in world units.
        /// </summary>
        public PointD3D To
        {
            get
            {
                return this._to;
            }
            set
            {
                this._to = value;
            }
        }

        /// <summary>
        /// Size of head of arrow in physical units.
        /// </summary>
        public float HeadSize
        {
            get
            {
                return this._headSize;
            }
            set
            {
                this._headSize = value;
            }
        }

        /// <summary>
        /// Angle subtended at head from edges of head in physical units.
        /// </summary>
        public float HeadAngle
        {
            get
            {
                return this._headAngle;
            }
            set
            {
                this._headAngle = value;
            }
        }

        public bool AutoAdjustAngle
        {
            get
            {
                return this._autoAdjustAngle;
            }
            set
            {
                this._autoAdjustAngle = value;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Folds the point into the min/max extents and rebuilds _boundingBox from them, truncated
        /// to whole pixels. Draw must reset the extents first, or points from an earlier call would
        /// stay in the box.
        /// </summary>
        private void AdjustBoundingBox(Point newPoint)
        {
            if (newPoint.X < this._minX)
            {
                this._minX = newPoint.X;
            }

            if (newPoint.Y < this._minY)
            {
                this._minY = newPoint.Y;
            }

            if (newPoint.X > this._maxX)
            {
                this._maxX = newPoint.X;
            }

            if (newPoint.Y > this._maxY)
            {
                this._maxY = newPoint.Y;
            }

            this._boundingBox = new Rectangle((int)this._minX, (int)this._minY, (int)(this._maxX - this._minX), (int)(this._maxY - this._minY));
        }

        public override Rectangle Draw(Graphics g, PhysicalAxis xAxis, PhysicalAxis yAxis)
        {
            // initial bounding box
            this._minX = double.MaxValue;
            // Each Draw starts the extents afresh. The minimum starts at the largest double so
            // that the first AdjustBoundingBox call lowers it, and the maximum starts at zero.
            this._maxX = 0;

            this._minY = double.MaxValue;
            this._maxY = 0;

            // Callers get this empty box back whenever nothing is drawn.
            this._boundingBox = new Rectangle(0, 0, 0, 0);

            // For these axis types the test uses the magnitude of X, so a negative X is judged by
            // its absolute value against the world range. A head outside the range is not drawn.
            if (xAxis.Axis is LogAbsAxis || xAxis.Axis is SquareRootAxis)
            {
                if (Math.Abs(this.To.X) > xAxis.Axis.WorldMax || Math.Abs(this.To.X) < xAxis.Axis.WorldMin)
                {
                    return this._boundingBox;
                    // then the end point is not within the visible bounds, so don't draw.				
                }
            }
            else if (this.To.X > xAxis.Axis.WorldMax || this.To.X < xAxis.Axis.WorldMin)
            {
                return this._boundingBox;
                // then the end point is not within the visible bounds, so don't draw.				
            }


            if (yAxis.Axis is LogAbsAxis || yAxis.Axis is SquareRootAxis)
            {
                if (Math.Abs(this.To.Y) > yAxis.Axis.WorldMax || Math.Abs(this.To.Y) < yAxis.Axis.WorldMin)
                {
                    return this._boundingBox;
                    // then the end point is not within the visible bounds, so don't draw.				
                }
            }
            else if (this.To.Y > yAxis.Axis.WorldMax || this.To.Y < yAxis.Axis.WorldMin)
            {
                return this._boundingBox;
                // then the end point is not within the visible bounds, so don't draw.				
            }

            // reversed axes => invert angle of arrow
            double angle = this._angle;
            // A reversed y axis negates the angle, and a reversed x axis maps it to 180 minus
            // itself. For example, -45 becomes 225 when x is reversed.
            if (this.AutoAdjustAngle)
            {
                if (yAxis.Axis.Reversed)
                {
                    angle = -angle;
                }
                if (xAxis.Axis.Reversed)
                {
                    angle = -(angle - 90.0) + 90.0;
                }
            }

            // C# % keeps the dividend's sign, so negative angles are first shifted by whole turns.
            // For -45 the factor is 2, giving 675 and then 315 after % 360. For -400 the factor is
            // 3, giving 680 and then 320.
            if (angle < 0.0)
            {
                int factor = -(int)(angle / 360.0) + 2;
                angle = angle + (360.0 * factor);
            }

            double angleMod = angle % 360.0;

            // transform end point to physical
            Point to = new Point((int)xAxis.WorldToPhysical(this._to.X, false).X, (int)yAxis.WorldToPhysical(this._to.Y, false).Y);

            // cache cos and sin of angle.
            float cosAngle = (float)Math.Cos(angleMod * DegreesToRadians);
            float sinAngle = (float)Math.Sin(angleMod * DegreesToRadians);

            // offset to at beginning of line.
            to.X = to.X + (int)(cosAngle * this._headOffset);
            // The tip moves toward the tail by _headOffset pixels. At 315° with offset 2, each
            // component is about 1.41, which truncates to 1 for X and -1 for Y.
            to.Y = to.Y + (int)(sinAngle * this._headOffset);

            // x and y components of arrow length.
            float xlength = this._physicalLength * cosAngle;
            float ylength = this._physicalLength * sinAngle;
            // Tail point: with length 40 at 315°, it sits about 28 pixels right of and 28 pixels
            // above the tip.
            Point from = new Point((int)(to.X + xlength), (int)(to.Y + ylength));

            // check whether in bounds.
            if (!this.IsOnSurface(g.ClipBounds, to))
            {
                // return an empty bounding box.
                return this._boundingBox;
            }

            // draw line.
            Utils.DrawLine(g, this._pen, to, from);
            AdjustBoundingBox(to);
            AdjustBoundingBox(from);

            // draw arrow head.
            Point[] ptary = new Point[3];
            // The head is a triangle with its apex at the tip. Its two other corners lie HeadSize
            // pixels away at angleMod minus and plus half of HeadAngle, both back along the shaft.
            ptary[0] = to;
            xlength = this._headSize * (float)Math.Cos((angleMod - (this._headAngle / 2)) * DegreesToRadians);
            ylength = this._headSize * (float)Math.Sin((angleMod - (this._headAngle / 2)) * DegreesToRadians);
            ptary[1] = new Point((int)(to.X + xlength), (int)(to.Y + ylength));
            float xlength2 = this._headSize * (float)Math.Cos((angleMod + (this._headAngle / 2)) * DegreesToRadians);
            float ylength2 = this._headSize * (float)Math.Sin((angleMod + (this._headAngle / 2)) * DegreesToRadians);
            ptary[2] = new Point((int)(to.X + xlength2), (int)(to.Y + ylength2));

            //draw the arrow head
            g.FillPolygon(this._arrowBrush, ptary);
            AdjustBoundingBox(ptary[1]);
            AdjustBoundingBox(ptary[2]);

            #region --- compute the offset of the text ---

            // measure the text.
            SizeF size = g.MeasureString(this.Text, this.TextFont);
            // Half sizes are measured from the label's centre. Their sum is a quarter of the
            // label's perimeter, the distance walked per 90 degrees of angle.
            SizeF size2 = new SizeF(size.Width / 2, size.Height / 2);

            // length of perimeter.
            float peri = size2.Width + size2.Height;

            // j picks the quarter turn, and norm is the distance walked along the label's edges
            // within it. The tail's contact point therefore moves around the rectangle as the
            // arrow turns.
            float normAngle = (float)angleMod / 90.0f;
            int j = (int)normAngle;
            float norm = (normAngle - j) * peri;

            // now compute the draw offset.
            PointF dxy = PointF.Empty;
            // Example: angleMod 315 with a 60 by 20 label gives size2 of 30 by 10, peri 40, j 3
            // and norm 20. Case 3 takes its else branch, so dxy is (-20, -10). The label's
            // top-left then lands at (from.X - 10, from.Y - 20), so its bottom edge passes through
            // the tail, 10 pixels in from the left.
            switch (j)
            {
                // At angle 0, norm is 0 and dxy is (-size2.Width, 0). This puts the label's left
                // edge on the tail, vertically centred.
                case 0:
                    if (norm > size2.Height)
                    {
                        // along right to top.
                        norm -= size2.Height;
                        dxy = new PointF(-size2.Width + norm, size2.Height);
                    }
                    else
                    {
                        // along bottom to right.
                        dxy = new PointF(-size2.Width, -norm);
                    }
                    break;
                case 1:
                    if (norm > size2.Width)
                    {
                        // along top to left.
                        norm -= size2.Width;
                        dxy = new PointF(size2.Width, size2.Height - norm);
                    }
                    else
                    {
                        // along right to top.
                        dxy = new PointF(norm, size2.Height);
                    }
                    break;
                case 2:
                    if (norm > size2.Height)
                    {
                        // along left to bottom.
                        norm -= size2.Height;
                        dxy = new PointF(size2.Width - norm, -size2.Height);
                    }
                    else
                    {
                        // along top to left.
                        dxy = new PointF(size2.Width, -norm);
                    }
                    break;
                case 3:
                    if (norm > size2.Width)
                    {
                        // along bottom to right.
                        norm -= size2.Width;
                        dxy = new PointF(-size2.Width, -size2.Height + norm);
                    }
                    else
                    {
                        // along left to bottom.
                        dxy = new PointF(-norm, -size2.Height);
                    }
                    break;
                default:
                    // angleMod is below 360 after the % step, so j normally stays within the four
                    // cases above.
                    throw new NPlotException("Programmer error.");
            }

            #endregion

            // draw text.
            int textX = (int)(from.X - size2.Width - dxy.X);
            int textY = (int)(from.Y - size2.Height + dxy.Y);

            // Keeps the label inside the clip rectangle with borderMargin pixels to spare. Because
            // each axis uses else-if, the left and top corrections win over the right and bottom
            // ones.
            if (this.AlwaysShowLabel)
            {
                RectangleF bounds = g.ClipBounds;
                if (textX - this.borderMargin < bounds.X)
                {
                    textX = (int)(bounds.X + this.borderMargin);
                }
                else if ((textX + size.Width + dxy.X + this.borderMargin) > bounds.X + bounds.Width)
                {
                    textX = (int)(bounds.X + bounds.Width - size.Width - this.borderMargin);
                }

                if (textY - this.borderMargin < bounds.Y)
                {
                    textY = (int)(bounds.Y + this.borderMargin);
                }
                else if ((textY + size.Height + dxy.Y + this.borderMargin) > bounds.Y + bounds.Height)
                {
                    textY = (int)(bounds.Y + bounds.Height - size.Height - this.borderMargin);
                }
            }

            // The outline is drawn after the white fill and before the text, so the text sits on
            // top. It is one pixel wider and taller than the fill.
            if (this.ShowLabelBorder)
            {
                g.FillRectangle(new SolidBrush(Color.White), textX, textY, size.Width + 1, size.Height);
                g.DrawRectangle(new Pen(Color.Black, 1), textX, textY, size.Width + 2, size.Height + 1);
            }

            if (this.TextVisible)
            {
                Utils.DrawString(g, this.Text, this.TextFont, this.TextBrush, textX, textY);
                // Both label corners go into the box, padded by the same 2 and 1 pixels as the
                // border outline.
                AdjustBoundingBox(new Point(textX, textY));
                AdjustBoundingBox(new Point(textX + (int)size.Width + 2, textY + (int)size.Height + 1));
            }

            return this._boundingBox;
        }

        /// <summary>
        /// Only the 2D Draw calls this, with the arrow tip. The tail and label may still reach past
        /// the clip rectangle. Edges count as inside.
        /// </summary>
        private bool IsOnSurface(RectangleF bounds, Point point)
        {
            if (point.X < bounds.X || point.X > bounds.X + bounds.Width)
            {
                return false;
            }

            if (point.Y < bounds.Y || point.Y > bounds.Y + bounds.Height)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region ITransformType Drawable implementation

        /// <summary>
        /// Uses the same geometry as the 2D Draw, with these differences. The head is mapped
        /// through the 3D transformation, and projections use the faded pen and brush. NaN
        /// coordinates, rather than axis ranges, suppress drawing. There is no clip test and no
        /// reversal mirroring, and the label is drawn without clamping only when axisProjectionType
        /// is None.
        /// </summary>
        public override Rectangle Draw(Graphics g, ITransform3D transformation, AxisProjectionType axisProjectionType, int projectionAlphaValue)
        {
            // initial bounding box
            Pen pen = this._pen;
            Brush arrowBrush = this._arrowBrush;
            if (axisProjectionType != AxisProjectionType.None)
            {
                pen = this._projectionPen;
                arrowBrush = this._projectionBrush;
            }

            this._minX = double.MaxValue;
            this._maxX = 0;

            this._minY = double.MaxValue;
            this._maxY = 0;

            this._boundingBox = Rectangle.Empty;

            // A point with any NaN coordinate cannot be placed, so an empty box is returned.
            if (double.IsNaN(this._to.X) || double.IsNaN(this._to.Y) || double.IsNaN(this._to.Z))
            {
                return this._boundingBox;
            }

            double angle = this._angle;

            // Same whole-turn normalisation as the 2D Draw. For example, -45 becomes 315.
            if (angle < 0.0)
            {
                int factor = -(int)(angle / 360.0) + 2;
                angle = angle + (360.0 * factor);
            }

            double angleMod = angle % 360.0;

            // transform end point to physical
            Point to = transformation.WorldToPhysical2D(this._to, axisProjectionType);

            // cache cos and sin of angle.
            float cosAngle = (float)Math.Cos(angleMod * DegreesToRadians);
            float sinAngle = (float)Math.Sin(angleMod * DegreesToRadians);

            // offset to at beginning of line.
            to.X = to.X + (int)(cosAngle * this._headOffset);
            to.Y = to.Y + (int)(sinAngle * this._headOffset);

            // x and y components of arrow length.
            float xlength = this._physicalLength * cosAngle;
            float ylength = this._physicalLength * sinAngle;
            Point from = new Point((int)(to.X + xlength), (int)(to.Y + ylength));

            // draw line.
            g.DrawLine(pen, to, from);
            AdjustBoundingBox(to);
            AdjustBoundingBox(from);

            // draw arrow head.
            Point[] ptary = new Point[3];
            ptary[0] = to;
            xlength = this._headSize * (float)Math.Cos((angleMod - (this._headAngle / 2)) * DegreesToRadians);
            ylength = this._headSize * (float)Math.Sin((angleMod - (this._headAngle / 2)) * DegreesToRadians);
            ptary[1] = new Point((int)(to.X + xlength), (int)(to.Y + ylength));
            float xlength2 = this._headSize * (float)Math.Cos((angleMod + (this._headAngle / 2)) * DegreesToRadians);
            float ylength2 = this._headSize * (float)Math.Sin((angleMod + (this._headAngle / 2)) * DegreesToRadians);
            ptary[2] = new Point((int)(to.X + xlength2), (int)(to.Y + ylength2));

            g.FillPolygon(arrowBrush, ptary);
            AdjustBoundingBox(ptary[1]);
            AdjustBoundingBox(ptary[2]);

            #region --- compute the offset of the text ---

            // measure the text.
            SizeF size = g.MeasureString(this.Text, this.TextFont);
            SizeF size2 = new SizeF(size.Width / 2, size.Height / 2);

            // length of perimeter.
            float peri = size2.Width + size2.Height;

            // normalize angle, and work out the amount it subtends the
            // perimeter in different directions.
            float normAngle = (float)angleMod / 90.0f;

            // Which quarter.
            int j = (int)normAngle;

            // distance along the perimeter.
            float norm = (normAngle - j) * peri;

            // now compute the draw offset.
            PointF dxy = new PointF(0.0f, 0.0f);
            switch (j)
            {
                case 0:
                    {
                        if (norm > size2.Height)
                        {
                            // along right to top.
                            norm -= size2.Height;
                            dxy = new PointF(-size2.Width + norm, size2.Height);
                        }
                        else
                        {
                            // along bottom to right.
                            dxy = new PointF(-size2.Width, -norm);
                        }
                    }
                    break;
                case 1:
                    {
                        if (norm > size2.Width)
                        {
                            // along top to left.
                            norm -= size2.Width;
                            dxy = new PointF(size2.Width, size2.Height - norm);
                        }
                        else
                        {
                            // along right to top.
                            dxy = new PointF(norm, size2.Height);
                        }
                    }
                    break;
                case 2:
                    {
                        if (norm > size2.Height)
                        {
                            // along left to bottom.
                            norm -= size2.Height;
                            dxy = new PointF(size2.Width - norm, -size2.Height);
                        }
                        else
                        {
                            // along top to left.
                            dxy = new PointF(size2.Width, -norm);
                        }
                    }
                    break;
                case 3:
                    {
                        if (norm > size2.Width)
                        {
                            // along bottom to right.
                            norm -= size2.Width;
                            dxy = new PointF(-size2.Width, -size2.Height + norm);
                        }
                        else
                        {
                            // along left to bottom.
                            dxy = new PointF(-norm, -size2.Height);
                        }
                    }
                    break;
                default:
                    throw new NPlotException("Programmer error.");
            }

            #endregion

            // draw text.
            if ((axisProjectionType == AxisProjectionType.None))
            {
                // Projected copies show only the shaft and head, while the label stays with the
                // unprojected arrow.
                int textX = (int)(from.X - size2.Width - dxy.X);
                int textY = (int)(from.Y - size2.Height + dxy.Y);

                if (this.ShowLabelBorder)
                {
                    g.FillRectangle(new SolidBrush(Color.White), textX, textY, size.Width + 1, size.Height);
                    g.DrawRectangle(new Pen(Color.Black, 1), textX, textY, size.Width + 2, size.Height + 1);
                }

                if (this.TextVisible)
                {
                    g.DrawString(this.Text, this.TextFont, this.TextBrush, textX, textY);
                    AdjustBoundingBox(new Point(textX, textY));
                    AdjustBoundingBox(new Point(textX + (int)size.Width + 2, textY + (int)size.Height + 1));
                }
            }

            return this._boundingBox;
        }

        #endregion

        /// <summary>
        /// Setting updates the shaft pen and replaces the head brush. It also derives the
        /// projection pen and brush from the same colour through GetProjectionColor. Reading
        /// returns the shaft pen's colour.
        /// </summary>
        public Color ArrowColor
        {
            get
            {
                return this._pen.Color;
            }
            set
            {
                this._pen.Color = value;
                this._projectionPen.Color = BaseSequencePlot3D.GetProjectionColor(value);
                this._arrowBrush = new SolidBrush(value);
                this._projectionBrush = new SolidBrush(this._projectionPen.Color);
            }
        }

        /// <summary>
        /// Offset from end point in physical units.
        /// </summary>
        public int HeadOffset
        {
            get
            {
                return this._headOffset;
            }
            set
            {
                this._headOffset = value;
            }
        }

        /// <summary>
        /// Set to true if you always want the label to be visible.
        /// </summary>
        public bool AlwaysShowLabel
        {
            get
            {
                return this._alwaysShowLabel;
            }
            set
            {
                this._alwaysShowLabel = value;
            }
        }

        public bool ShowLabelBorder
        {
            get
            {
                return this._showLabelBorder;
            }
            set
            {
                this._showLabelBorder = value;
            }
        }

        /// <summary>
        /// Angle is passed as the public value, which the constructor negates back, so the copy
        /// stores the same internal angle.
        /// </summary>
        public ArrowTextItem Clone()
        {
            var cloneObject = new ArrowTextItem(this.To, this.Angle, this.Text)
                {
                    ShowLabelBorder = this.ShowLabelBorder,
                    AlwaysShowLabel = this.AlwaysShowLabel,
                    AutoAdjustAngle = this.AutoAdjustAngle,
                    TextFont = this.TextFont,
                    HeadOffset = this.HeadOffset,
                    HeadAngle = this.HeadAngle,
                    HeadSize = this.HeadSize,
                    TextBrush = this.TextBrush,
                    PhysicalLength = this.PhysicalLength,
                    ContextMenuStrip = this.ContextMenuStrip,
                    ContextMenu = this.ContextMenu,
                };

            return cloneObject;
        }
    }
}
