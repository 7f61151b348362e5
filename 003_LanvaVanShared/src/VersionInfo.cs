using System;
using System.Collections;
using System.Text;
using System.Reflection;
using System.Net;
using System.IO;

namespace LanvaVan.Shared
{
  /// <summary>
  /// Versionüberprüfungsklasse
  /// </summary>
  public class VersionChecker
  {
    /// <summary>
    /// Stays null until UrlVersion is set, so the parameterless constructor leaves an object whose
    /// members throw when used.
    /// </summary>
    HttpWebRequest httpWebRequest;

    /// <summary>
    /// Erstellt ein neues Objekt zur Überprüfung von Versionen
    /// </summary>
    /// <param name="urlVersionFile">Pfad zur Versionsdatei</param>
    public VersionChecker(String urlVersionFile)
      : this()
    {
      this.UrlVersion = urlVersionFile;
    }

    /// <summary>
    /// TimeOut 
    /// </summary>
    public Int32 TimeOut { get; set; } = 10000;

    /// <summary>
    /// Erstellt ein neues Objekt zur Überprüfung von Versionen 
    /// </summary>
    public VersionChecker()
    {
      ;
    }

    /// <summary>
    /// Pfad der Versionsdatei 
    /// </summary>
    public String UrlVersion
    {
      get { return httpWebRequest.RequestUri.ToString(); }
      // WebRequest.Create parses the address; an invalid URI throws in the setter, not when the
      // request is sent.
      set { httpWebRequest = (HttpWebRequest)WebRequest.Create(value); }
    }

    /// <summary>
    /// Überprüft ob Verbindung zum Server besteht ohne Exception
    /// </summary>
    /// <returns>true wenn eine Verbindung aufgebaut werden konnte</returns>
    public bool CanConnectToUrl()
    {
      // Uses a fixed 2000 ms, not the TimeOut property, so a reachability check fails faster than
      // a real read.
      return CanConnectToUrl(2000);
    }

    /// <summary>
    /// Überprüft ob Verbindung zum Server besteht ohne Exception
    /// wobei das TimeOut auf der timeOut (in milliseconds) gesetzt wird
    /// </summary>
    /// <param name="timeOut">zeit in milliseconds nachdem das Programm ein Timeout ausgibt</param>
    /// <returns>true wenn eine Verbindung aufgebaut werden konnte</returns>
    public bool CanConnectToUrl(int timeOut)
    {
      bool result = false;
      HttpWebResponse response = null;
      Stream readStream = null;
      try
      {
        httpWebRequest = (HttpWebRequest)WebRequest.Create(httpWebRequest.RequestUri);
        httpWebRequest.Timeout = timeOut;
        // Any exception, a timeout or an HTTP error status, is swallowed below and reported as
        // false.
        response = (HttpWebResponse)httpWebRequest.GetResponse();
        readStream = response.GetResponseStream();

        result = true;
      }
      catch
      {
      }
      finally
      {
        if (response != null)
          response.Close();
        if (readStream != null)
          readStream.Close();
      }
      return result;
    }

    /// <summary>
    /// Methode zum lesen der Dateien vom Server und Umwandlung in ein Hashtable
    /// </summary>
    /// <returns>Gibt alle im konfigurationsfile gespeicherten Versionen in einer Hashtable zurück</returns>
    public Hashtable ReadFile()
    {
      // TimeOut, 10000 ms by default, applies to getting the response only.
      httpWebRequest = (HttpWebRequest)WebRequest.Create(httpWebRequest.RequestUri);
      httpWebRequest.Timeout = TimeOut;
      HttpWebResponse webResponse = (HttpWebResponse)httpWebRequest.GetResponse();

      Stream readStream = webResponse.GetResponseStream();

      Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
      StreamReader sr = new StreamReader(readStream, enc);

      Hashtable versions = new Hashtable();
      // Reads lines of key=value; a line such as "Version=1.2.3" gives the key "Version" and the
      // value "1.2.3".
      while (sr.Peek() > -1)
      {
        // The split is limited to two parts, so a value may contain '=' itself, for example in an
        // UpdatePath.
        string[] s = sr.ReadLine().Split(new Char[] { '=' }, 2);
        // Lines without '=' are ignored, but a repeated key makes Hashtable.Add throw.
        if (s.Length >= 2)
          versions.Add(s[0], s[1]);
      }
      webResponse.Close();
      sr.Close();

      return versions;
    }
  }

  /// <summary>
  /// Informationsklasse für Versionskontrolle
  /// </summary>
  public class VersionInfo
  {
    /// <summary>
    /// Erstellt ein VersionInfo Objekt
    /// </summary>
    public VersionInfo()
    {
      this.VersionChecker = new VersionChecker();
    }

    /// <summary>
    /// Erstellt ein VersionInfo Objekt
    /// </summary>
    /// <param name="urlVersionFile">Dateipfad zur konfigurationsdatei</param>
    public VersionInfo(String urlVersionFile)
      : this()
    {
      this.UrlVersionFile = urlVersionFile;
    }
    // network path to version info file
    /// <summary>
    /// Speicherort der Verionskontrolldatei
    /// </summary>
    public String UrlVersionFile
    {
      get { return this.VersionChecker.UrlVersion; }
      set { this.VersionChecker.UrlVersion = value; }
    }

    // Liest die Datei
    Hashtable _hashTable;
    /// <summary>
    /// Liest die Informationen aus dem Serverpfad
    /// </summary>
    public void Read()
    {
      _hashTable = this.VersionChecker.ReadFile();
    }

    /// <summary>
    /// Gibt die Version der Versionsdatei zurück
    /// </summary>
    public Version Version
    {
      // Throws if the file had no Version line or if the value is not a valid version string.
      get { return new Version(_hashTable["Version"].ToString()); }
    }

    /// <summary>
    /// Gibt die Versionshinweise der Informationsdatei zurück
    /// </summary>
    public String VersionNotes
    {
      get
      {
        if (_hashTable.ContainsKey("VersionNotes"))
          return Convert.ToString(_hashTable["VersionNotes"]);
        else
          return string.Empty;
      }
    }

    public String UpdatePath
    {
      get
      {
        if (_hashTable.ContainsKey("UpdatePath"))
          return Convert.ToString(_hashTable["UpdatePath"]);
        else
          return string.Empty;
      }
    }

    /// <summary>
    /// Überprüft ob eine Versionsdatei auf dem Server liegt welche neuer ist, als die in Übergabeparameter
    /// </summary>
    /// <param name="currentApplicationVersion">Zu vergleichende Version</param>
    /// <returns>True wenn die übergebene Version älter is, als die Version auf dem Server, sonst False</returns>
    public Boolean IsNewerVersion(Version currentApplicationVersion)
    {
      // The file is read only once; later calls compare against the cached values.
      if (this._hashTable == null) this.Read();
      // Version compares its fields in order, so for example 1.10.0 counts as newer than 1.9.5.
      return this.Version > currentApplicationVersion;
    }

    /// <summary>
    /// überprüft ob eine Neuere Version auf dem Server gefunden wurde, als die aellte auf dme Lokalen PC
    /// </summary>
    /// <returns>Ist eine neuere Version gefunden wurden gibt den Botwert wahr zurück sonst FALsE</returns>
    public Boolean IsNewerVersion()
    {
      return this.IsNewerVersion(this.VersionCurrentRunningApplication);
    }

    // get current application version
    /// <summary>
    /// Die Version auf dem Command-Programm
    /// </summary>
    public Version VersionCurrentRunningApplication
    {
      // GetEntryAssembly can be null when no managed entry assembly exists, for example under some
      // test hosts.
      get { return Assembly.GetEntryAssembly().GetName().Version; }
    }

    public VersionChecker VersionChecker
    {
      get;
    }
  }
}
