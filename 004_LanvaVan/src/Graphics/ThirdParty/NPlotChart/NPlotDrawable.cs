/*
 * Defines concrete annotation drawables: arrow text, a line-through mark, fixed text, a line and
 * 2D text. Each builds one NPlot item and stores it as the InternalDrawable of the generic
 * NPlotDrawable base. Constructors chain up from the simplest overload, so a richer overload first
 * builds the default item and then sets the label, color, font or angle on it. Typed properties
 * read the item back through an as-cast, and each Position setter updates both the stored position
 * and the item's own coordinate.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using NP = LanvaVan.NPlot;
using LanvaVan.Utils;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
    [Serializable]
    public class NPlotArrowText : NPlotDrawable<NP.Drawable>
    {
        /// <summary>
        /// _position holds the caller's value for the Position getter, while the ArrowTextItem
        /// holds its own PointD3D built from X, Y and Z.
        /// </summary>
        XYZPosition _position;
        public NPlotArrowText(string name, XYZPosition position)
            : base(name)
        {
            _position = position;
            // The defaults are no head offset, head size 10, physical length 20 and angle 270; the
            // chained constructors change only the label, colors, font or angle.
            NP.ArrowTextItem drawable = new NP.ArrowTextItem(new NP.PointD3D(position.X, position.Y, position.Z));
            drawable.HeadOffset = 0;
            drawable.HeadSize = 10;
            drawable.PhysicalLength = 20;
            drawable.Angle = 270;
            this.InternalDrawable = drawable;
        }
        public NPlotArrowText(string name, XYZPosition position, string label, Color color)
            : this(name, position)
        {
            this.ArrowTextItem.Text = label;
            this.ArrowTextItem.ArrowColor = color;
            this.ArrowTextItem.TextColor = color;
        }
        /// <summary>
        /// The color for both the arrow and the text comes from the settings' PointColor.
        /// </summary>
        public NPlotArrowText(string name, XYZPosition position, string label, Graphics.Settings.NPlotDatasetSettingsTable settings)
            : this(name, position, label, settings.PointColor)
        {
        }
        public NPlotArrowText(string name, XYZPosition position, string label, Color color, Font font)
            : this(name, position, label, color)
        {
            this.ArrowTextItem.TextFont = font;
        }
        /// <summary>
        /// The given angle replaces the default of 270 after the font has been set.
        /// </summary>
        public NPlotArrowText(string name, XYZPosition position, string label, Color color, Font font, double angle)
            : this(name, position, label, color, font)
        {
            this.ArrowTextItem.Angle = angle;
        }
        public NPlotArrowText(string name, XYZPosition position, string label, Color color, double angle)
            : this(name, position, label, color)
        {
            this.ArrowTextItem.Angle = angle;
        }
        public NP.ArrowTextItem ArrowTextItem
        {
            get
            {
                // The Position setter and the derived constructors depend on InternalDrawable
                // remaining an ArrowTextItem, because this as-cast gives null otherwise.
                return this.InternalDrawable as NP.ArrowTextItem;
            }
        }
        public XYZPosition Position
        {
            get { return _position; }
            set
            {
                _position = value;
                // Setting Position rebuilds the item's To point from all three coordinates of the
                // new value.
                this.ArrowTextItem.To = new NP.PointD3D(value.X, value.Y, value.Z);
            }
        }
    }
    [Serializable]
    public class NPlotLineThrough : NPlotArrowText
    {
        /// <summary>
        /// Starts from the base arrow defaults, then removes the head, sets the head offset to -8,
        /// shortens the length to 16, keeps angle 270 and sets TextVisible to false.
        /// </summary>
        public NPlotLineThrough(string name, XYZPosition position)
            : base(name, position)
        {
            this.ArrowTextItem.HeadSize = 0;
            this.ArrowTextItem.HeadOffset = -8;
            this.ArrowTextItem.PhysicalLength = 16;
            this.ArrowTextItem.Angle = 270;
            this.ArrowTextItem.TextVisible = false;
        }
        /// <summary>
        /// Applies color to the arrow only, through ArrowColor.
        /// </summary>
        public NPlotLineThrough(string name, XYZPosition position, string label, Color color)
            : this(name, position)
        {
            this.ArrowTextItem.ArrowColor = color;
        }
    }
    [Serializable]
    public class NPlotFixedText : NPlotDrawable<NP.Drawable>
    {
        XYPosition _position;
        public NPlotFixedText(string name, XYPosition position, string label)
            : base(name)
        {
            _position = position;
            NP.FixedTextItem drawable = new NP.FixedTextItem(new NP.PointD(position.X, position.Y), label);
            this.InternalDrawable = drawable;
        }
        public NPlotFixedText(string name, XYPosition position, string label, Color color)
            : this(name, position, label)
        {
            this.FixedTextItem.TextColor = color;
        }
        public NPlotFixedText(string name, XYPosition position, string label, Color color, Font font)
            : this(name, position, label, color)
        {
            this.FixedTextItem.TextFont = font;
        }
        public NP.FixedTextItem FixedTextItem
        {
            get
            {
                return this.InternalDrawable as NP.FixedTextItem;
            }
        }
        public XYPosition Position
        {
            get { return _position; }
            set
            {
                _position = value;
                // Setting Position rebuilds the item's Start from the X and Y of the new value.
                this.FixedTextItem.Start = new NP.PointD3D(new NP.PointD(value.X, value.Y));
            }
        }
    }
    [Serializable]
    public class NPlotLine : NPlotDrawable<NP.Drawable>
    {
        public NPlotLine(string name)
            : base(name)
        {
        }
        /// <summary>
        /// The pen takes the base's Color and LineSize as they are at construction, before any
        /// override setter has run.
        /// </summary>
        public NPlotLine(string name, List<double> xValues, List<double> yValues, List<double> zValues)
            : base(name)
        {
            this.InternalDrawable = new NP.LineItem(xValues, yValues, zValues);
            this.LineItem.Pen = new Pen(this.Color, this.LineSize);
        }
        public NPlotLine(string name, List<double> xValues, List<double> yValues)
            : base(name)
        {
            this.InternalDrawable = new NP.LineItem(xValues, yValues);
            this.LineItem.Pen = new Pen(this.Color, this.LineSize);
        }
        /// <summary>
        /// Builds a single two-point segment from the X and Y of the start and end positions.
        /// </summary>
        public NPlotLine(string name, XYPosition positionStart, XYPosition positionEnd)
            : base(name)
        {
            NP.PointD p1 = new NP.PointD(positionStart.X, positionStart.Y);
            NP.PointD p2 = new NP.PointD(positionEnd.X, positionEnd.Y);
            NP.LineItem drawable = new NP.LineItem(p1, p2);
            this.InternalDrawable = drawable;
        }
        protected NP.LineItem LineItem
        {
            get
            {
                return this.InternalDrawable as NP.LineItem;
            }
        }
        private void SetColor(Color color)
        {
            this.LineItem.Pen.Color = color;
        }
        private void SetLineSize(int lineSize)
        {
            this.LineItem.Pen.Width = lineSize;
        }
        /// <summary>
        /// Setting Color stores the value in the base and also recolors the line's pen; LineSize
        /// likewise updates the pen width, so the stored values and the pen stay in step.
        /// </summary>
        public override Color Color
        {
            get
            {
                return base.Color;
            }
            set
            {
                base.Color = value;
                SetColor(value);
            }
        }
        public override int LineSize
        {
            get
            {
                return base.LineSize;
            }
            set
            {
                base.LineSize = value;
                SetLineSize(value);
            }
        }
        /// <summary>
        /// PointSize and PointStyle only pass through to the base and leave the line item
        /// unchanged.
        /// </summary>
        public override int PointSize
        {
            get
            {
                return base.PointSize;
            }
            set
            {
                base.PointSize = value;
            }
        }
        public override PointStyle PointStyle
        {
            get
            {
                return base.PointStyle;
            }
            set
            {
                base.PointStyle = value;
            }
        }
    }
    [Serializable]
    public class NPlotText2D : NPlotDrawable<NP.IDrawable2D>
    {
        /// <summary>
        /// _position holds the caller's value for the Position getter; the TextItem holds its own
        /// point built from X and Y.
        /// </summary>
        XYPosition _position;
        public NPlotText2D(string name, XYPosition position, string label)
            : base(name)
        {
            _position = position;
            NP.TextItem drawable = new NP.TextItem(new NP.PointD(position.X, position.Y), label);
            this.InternalDrawable = drawable;
        }
        public NPlotText2D(string name, XYPosition position, string label, Color color)
            : this(name, position, label)
        {
            this.TextItem.TextColor = color;
        }
        public NPlotText2D(string name, XYPosition position, string label, Color color, Font font)
            : this(name, position, label, color)
        {
            this.TextItem.TextFont = font;
        }
        public NP.TextItem TextItem
        {
            get
            {
                // The Position setter depends on InternalDrawable remaining a TextItem, because
                // this as-cast gives null otherwise.
                return this.InternalDrawable as NP.TextItem;
            }
        }
        public XYPosition Position
        {
            get { return _position; }
            set
            {
                _position = value;
                // Setting Position rebuilds the text's Start from the X and Y of the new value.
                this.TextItem.Start = new NP.PointD3D(new NP.PointD(value.X, value.Y));
            }
        }
    }
}
