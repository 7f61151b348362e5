/*
 * Gives a property grid an ellipsis button that opens a folder browser or a save file dialog,
 * chosen by the edited property's name. The chosen path is returned on OK, and the value it was
 * given is returned unchanged on any other result.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;

namespace LanvaVan.Shared.Commands
{
    /// <summary>
    /// Property grid editor for where an export is written. A folder property (its name ends in
    /// "Foldername") gets the folder browser, any other property the save file dialog.
    /// </summary>
    public class FileSelectOutputEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show the ellipsis button, whose click calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            // A null or non-string value starts the dialogs without a preset path. The untouched
            // value, not this empty string, is what a cancel returns.
            var current = value as string ?? string.Empty;

            if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.Name.EndsWith("Foldername"))
            {
                using (var dialog = new FolderBrowserDialog())
                {
                    dialog.SelectedPath = current;
                    return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : value;
                }
            }

            using (var dialog = new SaveFileDialog())
            {
                // Picking an existing file asks no overwrite question.
                dialog.OverwritePrompt = false;
                dialog.Filter = "All files (*.*)|*.*";
                if (current.Length > 0)
                {
                    // The current path is split into name and start folder: "C:\out\a.txt" gives
                    // "a.txt" and "C:\out". A bare "a.txt" has an empty folder, so the dialog
                    // keeps its default folder.
                    dialog.FileName = Path.GetFileName(current);
                    var folder = Path.GetDirectoryName(current);
                    if (!string.IsNullOrEmpty(folder))
                        dialog.InitialDirectory = folder;
                }
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : value;
            }
        }
    }
}
