/*
 * Shows a modal comment editor for a property value in a property grid, as long as there is a
 * context with an instance to edit. The incoming value is turned into a string, given to the
 * dialog, and whatever the dialog's Comment holds once it closes is returned as the new value.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;

namespace LanvaVan.Shared
{
    /// <summary>
    /// Simple type editor that shows the comment text editor dialog to edit a string value.
    /// </summary>
    public class CommentTextEditorEditorHelper : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null && context.Instance != null)
            {
                return UITypeEditorEditStyle.Modal;
            }
            else
                return base.GetEditStyle(context);
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a context, an instance or a provider, the value is handed back unchanged and
            // no dialog is shown.
            if ((context != null) && (context.Instance != null) && (provider != null))
            {
                CommentTextEditor c = new CommentTextEditor();
                c.Comment = Convert.ToString(value);
                c.ShowDialog();
                value = c.Comment;
                c.Dispose();
            }
            return value;
        }

    }
}
