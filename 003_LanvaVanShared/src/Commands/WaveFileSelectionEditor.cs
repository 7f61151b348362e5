using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace LanvaVan.Shared.Commands
{
    /// <summary>
    /// Property grid editor for the sound file of the play sound command: the open file dialog
    /// showing wave files.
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
