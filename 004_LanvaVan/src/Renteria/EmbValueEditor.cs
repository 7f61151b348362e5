using System.Drawing.Design;
using System.Windows.Forms;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
  /// <summary>
  /// Quick watch editor for inspecting an EmbValue.
  /// </summary>
  public class EmbValueEditor : QuickWatchEditor
  {
    /// <summary>
    /// Rebuilds the value through its raw 8-byte view so that every overlaid field can be shown.
    /// </summary>
    protected override object ConvertEditorsDatasource( object datasource)
    { 
      // During debug EmbValue will be inspected
      return new EmbValue( ((EmbValue)datasource).allBytes);
    }
  }
}
