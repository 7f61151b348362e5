/*
 * Generic XML file persistence for a type T that derives from PersistentXml<T>. The static
 * ReadFromDisk deserializes a T from a file, and the instance WriteToDisk serializes the object
 * itself, which must be a T, to a file.
 */
namespace LanvaVan.Utils
{
  using System.IO;
  using System.Threading;
  using System.Xml.Serialization;

  /// <summary>
  /// Defines a class that represents an PersistentXml procedure.
  /// </summary>
  /// <typeparam name="T">The type of the persisted object.</typeparam>
  public class PersistentXml<T>
  {
    /// <summary>
    /// Loads the value from a file on disk.
    /// </summary>
    /// <param name="RoleFilePath">The file path from which to load the value.</param>
    /// <returns>The value as read.</returns>
    public static T ReadFromDisk(string RoleFilePath)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(T));

      FileStream file = null;
      try
      {
        file = new FileStream(RoleFilePath, FileMode.Open, FileAccess.Read);
        // Missing files and invalid XML propagate to the caller; the stream is closed either way.
        return (T)serializer.Deserialize(file);
      }
      catch
      {
        throw;
      }
      finally
      {
        if (file != null)
        {
          file.Close();
        }
      }
    }

    /// <summary>
    /// Writes the object to disk.
    /// </summary>
    /// <param name="path">The path to which to write the data.</param>
    public void WriteToDisk(string path)
    {
      FileStream file = null;
      try
      {
        string dirPath = Path.GetDirectoryName(path);
        if (!Directory.Exists(dirPath))
        {
          // Missing parent folders are created first; FileMode.Create then replaces any existing
          // file.
          Directory.CreateDirectory(dirPath);
        }
        file = new FileStream(path, FileMode.Create);

        XmlSerializer serializer = new XmlSerializer(typeof(T));
        serializer.Serialize(file, this);
      }
      finally
      {
        if (file != null)
        {
          file.Close();
          file.Dispose();
        }

        // Every call, whether or not it succeeded, blocks the calling thread for five seconds
        // after the file is closed.
        Thread.Sleep(5000);
      }
    }
  }
}
