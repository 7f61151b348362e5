namespace LanvaVan.Utils.Controls.FileTreeView
{
  using System.IO;
  using System.Windows.Forms;
  using System.ComponentModel;

  /// <summary>
  /// FileTreeViewControl
  /// </summary>
  public class FileTreeViewControl : TreeView
  {
    /// <summary>
    /// Container
    /// </summary>
    private System.ComponentModel.Container components;
    /// <summary>
    /// Path
    /// </summary>
    string _path = "c:\\Generic";

    /// <summary>
    /// ctor
    /// </summary>
    public FileTreeViewControl()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
    }

    /// <summary>
    /// method
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if( components != null ) 
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// method
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }

    /// <summary>file path</summary>
    public string Path
    {
      get
      {
        return _path;
      }
    }

    /// <summary>sets the path</summary>
    public void SetPath(string path)
    {
      _path = path;
      // Each call replaces the previous root node. The whole directory tree is read
      // at once, so a large folder is slow, and an unreadable or missing chosen folder throws from here.
      FolderNode root = new FolderNode(new DirectoryInfo(_path));
      Nodes.Clear();
      Nodes.Add(root);
    }
  }

  /// <summary>folder node</summary>
  public class FolderNode : TreeNode
  {
    private readonly DirectoryInfo _directoryInfo;

    /// <summary>
    /// ctor
    /// </summary>
    public FolderNode(DirectoryInfo dir)
    {
      _directoryInfo = dir;
      Text = dir.Name;
      // Files are added before subfolders, so each folder lists its files first.
      foreach (FileInfo fi in dir.GetFiles())
      {
        Nodes.Add(new FileNode(fi));
      }
      foreach (DirectoryInfo di in dir.GetDirectories())
      {
        try
        {
          Nodes.Add(new FolderNode(di));
        }
        catch (System.UnauthorizedAccessException)
        {
        }
        catch (DirectoryNotFoundException)
        {
        }
      }
    }

    /// <summary>member</summary>
    public DirectoryInfo DirectoryInfo
    {
      get
      {
        return _directoryInfo;
      }
    }
  }

  /// <summary>file node</summary>
  public class FileNode : TreeNode
  {
    private readonly FileInfo _fileInfo;

    /// <summary>
    /// ctor
    /// </summary>
    public FileNode(FileInfo fileInfo)
    {
      Text = fileInfo.Name;
      _fileInfo = fileInfo;
    }

    /// <summary>member</summary>
    public FileInfo FileInfo
    {
      get
      {
        return _fileInfo;
      }
    }
  }
}
