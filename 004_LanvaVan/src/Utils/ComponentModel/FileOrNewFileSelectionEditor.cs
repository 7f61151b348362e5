using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// Property grid editor for a file path that may name an existing file or one still to be
    /// made: the open file dialog accepts a name of a file that does not exist.
    /// </summary>
    public class FileOrNewFileSelectionEditor : FileNameEditor
    {
        protected override void InitializeDialog(OpenFileDialog openFileDialog)
        {
            base.InitializeDialog(openFileDialog);
            openFileDialog.CheckFileExists = false;
        }
    }
}
