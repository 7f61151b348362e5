using System.Windows.Forms.Design;

namespace LanvaVan.Utils.ComponentModel
{
    /// <summary>
    /// Property grid editor for a folder path: opens the folder browser dialog.
    /// </summary>
    public class FolderBrowser : FolderNameEditor
    {
    }
}
