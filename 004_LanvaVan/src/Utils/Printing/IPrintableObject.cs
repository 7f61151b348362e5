using System.Drawing;
using System.Drawing.Printing;

namespace LanvaVan.Utils.Printing
{
  /// <summary>
  /// Summary description for IPrintableObect.
  /// </summary>
  public interface IPrintableObject
  {
		///<summary>Prints the object at the given vertical position.</summary>
    void Print(object sender, PrintPageEventArgs e, float yPosition);
		///<summary>Gets the height of the object.</summary>
		float GetHeight(object sender, PrintPageEventArgs e);
		///<summary>Gets the height of the object for the given width.</summary>
		float GetHeight(object sender, System.Drawing.Graphics graphics, int width);
  }
}
