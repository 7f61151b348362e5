using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// UITypeEditor for an FHGetSetValues function handler: its list of control values is edited
    /// in the control value collection editor and put back through ReplaceGetSetValues, so the
    /// command parameters follow the edited list.
    /// </summary>
    public class FHGetSetValuesEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            FHGetSetValues handler = value as FHGetSetValues;
            if (context == null || provider == null || handler == null)
            {
                return base.EditValue(context, provider, value);
            }

            // The editor works on a copy of the list, so a cancelled edit leaves the handler as it was.
            List<GetSetValue> list = new List<GetSetValue>(handler.GetSetValues);
            IList<GetSetValue> edited = new GetSetValueCollectionEditorEx().EditValue(context, provider, list) as IList<GetSetValue>;
            if (edited != null)
            {
                handler.ReplaceGetSetValues(edited);
            }
            return value;
        }
    }
}
