using System;
using System.Windows.Forms;

namespace LanvaVan.Utils.Controls {
  /// <summary>
  /// A theme is combination of a style and a color scheme.
  /// </summary>
  [Serializable]
  public struct Theme {

    public Style Style;
    public ColorScheme ColorScheme;

    public Theme( Style style, ColorScheme colorScheme ) {
      this.Style = style;
      this.ColorScheme = colorScheme;
    }

    public Theme( Style style ) {
      this.Style = style;
      this.ColorScheme = ColorScheme.System;
    }

    /// <summary>
    /// The argument is ignored; this gives a default style with the system color scheme.
    /// </summary>
    public Theme( int dummy ) {
      this.Style = Style.Default;
      this.ColorScheme = ColorScheme.System;
    }

  }
}
