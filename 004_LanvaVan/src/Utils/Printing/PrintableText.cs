/*
 * Prints a fixed string at the left margin, in a Font and Color that a constructor or property can
 * set. OnPrint measures the text inside the margin box and draws it into a rectangle of exactly
 * that size, so long text wraps at the margin width. OnGetHeight measures with only a width limit.
 */
using System.Drawing;
using System.Drawing.Printing;


namespace LanvaVan.Utils.Printing
{
    public class PrintableText : PrintableObjectBase
    {
        private readonly string _text;


        public PrintableText(string text)
        {
            _text = text;
        }

        public PrintableText(string text, Font font) :
            this(text)
        {
            Font = font;
        }

        public PrintableText(string text, Color color) :
            this(text)
        {
            Color = color;
        }

        public PrintableText(string text, Font font, Color color) :
            this(text)
        {
            Font = font;
            Color = color;
        }

        #region IPrintable Members

        /// <summary>
        /// Defaults: Courier New 10 in black. A constructor that takes a font or color overwrites
        /// these after the text is set.
        /// </summary>
        public Font Font { get; set; } = new Font("Courier New", 10);

        public Color Color { get; set; } = Color.Black;

        #endregion

        protected override void OnPrint(object sender, PrintPageEventArgs e, float yPosition)
        {
            int charactersOnPage = 0;
            int linesPerPage = 0;
            // The layout area is the whole margin box, so the measured height is capped at the
            // box's height.
            var size = e.Graphics.MeasureString(_text, Font, e.MarginBounds.Size, new StringFormat(), out charactersOnPage,
                                                out linesPerPage
                );
            var xPos = e.MarginBounds.Left;
            e.Graphics.DrawString(_text, Font, new SolidBrush(Color),
                                  new RectangleF(xPos, yPosition, size.Width, size.Height
                                      ), new StringFormat()
                );
        }

        protected override float OnGetHeight(object sender, System.Drawing.Graphics graphics, int width)
        {
            // Unlike OnPrint, this passes no height limit, so the value can exceed the margin box
            // when the text is very long.
            return graphics.MeasureString(_text, Font, width).Height;
        }
    }
}
