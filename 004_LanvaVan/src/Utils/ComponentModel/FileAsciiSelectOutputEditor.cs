using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// Property grid editor for where a text (ASCII) file is written: for the file name the open
    /// file dialog on text files, accepting a file that does not exist yet; for the folder
    /// property (named "Foldername") the folder browser.
    /// </summary>
    public class FileAsciiSelectOutputEditor : FileNameEditor
    {
        private readonly FolderBrowser _folderEditor = new FolderBrowser();

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.Name == "Foldername")
            {
                return _folderEditor.EditValue(context, provider, value);
            }
            return base.EditValue(context, provider, value);
        }

        protected override void InitializeDialog(OpenFileDialog openFileDialog)
        {
            base.InitializeDialog(openFileDialog);
            openFileDialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
            openFileDialog.CheckFileExists = false;
        }
    }
}
