/*
 * Property-grid editor that opens a modal MathFunctionDialog on a copy of the current function.
 * EditValue clones the value by its concrete type through SerializeHelper, shows the dialog
 * through the editor service, and returns the dialog's DataSource on OK. On any other result it
 * returns the incoming value, so cancelling leaves the property as it was.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Windows.Forms;

using LanvaVan.Maths.Functions;
using LanvaVan.Utils;

namespace LanvaVan.Maths
{
    public class MathFunctionEditorHelper : UITypeEditor
    {
        // Indicates whether the UITypeEditor provides a form-based (modal) dialog,
        // drop-down dialog, or no UI dialog box. 
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal editing is offered only when an object instance stands behind the property;
            // otherwise the base style applies.
            if ((context != null) && (context.Instance != null))
            {
                return UITypeEditorEditStyle.Modal;
            }
            return base.GetEditStyle(context);
        }

        // Displays the UI for value selection. 
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if ((context == null) || (context.Instance == null) || (provider == null))
            {
                return base.EditValue(context, provider, value);
            }
            
            // Without the Windows Forms editor service no dialog can be shown, so the value passes
            // through the base editor.
            var edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (edSvc == null)
            {
                return base.EditValue(context, provider, value);
            }

            
            MathFunctionDialog frm;
            if (value != null)
            {
                Function<double, double> tmpFunction;
                // Any value that is neither a Polynomial nor a CircleTopHalf is cloned as an
                // Exponential.
                if (value is Polynomial<double>)
                {   
                    tmpFunction = SerializeHelper.Clone<Polynomial<double>>(value as Polynomial<double>);
                }
                else if (value is CircleTopHalf<double>)
                {
                    tmpFunction = SerializeHelper.Clone<CircleTopHalf<double>>(value as CircleTopHalf<double>);
                }
                else
                {
                    tmpFunction = SerializeHelper.Clone<Exponential<double>>(value as Exponential<double>);
                }
                frm = new MathFunctionDialog(tmpFunction);
            }
            else
            {
                // A null value opens no dialog and returns null.
                return null;
            }
            

            if (edSvc.ShowDialog(frm) == DialogResult.OK)
            {
                return frm.DataSource;
            }
            
            return (value as Function<double, double>);
        }
    }
}
