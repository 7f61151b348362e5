// Stand-in for the Infralution VirtualTree grid control: the cell/row drawing styles
// (Infralution.Controls.Style and StyleDelta), written from what the callers use.
using System.Drawing;

namespace Infralution.Controls
{
    /// <summary>
    /// The changes a derived style makes to its parent; what is left unset comes from the parent.
    /// </summary>
    public class StyleDelta
    {
        public Color? BackColor { get; set; }
        public Color? ForeColor { get; set; }
        public Font Font { get; set; }
        public int? AlphaBlend { get; set; }
    }

    /// <summary>
    /// Colours and font for drawing a row or cell. A style made from a parent and a delta reads
    /// every value the delta leaves unset from the parent, so later changes to the parent show.
    /// </summary>
    public class Style
    {
        private readonly Style _parent;
        private readonly StyleDelta _own;

        public Style()
        {
            _own = new StyleDelta();
        }

        public Style(Style parent, StyleDelta delta)
        {
            _parent = parent;
            _own = new StyleDelta
            {
                BackColor = delta?.BackColor,
                ForeColor = delta?.ForeColor,
                Font = delta?.Font,
                AlphaBlend = delta?.AlphaBlend
            };
        }

        public Color BackColor
        {
            get { return _own.BackColor ?? (_parent != null ? _parent.BackColor : SystemColors.Window); }
            set { _own.BackColor = value; }
        }

        public Color ForeColor
        {
            get { return _own.ForeColor ?? (_parent != null ? _parent.ForeColor : SystemColors.WindowText); }
            set { _own.ForeColor = value; }
        }

        public Font Font
        {
            get { return _own.Font ?? (_parent != null ? _parent.Font : System.Windows.Forms.Control.DefaultFont); }
            set { _own.Font = value; }
        }

        /// <summary>Opacity of the back colour, 0 (clear) to 255 (solid).</summary>
        public int AlphaBlend
        {
            get { return _own.AlphaBlend ?? (_parent != null ? _parent.AlphaBlend : 255); }
            set { _own.AlphaBlend = value; }
        }

        /// <summary>The back colour with the alpha blend applied.</summary>
        internal Color BlendedBackColor
        {
            get { return Color.FromArgb(AlphaBlend, BackColor); }
        }
    }
}
