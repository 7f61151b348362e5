using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// Property grid editor for the path of a sound file: opens the open file dialog on wave files.
    /// </summary>
    public class WaveFileSelectionEditor : FileNameEditor
    {
        protected override void InitializeDialog(OpenFileDialog openFileDialog)
        {
            base.InitializeDialog(openFileDialog);
            openFileDialog.Filter = "Wave files (*.wav)|*.wav|All files (*.*)|*.*";
        }
    }
}
