/*
 * While the base quick-watch editor's EditValue runs on a C_Constants value, it listens to
 * ValChanged. It answers each change by assigning the inherited editor's DataSource back to the
 * same object, so the display binds afresh. The handler is removed once editing returns.
 */
using System;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using LanvaVan.Renteria.Ats;

namespace LanvaVan.Renteria.Ats
{
    public class QuickWatchEditorWithRefresh:LanvaVan.Utils.ComponentModel.QuickWatchEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            C_Constants data = value as C_Constants;
            if (data != null)
            {
                data.ValChanged += new EventHandler(TheConstants_ValChanged);
            }
            object retVal = base.EditValue(context, provider, value);
            if (data != null)
            {
                // Removal works with a new delegate because delegates to the same method on the
                // same instance compare equal.
                data.ValChanged -= new EventHandler(TheConstants_ValChanged);
            }
            return retVal;
        }

        private void TheConstants_ValChanged(object sender, EventArgs e)
        {
            object datasource = editor.DataSource;
            editor.DataSource = datasource;
        }
    }
}
