/*
 * Wraps one result point as an NPlot drawable. Depending on its PointAppearance, it builds either
 * an arrow-and-text item or a marker item at the point's X, Y and Z and keeps it as
 * InternalDrawable. The appearance is fixed at construction, so SetColor and SetPosition can cast
 * InternalDrawable to the type Create built for that same appearance. Setting Color or Position
 * updates the existing drawable in place, while setting PointStyle builds a new drawable from the
 * current colour, size, style and label. Any appearance outside the six handled cases throws.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.NPlot;
using LanvaVan.Utils;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
    [Serializable()]
    public class NPlotPoint : NPlotDrawable<NPlot.Drawable>
    {
        private readonly PointAppearance _pointAppearance;
        private XYZPosition _position;
        private string _label = string.Empty;

        /// <summary>
        /// The appearance must be stored before Create, which switches on it. The drawable picks up
        /// whatever Color, PointStyle and PointSize the base holds at this moment.
        /// </summary>
        public NPlotPoint(string name, ResultPoint plotPoint) : base(name)
        {
            _position = plotPoint.Point;
            _pointAppearance = plotPoint.Appearance;
            _label = plotPoint.Label;
            Create(_label);
        }

        private void Create(string label)
        {
            switch (_pointAppearance)
            {
                // ArrowUpText and ArrowDownText differ only in Angle, 270 versus 90; both use head
                // size 10, physical length 20 and the point colour for arrow and text.
                case PointAppearance.ArrowUpText:
                    var arrowMarker = new ArrowTextItem(new PointD3D(_position.X, _position.Y, _position.Z))
                    {
                        HeadOffset = 0,
                        HeadSize = 10,
                        PhysicalLength = 20,
                        Angle = 270d,
                        ArrowColor = Color,
                        TextColor = Color
                    };
                    InternalDrawable = arrowMarker;
                    break;
                case PointAppearance.ArrowDownText:
                    arrowMarker = new ArrowTextItem(new PointD3D(_position.X, _position.Y, _position.Z))
                    {
                        HeadOffset = 0,
                        HeadSize = 10,
                        PhysicalLength = 20,
                        Angle = 90d,
                        ArrowColor = Color,
                        TextColor = Color
                    };
                    InternalDrawable = arrowMarker;
                    break;
                // The two line-through forms draw no head over a length of 16 with HeadOffset -8
                // and differ only in TextVisible. They set no TextColor here, but SetColor later
                // gives their text the point colour too.
                case PointAppearance.LineThroughText:
                    arrowMarker = new ArrowTextItem(new PointD3D(_position.X, _position.Y, _position.Z))
                    {
                        Angle = 270d,
                        ArrowColor = Color,
                        HeadSize = 0,
                        HeadOffset = -8,
                        PhysicalLength = 16,
                        TextVisible = true
                    };
                    InternalDrawable = arrowMarker;
                    break;
                case PointAppearance.LineThrough:
                    arrowMarker = new ArrowTextItem(new PointD3D(_position.X, _position.Y, _position.Z))
                    {
                        Angle = 270d,
                        ArrowColor = Color,
                        HeadSize = 0,
                        HeadOffset = -8,
                        PhysicalLength = 16,
                        TextVisible = false
                    };
                    InternalDrawable = arrowMarker;
                    break;
                // Same geometry as ArrowUpText, but the label is always shown, with a border.
                case PointAppearance.ArrowTextVisibleText:
                    arrowMarker = new ArrowTextItem(new PointD3D(_position.X, _position.Y, _position.Z))
                    {
                        HeadOffset = 0,
                        HeadSize = 10,
                        PhysicalLength = 20,
                        Angle = 270d,
                        ArrowColor = Color,
                        TextColor = Color,
                        AlwaysShowLabel=true,
                        ShowLabelBorder=true
                    };
                    InternalDrawable = arrowMarker;
                    break;
                case PointAppearance.Marker:
                    // PointSize and PointStyle are read only here, so a later change to either
                    // reaches the marker only when Create runs again, as the PointStyle setter
                    // does.
                    var marker = new MarkerItem(new Marker(PointStyleConvert.ToNPlotPointStyle(PointStyle)), new PointD3D(_position.X, _position.Y, _position.Z), Color, PointSize);
                    InternalDrawable = marker;
                    break;
                default:
                    throw new Exception("Appearance type not supported");

            }
            // Every build takes its text from the Label property.
            InternalDrawable.Text = Label;
        }

        /// <summary>
        /// For every arrow form, both the arrow colour and the text colour follow the point colour.
        /// </summary>
        private void SetColor(Color pointColor)
        {
            switch (_pointAppearance)
            {
                case PointAppearance.ArrowUpText:
                case PointAppearance.ArrowDownText:
                case PointAppearance.LineThroughText:
                case PointAppearance.LineThrough:
                case PointAppearance.ArrowTextVisibleText:
                    var arrowMarker = (ArrowTextItem)InternalDrawable;
                    arrowMarker.ArrowColor = pointColor;
                    arrowMarker.TextColor = pointColor;
                    break;
                case PointAppearance.Marker:
                    var marker = (MarkerItem)InternalDrawable;
                    marker.Color = pointColor;
                    break;
                default:
                    throw new Exception("Appearance type not supported");
            }
        }

        // ReSharper disable UnusedParameter.Local
        private void SetPointSize(int pointSize)
        {

        }

        private void SetLineSize(int lineSize)
        {

        }

        // ReSharper restore UnusedParameter.Local


        public PointAppearance PointAppearance
        {
            get { return _pointAppearance; }
        }

        /// <summary>
        /// Setting Label only stores it; the drawable's Text changes at the next Create.
        /// </summary>
        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        private void SetPosition(XYZPosition position)
        {
            // The arrow forms move the arrow's To point and the marker moves its Position, both
            // from X, Y and Z.
            switch (PointAppearance)
            {
                case PointAppearance.ArrowUpText:
                case PointAppearance.ArrowDownText:
                case PointAppearance.LineThroughText:
                case PointAppearance.LineThrough:
                case PointAppearance.ArrowTextVisibleText:
                    var arrowText = (ArrowTextItem)InternalDrawable;
                    arrowText.To = new PointD3D(position.X, position.Y, position.Z);
                    break;

                case PointAppearance.Marker:
                    var marker = (MarkerItem)InternalDrawable;
                    marker.Position = new PointD3D(position.X, position.Y, position.Z);
                    break;
                default:
                    throw new Exception("Appearance type not supported");
            }
        }


        public XYZPosition Position
        {
            get { return _position; }
            set
            {
                // The existing drawable is moved rather than rebuilt, so its other settings are
                // kept.
                _position = value;
                SetPosition(value);
            }
        }

        public override Color Color
        {
            get
            {
                return base.Color;
            }
            set
            {
                // The base stores the colour first, so a later rebuild through Create uses it as
                // well.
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

        public override int PointSize
        {
            get
            {
                return base.PointSize;
            }
            set
            {
                base.PointSize = value;
                SetPointSize(value);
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
                // A new drawable is built from the base's current colour, size and style and from
                // the stored label, because the style is passed to the MarkerItem only when Create
                // builds it. For the arrow forms the rebuild just refreshes those values.
                base.PointStyle = value;
                Create(Label);
            }
        }
    }
}
