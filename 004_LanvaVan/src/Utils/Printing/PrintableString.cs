/*
 * Prints one block of text in the owning document's font. It also reports the height that text
 * takes when wrapped to a given width, so the caller can place it vertically.
 */
namespace LanvaVan.Utils.Printing
{
    public class PrintableString : PrintableObjectBase
    {
        #region Fields (1) 

        private readonly string _text;

        #endregion Fields 

        #region Constructors (1) 

        public PrintableString(string text)
        {
            _text = text;
        }

        #endregion Constructors 

        #region Methods (2) 

        protected override void OnPrint(object sender, System.Drawing.Printing.PrintPageEventArgs e, float yPosition)
        {
            
            // The sender must be a PrintableDocument, because its Font is what both drawing and
            // measuring use.
            var pd = sender as PrintableDocument;
            var font = pd.Font;

            var charactersOnPage = 0;
            var linesPerPage = 0;
            // Measures the text wrapped inside the page's margin box, so the size returned never
            // exceeds the margins.
            var size = e.Graphics.MeasureString(_text, font, e.MarginBounds.Size, new System.Drawing.StringFormat(), out charactersOnPage, out linesPerPage);

            var xPosition = (float) e.MarginBounds.Left;
            // Draws at the left margin and the caller's y position, within a rectangle of the
            // measured size, so text past the margin box is clipped.
            e.Graphics.DrawString(_text, font, new System.Drawing.SolidBrush(System.Drawing.Color.Black), new System.Drawing.RectangleF(xPosition, yPosition, size.Width, size.Height), new System.Drawing.StringFormat());
            
        }

        protected override float OnGetHeight(object sender, System.Drawing.Graphics graphics, int width)
        {
            var pd = sender as PrintableDocument;
            var font = pd.Font;

            // Measured with the same font so the reported height matches what OnPrint draws at
            // that width.
            return graphics.MeasureString(_text, font, width).Height;
        }

        #endregion Methods 
    }
}
