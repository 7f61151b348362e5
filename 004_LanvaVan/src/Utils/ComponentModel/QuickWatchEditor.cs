using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// Property grid editor that opens a QuickWatch on the value; the value is edited in place
    /// and returned.
    /// </summary>
    public class QuickWatchEditor : UITypeEditor
    {
        /// <summary>
        /// The quick watch while it is open.
        /// </summary>
        protected QuickWatch editor;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = provider == null ? null :
                provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService == null || value == null)
            {
                return value;
            }
            using (editor = new QuickWatch(ConvertEditorsDatasource(value)))
            {
                editor.Text = context != null && context.PropertyDescriptor != null ? context.PropertyDescriptor.DisplayName : value.ToString();
                editorService.ShowDialog(editor);
            }
            editor = null;
            return value;
        }

        /// <summary>
        /// Gives the object the quick watch shows for the value (the value itself here).
        /// </summary>
        protected virtual object ConvertEditorsDatasource(object datasource)
        {
            return datasource;
        }
    }
}
