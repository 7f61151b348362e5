using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// Property grid editor for remarks, kept either as one string of several lines or as an array
    /// of lines: opens a dialog with the lines to edit and gives them back in the same form.
    /// </summary>
    public class RemarksEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = provider == null ? null :
                provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService == null)
            {
                return value;
            }
            bool asLines = value is string[] ||
                (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.PropertyType == typeof(string[]));
            using (StringCollectionDialog dialog = new StringCollectionDialog())
            {
                dialog.Text = context != null && context.PropertyDescriptor != null ? context.PropertyDescriptor.DisplayName : "Remarks";
                if (asLines)
                {
                    dialog.TextStringArray = value as string[];
                }
                else
                {
                    dialog.TextString = value as string;
                }
                if (editorService.ShowDialog(dialog) != DialogResult.OK)
                {
                    return value;
                }
                return asLines ? (object)dialog.TextStringArray : dialog.TextString;
            }
        }
    }
}
