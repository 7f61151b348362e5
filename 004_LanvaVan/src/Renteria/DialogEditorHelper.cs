using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using LanvaVan.Renteria.Forms;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// UITypeEditor that edits a value of type T in a modal dialog, by default its values in a
    /// property grid, where each change is written to the value at once. Without design context,
    /// editor service or a value of type T, the base editor's behaviour is used unchanged.
    /// </summary>
    public class DialogEditorHelper<T> : UITypeEditor where T : class
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            T item = value as T;
            if (context == null || provider == null || item == null)
            {
                return base.EditValue(context, provider, value);
            }

            IWindowsFormsEditorService editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService == null)
            {
                return base.EditValue(context, provider, value);
            }

            Edit(editorService, item);
            // The dialog edits the value in place, so the same reference is returned.
            return value;
        }

        /// <summary>
        /// Shows the dialog that edits item.
        /// </summary>
        protected virtual void Edit(IWindowsFormsEditorService editorService, T item)
        {
            using (PropertyGridEditorDialog dialog = new PropertyGridEditorDialog(item, item.ToString()))
            {
                editorService.ShowDialog(dialog);
            }
        }
    }
}
