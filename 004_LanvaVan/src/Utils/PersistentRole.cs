/*
 * Stores the selected release role as Role.xml in a subfolder named by ApplicationName under the
 * folder returned by EcoEnvironment.GetAllUsersApplicationDataFolder, using the XML helpers of
 * PersistentXml. ApplicationName must be set before reading or writing, since the path is rebuilt
 * from it on every access.
 */
namespace LanvaVan.Utils
{
  using System.IO;
  using System.Xml.Serialization;
  using System.Security.Permissions;

  /// <summary>
  /// Defines a class that represents an PersistentRole procedure.
  /// </summary>
  public class PersistentRole : PersistentXml<PersistentRole>
  {
    static string RoleApplication;
    readonly static string RolePath = EcoEnvironment.GetAllUsersApplicationDataFolder();
    public static string ApplicationName { set { RoleApplication = value; } }
    static string RoleFilePath { get { return RolePath + "\\" + RoleApplication + "\\Role.xml"; } }

    /// <summary>
    /// Gets or sets the role.
    /// </summary>
    public RemoteVersionControl.RoleNames Role { get; set; }

    /// <summary>
    /// Reads from disk.    
    /// </summary>
    /// <returns>The value as read.</returns>
    public static PersistentRole ReadFromDisk()
    {
      PersistentRole retVal = null;
      try
      {
        retVal = PersistentRole.ReadFromDisk(RoleFilePath);
      }
      catch
      {
        // Any read failure, including a missing file, yields a new instance whose Role is the enum
        // default, Production.
        retVal = new PersistentRole();
      }

      return retVal;
    }

    /// <summary>
    /// Saves the value to disk.
    /// </summary>
    public void WriteToDisk()
    {
      // Production and Last are not stored; the file is deleted instead, and because a missing
      // file reads back as Production, both come back as Production on the next read. Errors while
      // deleting are ignored.
      if (this.Role == RemoteVersionControl.RoleNames.Production || this.Role == RemoteVersionControl.RoleNames.Last)
      {
        try
        {
          File.Delete(PersistentRole.RoleFilePath);
        }
        catch
        {
        }
      }
      else
      {
        this.WriteToDisk(PersistentRole.RoleFilePath);
      }
    }
  }
}
