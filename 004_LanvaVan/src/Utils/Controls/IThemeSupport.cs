using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls
{
  /// <summary>
  /// Controls, which implements this interface must be themeable
  /// </summary>
  public interface IThemeSupport
  {
    /// <summary>
    /// Set or gets the theme 
    /// </summary>
    Theme Theme { set; }
  }

}
