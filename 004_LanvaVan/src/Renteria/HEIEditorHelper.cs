/*
 * Lets a property grid open an HEI in a modal BasePgstatWindow; every other case is left to the
 * base UITypeEditor.
 */
using System;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Renteria.Forms;

namespace LanvaVan.Renteria
{
  /// <summary>
  /// UITypeEditor for editing an HEI.
  /// </summary>
  public class HEIEditorHelper : UITypeEditor
  {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      // Without a context, provider or editor service no dialog can be shown, so the base
      // behaviour is used.
      if (context == null || provider == null)
      {
        return base.EditValue(context, provider, value);
      }

      IWindowsFormsEditorService editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
      if (editorService == null)
      {
        return base.EditValue(context, provider, value);
      }

      if ( value is HEI)
      {
        BasePgstatWindow pgstatWindow = new BasePgstatWindow((HEI) value, null);
        editorService.ShowDialog(pgstatWindow);
        // The same instance is returned, so the grid keeps the object it already held.
        return value;
      }
      return base.EditValue(context, provider, value);
    }
  }
}
