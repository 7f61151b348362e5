/*
 * Property-grid editor that shows a modal "..." button; its constructor is protected, so only
 * subclasses can be created.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing.Design;

#endregion

namespace LanvaVan.Utils.ComponentModel
{
  public class ExecuteMethodUITypeEditor : System.Drawing.Design.UITypeEditor
  {
    protected ExecuteMethodUITypeEditor()
    {
               
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      // When context, instance and provider are all present, the edited value becomes null;
      // otherwise it is returned unchanged.
      if (context != null && context.Instance != null && provider != null)
      {
        value = null;
      }
      return value;
    }
  }
}
