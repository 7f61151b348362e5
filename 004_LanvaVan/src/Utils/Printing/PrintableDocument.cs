using System.Drawing;
using System.Drawing.Printing;

namespace LanvaVan.Utils.Printing
{
    /// <summary>
    /// A print document made of printable objects, printed one below the other from the top
    /// margin; an object that no longer fits on the page goes to the next one. The document is the
    /// sender the objects get, so they print in its Font.
    /// </summary>
    public class PrintableDocument : PrintDocument
    {
        private readonly PrintableObjectCollection _printableObjects = new PrintableObjectCollection();
        private int _nextObject;

        public PrintableDocument()
        {
            Font = new Font(FontFamily.GenericSansSerif, 10);
        }

        /// <summary>
        /// Gets or sets the font the objects print their text in.
        /// </summary>
        public Font Font { get; set; }

        /// <summary>
        /// Gets the objects to print, in order.
        /// </summary>
        public PrintableObjectCollection PrintableObjects
        {
            get { return _printableObjects; }
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            _nextObject = 0;
            base.OnBeginPrint(e);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            float yPosition = e.MarginBounds.Top;
            bool firstOnPage = true;
            while (_nextObject < _printableObjects.Count)
            {
                IPrintableObject printableObject = _printableObjects[_nextObject];
                float height = printableObject.GetHeight(this, e);
                if (!firstOnPage && yPosition + height > e.MarginBounds.Bottom)
                {
                    break;
                }
                printableObject.Print(this, e, yPosition);
                yPosition += height;
                firstOnPage = false;
                _nextObject++;
            }
            e.HasMorePages = _nextObject < _printableObjects.Count;
        }
    }
}
