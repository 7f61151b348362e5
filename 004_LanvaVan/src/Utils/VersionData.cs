/*
 * Describes one published release as read from a VersionData.xml file: version string, display
 * text, path, action, notes, flags and date, plus a history of earlier entries. GetFromWeb
 * downloads and deserializes it. RemoteVersionControl then tags it with a role level and a
 * new-main-release flag, which are private fields and not serialized. VersionDataHistory copies an
 * entry for use inside History and has no history of its own. GenerateVersion builds a version
 * number from the current date and time.
 */
namespace LanvaVan.Utils
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Xml.Serialization;
  using System.ComponentModel;

  /// <summary>
  /// Defines a class that represents an VersionDataHistory procedure.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class VersionDataHistory : VersionData
  {
    /// <summary>
    /// Initializes a new history entry as a copy of the given version data.
    /// </summary>
    /// <param name="vd">The version data to copy.</param>
    public VersionDataHistory(VersionData vd) : base()
    {
      // Copies every serialized property except History; Notes is shared by reference, and the
      // level and new-main-release flag keep their defaults.
      this.Action = vd.Action;
      this.Date = vd.Date;
      this.DisplayVersion = vd.DisplayVersion;
      this.Notes = vd.Notes;
      this.Path = vd.Path;
      this.ReportNewMainVersion = vd.ReportNewMainVersion;
      this.Version = vd.Version;
    }

    private VersionDataHistory()
      : base()
    {
    }

    /// <summary>
    /// Gets an empty history; a history entry has no history of its own.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    public override VersionDataHistory[] History
    {
      // Always empty and ignores assignments, so history entries never nest; XmlIgnore keeps the
      // property out of the entry's XML.
      get
      {
        return new VersionDataHistory[0];
      }
      set
      {
      }
    }
  }

  /// <summary>
  /// Defines a class that represents an VersionData procedure.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class VersionData : PersistentXml<VersionData>
  {
    /// <summary>
    /// Set only through SetLevel, which RemoteVersionControl calls for listed newer versions; the
    /// default is Production.
    /// </summary>
    RemoteVersionControl.RoleNames _level;
    bool _NewMainRelease = false;

    /// <summary>
    /// Specifies the actions to be executed by the application after it looked
    /// through the web server to see if what it can find for its own name
    /// associated with a newer version than its own.
    /// </summary>
    public enum ActionType : int
    {
      /// <summary>
      /// If the server has a newer version than its own, this applications will
      /// download it and store it.
      /// <br/>
      /// Note that this is highly depracted as applications should not be
      /// able to automatically download and install a new version without the
      /// owner's consent.
      /// </summary>
      Download = 0,

      /// <summary>
      /// If the server has a newer version than its own, this application
      /// will notify its user about the fact.
      /// </summary>
      /// <remarks>
      /// When doing so you can add extra information like notes and remarks to
      /// the configuration file of this application. This will also cause
      /// the version data file to be uploaded to the web server.
      /// </remarks>
      Show = 1,

      /// <summary>
      /// This application just doesn't care whether the server has got a newer
      /// version than it has.
      /// </summary>
      DoNothing = 2
    }

    string _version;
    string _displayVersion;
    string _path;
    ActionType _action;
    string[] _notes;
    string[] _remarks;
    /// <summary>
    /// Defaults to the creation time; reading XML overwrites it when the file has a Date.
    /// </summary>
    DateTime _date = DateTime.Now;
    /// <summary>
    /// Starts as an empty array rather than null.
    /// </summary>
    VersionDataHistory[] _history = new VersionDataHistory[0];

    bool _reportNewMainVersion = false;

    /// <summary>
    /// Initializes a new instance of the VersionData part.
    /// </summary>
    public VersionData()
    {
      // These act as the values used when the XML lacks these elements, since XmlSerializer runs
      // this constructor before filling in properties.
      this.Action = ActionType.DoNothing;
      this.Version = "1.0.0.0";
    }

    /// <summary>
    /// Is version action download.
    /// </summary>
    /// <returns>True, if the version data action is
    /// <see cref="LanvaVan.Utils.VersionData.ActionType.Download"/> and the
    /// <see cref="Path"/> is not empty.</returns>
    public bool IsDownload()
    {
      // Path must not be null here; an empty Path gives false.
      return this.Action == ActionType.Download && this.Path.Length > 0;
    }

    /// <summary>
    /// Is it showing version.
    /// </summary>
    /// <returns>True if the the <see cref="Action"/> is <see cref="ActionType.Show"/>
    /// and the <see cref="Path"/> is not empty.</returns>
    public bool IsShow()
    {
      // Same Path rule as IsDownload.
      return this.Action == ActionType.Show && this.Path.Length > 0;
    }

    /// <summary>
    /// Returns whether the data refers to a release that is a main release.
    /// </summary>
    /// <returns>True if the data refers to a release that is a main release, e.g.
    /// Release 6 is a main release, Release 6.1 is, internally, also stored in
    /// this release file. Release 6.1 however is a minor release that does
    /// not cause notification of a new release.
    /// </returns>
    public bool IsNewMainRelease()
    {
      return this._NewMainRelease;
    }

    /// <summary>
    /// Gets the role level for this data.
    /// </summary>
    /// <returns>the role level for this data.</returns>
    public RemoteVersionControl.RoleNames GetLevel()
    {
      return this._level;
    }

    /// <summary>
    /// Sets the level to the specified value.
    /// </summary>
    /// <param name="role">
    /// The value to which to set the level for this data.
    /// </param>
    internal void SetLevel(RemoteVersionControl.RoleNames role)
    {
      this._level = role;
    }

    /// <summary>
    /// Sets whether this release is a new main release.
    /// </summary>
    internal void SetNewMainRelease()
    {
      this._NewMainRelease = true;
    }

    /// <summary>
    /// Checks some field, not all (all for XML)
    /// </summary>
    /// <param name="par">input data</param>
    /// <returns>true - all equals</returns>
    internal bool TestSomeFields(VersionData par)
    {
      // Compares Version, Path, Action, ReportNewMainVersion and the notes element by element;
      // DisplayVersion, Date, History and the role fields are ignored. Two null Notes arrays count
      // as equal, while one null against one non-null counts as different.
      if (this.Version != par.Version)
      {
        return false;
      }

      if (this.Path != par.Path)
      {
        return false;
      }

      if (this.Action != par.Action)
      {
        return false;
      }

      if (this.ReportNewMainVersion != par.ReportNewMainVersion)
      {
        return false;
      }

      if (this.Notes == null && par.Notes != null)
      {
        return false;
      }

      if (this.Notes != null && par.Notes == null)
      {
        return false;
      }

      if (this.Notes != null && this.Notes.SequenceEqual(par.Notes) == false)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// From Web Server
    /// </summary>
    /// <param name="url">
    /// The URL.
    /// </param>
    /// <returns>
    /// Version data if successfull, null otherwise.
    /// </returns>
    public static VersionData GetFromWeb(string url)
    {
      VersionData retVal = null;
      System.Net.WebResponse response = null;
      Stream st = null;
      StreamReader sr = null;
      System.Net.WebRequest req = System.Net.WebRequest.Create(url);
      // The timeout is in milliseconds and is separate from InternetDirectory.TimeOut.
      req.Timeout = 20000;   // 20 sec waiting
      try
      {
        response = req.GetResponse();
        st = response.GetResponseStream();
        if (st != null)
        {
          sr = new StreamReader(st, System.Text.Encoding.GetEncoding("utf-8"));
          XmlSerializer serializer = new XmlSerializer(typeof(VersionData));
          // Any web error leaves null as the result; other exceptions, including malformed XML,
          // reach the caller. The reader, stream and response are closed in that order.
          retVal = (VersionData)serializer.Deserialize(sr);
        }
      }
      catch (System.Net.WebException)
      {
        // NOP - just go back
      }
      finally
      {
        if (sr != null)
        {
          sr.Close();
          sr.Dispose();
        }
        if (st != null)
        {
          st.Close();
          st.Dispose();
        }
        if (response != null)
        {
          response.Close();
        }
      }
      return retVal;
    }

    /// <summary>
    /// Gets or sets the version value.
    /// </summary>
    [Description("Version to compare")]
    public string Version
    {
      get
      {
        return this._version;
      }
      set
      {
        this._version = value;
      }
    }

    /// <summary>
    /// Gets or sets the text of the display version.
    /// </summary>
    [Description("Display version")]
    public string DisplayVersion
    {
      get
      {
        return this._displayVersion;
      }
      set
      {
        this._displayVersion = value;
      }
    }

    /// <summary>
    /// Gets or sets the path.
    /// </summary>
    [Description("Path for download or link")]
    public string Path
    {
      get
      {
        return this._path;
      }
      set
      {
        this._path = value;
      }
    }

    /// <summary>
    /// Gets or sets the action.
    /// </summary>
    [Description("Action")]
    public ActionType Action
    {
      get
      {
        return this._action;
      }
      set
      {
        this._action = value;
      }
    }

    /// <summary>
    /// Gets or sets the list of notes.
    /// </summary>
    [Description("Notes")]
    public string[] Notes
    {
      get
      {
        return this._notes;
      }
      set
      {
        this._notes = value;
      }
    }

    /// <summary>
    /// Gets or sets the notes connected to this element.
    /// </summary>
    [Description("Remarks")]
    [Browsable(false)]
    [Obsolete("Remarks", true)]
    [XmlIgnore]
    public virtual string[] Remarks
    {
      get
      {
        return this._remarks;
      }
      set
      {
        this._remarks = value;
      }
    }

    /// <summary>
    /// Gets or sets if a new main version ought to be reported.
    /// </summary>
    [Description("Report new main version")]
    public bool ReportNewMainVersion
    {
      get
      {
        return this._reportNewMainVersion;
      }
      set
      {
        this._reportNewMainVersion = value;
      }
    }

    /// <summary>
    /// Gets or sets the date and time.
    /// </summary>
    public DateTime Date
    {
      get
      {
        return this._date;
      }
      set
      {
        this._date = value;
      }
    }

    /// <summary>
    /// Gets or sets the history of earlier versions.
    /// </summary>
    public virtual VersionDataHistory[] History
    {
      // Serialized with the entry; each element is a VersionDataHistory whose own History is
      // always empty.
      get
      {
        return this._history;
      }
      set
      {
        this._history = value;
      }
    }

    /// <summary>
    /// Generates the version number from file build time major and minor
    /// </summary>
    /// <param name="major">
    /// The major.
    /// </param>
    /// <param name="minor">
    /// The minor.
    /// </param>
    /// <returns>
    /// Generated version number.
    /// </returns>
    public static Version GenerateVersion(int major, int minor)
    {
      // The build number is the whole days elapsed since a fixed reference day; the revision is
      // the seconds since local midnight, halved, so it stays between 0 and 43200 and rises every
      // two seconds within a day.
      DateTime scanningDate = new DateTime(2000, 1, 1);
      TimeSpan elapsed = DateTime.Now.Subtract(scanningDate);
      int daysFromScan = elapsed.Days;

      scanningDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day); // Midnight
      elapsed = DateTime.Now.Subtract(scanningDate);
      // Convert.ToInt32 rounds to the nearest integer: 36001.6 seconds after midnight gives 36002,
      // and after halving a revision of 18001.
      int revision = Convert.ToInt32(elapsed.TotalSeconds);
      revision = revision / 2;

      return new Version(major, minor, daysFromScan, revision);
    }
  }
}
