/*
 * Groups printable items into one item, so a collection can itself be nested inside another
 * collection. Print draws the members in insertion order and stacks them down the page, each one
 * starting where the previous one's height ends. Both GetHeight overloads return the sum of the
 * member heights.
 */
using System.Collections;
using System.Drawing.Printing;


namespace LanvaVan.Utils.Printing
{
    /// <summary>
    /// Summary description for PrintableObjectCollection.
    /// </summary>
    public class PrintableObjectCollection : CollectionBase, IPrintableObject
    {
        public IPrintableObject this[int index]
        {
            get { return List[index] as IPrintableObject; }
        }

        public int Add(IPrintableObject printableObject)
        {
            return List.Add(printableObject);
        }

        /// <summary>
        /// Wraps plain text in a PrintableString item, so callers can add text without building the
        /// item themselves.
        /// </summary>
        public int Add(string text)
        {
            return Add(new PrintableString(text));
        }

        #region IPrintable Members

        /// <summary>
        /// yPosition is a local copy, so the caller's position does not move. Example: members 20
        /// and 30 high, starting at 100, print at 100 and 120.
        /// </summary>
        public void Print(object sender, PrintPageEventArgs e, float yPosition)
        {
            foreach (IPrintableObject printableObject in List)
            {
                printableObject.Print(sender, e, yPosition);
                yPosition += printableObject.GetHeight(sender, e);
            }
        }

        /// <summary>
        /// Example: members 20 and 30 high give 50, which is the amount a caller must advance past
        /// this collection.
        /// </summary>
        public float GetHeight(object sender, PrintPageEventArgs e)
        {
            float height = 0;
            foreach (IPrintableObject printableObject in List)
            {
                height += printableObject.GetHeight(sender, e);
            }
            return height;
        }

        public float GetHeight(object sender, System.Drawing.Graphics graphics, int width)
        {
            float totalHeight = 0f;
            foreach (IPrintableObject printableObject in List)
            {
                totalHeight += printableObject.GetHeight(sender, graphics, width);
            }
            return totalHeight;
        }

        #endregion
    }
}
