/*
 * Property-grid editor for option values. It requests a modal dialog whenever a descriptor context
 * exists. When a context, provider and editor service are all present and the current value is not
 * an HOption, it substitutes a new HOptionList before calling the base UITypeEditor. Otherwise the
 * value goes to the base editor unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using LanvaVan.Renteria.Options;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Apk;
using System.Drawing.Design;
using LanvaVan.Renteria.FIA;
using LanvaVan.Renteria;

namespace LanvaVan.Renteria.Options
{
    public class HOptionEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            if (context != null)
                return UITypeEditorEditStyle.Modal;
            else
                return base.GetEditStyle(context);
        }

        public override object EditValue
          (ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && provider != null)
            {
                IWindowsFormsEditorService edSvc =
                  (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                if (edSvc != null)
                {
                    HOption option = value as HOption;
                    // The edited instance becomes the new list's parent when it implements
                    // IExecCommand; otherwise the parent is null.
                    if (option == null)
                        option = new HOptionList(context.Instance as IExecCommand);

                    try
                    {
                        return base.EditValue(context, provider, option);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                else
                    return base.EditValue(context, provider, value);
            }
            else
                return base.EditValue(context, provider, value);
        }
    }
}
