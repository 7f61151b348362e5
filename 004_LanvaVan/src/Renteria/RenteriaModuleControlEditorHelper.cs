using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using LanvaVan.Renteria.Forms;

namespace LanvaVan.Renteria
{
  /// <summary>
  /// UITypeEditor for an object of the embedded controller: opens its values in a dialog, where
  /// each change is written to the embedded object at once.
  /// </summary>
  public class RenteriaModuleControlEditorHelper : UITypeEditor
  {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (context == null || provider == null || value == null)
      {
        return base.EditValue(context, provider, value);
      }

      IWindowsFormsEditorService editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
      if (editorService == null)
      {
        return base.EditValue(context, provider, value);
      }

      using (PropertyGridEditorDialog dialog = new PropertyGridEditorDialog(value, value.ToString()))
      {
        editorService.ShowDialog(dialog);
      }
      // The dialog edits the object in place, so the same reference is returned.
      return value;
    }
  }
}
