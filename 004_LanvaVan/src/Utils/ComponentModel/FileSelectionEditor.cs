using System.Windows.Forms.Design;

namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// Property grid editor for a file path: opens the open file dialog.
    /// </summary>
    public class FileSelectionEditor : FileNameEditor
    {
    }
}
