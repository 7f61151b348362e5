/*
 * Discovers released versions of this application on HTTP servers and compares them with the
 * running version. Each base URL is listed as a directory, and every subdirectory plus the role
 * name and VersionData.xml becomes a candidate file fetched with VersionData.GetFromWeb.
 * SearchVersion walks the roles from Production up to the persisted Role. Along the way it
 * collects newer versions into an indexable list and remembers the best match for the running
 * major.minor version. SearchNewVersions retries with higher roles when nothing usable is found,
 * and the role is persisted through PersistentRole.
 */
namespace LanvaVan.Utils
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml.Schema;
  using System.Xml.Serialization;
  using System.Windows.Forms;
  using System.Reflection;

  /// <summary>
  /// Defines a class that represents an RemoteVersionControl procedure.
  /// </summary>
  public class RemoteVersionControl
  {
    /// <summary>
    /// Defines a class that represents an RoleNames procedure.
    /// </summary>
    public enum RoleNames : int
    {
      /// <summary>
      /// Production level
      /// </summary>
      Production = 0,

      /// <summary>
      /// Beta level
      /// </summary>
      Beta = 1,

      /// <summary>
      /// No level
      /// </summary>
      T2 = 2,

      /// <summary>
      /// No level
      /// </summary>
      T3 = 3,

      /// <summary>
      /// This is an invalid last relea level. Purpose: find out a non level.
      /// </summary>
      Last = 4
    }

    /// <summary>
    /// Stays Last until SearchVersion records the first role whose matching version is not older
    /// than the running one.
    /// </summary>
    RoleNames _releaseLevel = RoleNames.Last;
    /// <summary>
    /// Entries that fail the URI checks in PrepareSearchPaths are set to null and skipped
    /// afterwards; the list is the caller's own instance, so the caller sees these changes.
    /// </summary>
    readonly List<string> _baseUrl;
    List<string> _searchPaths;
    List<string> _errorPaths;
    readonly string _applicationName;
    /// <summary>
    /// Starts with five slots and grows by one slot when full; Count, not the array length, tells
    /// how many slots are filled, and slots past Count are null.
    /// </summary>
    VersionData[] _newVersions;
    /// <summary>
    /// Counts the entries in _newVersions that were added as new main releases, so Count minus this
    /// value is the number of ordinary newer versions.
    /// </summary>
    int _newRelCount = 0;

    PersistentRole _userRole;
    VersionData _bestMatch = null;
    readonly Version _myOwnVersion;

    /// <summary>
    /// Initializes a new instance of the RemoteVersionControl part.
    /// </summary>
    public RemoteVersionControl(List<string> pBaseUrl, string pAppName, Version pVersionTotest)
    {
      this._myOwnVersion = pVersionTotest;
      this._baseUrl = pBaseUrl;
      this._applicationName = pAppName;
      // ApplicationName is static and must be set before ReadFromDisk builds the role file path;
      // the most recently constructed instance therefore decides the file used by all instances.
      _newVersions = new VersionData[5];
      PersistentRole.ApplicationName = _applicationName;
      _userRole = PersistentRole.ReadFromDisk();
    }

    /// <summary>
    /// Compares against the version of the entry assembly.
    /// </summary>
    public RemoteVersionControl(List<string> pBaseUrl, string pAppName)
      : this(pBaseUrl, pAppName, Assembly.GetEntryAssembly().GetName().Version)
    {

    }

    /// <summary>
    /// Search for new versions
    /// </summary>
    public void SearchNewVersions()
    {
      // With no base URLs nothing is searched and nothing is thrown, so the results stay empty.
      if (this._baseUrl.Count == 0)
      {
        return;
      }

      RoleNames tempRole = this.Role;
      RoleNames initRole = tempRole;

      for (; ; )
      {
        try
        {
          this.SearchVersion();
          break;
        }
        catch (IllegalVersionNumber exx)
        {
          // On IllegalVersionNumber the role is raised by one and persisted, then the search is
          // repeated: starting at Production, the tries run Production, Beta, T2 and T3. When the
          // next role would reach Last, the starting role is restored and persisted and the
          // exception is rethrown. Other exceptions propagate at once and leave the role of that
          // try in place.
          tempRole++;
          if (tempRole < RoleNames.Last)
          {
            this.Role = tempRole;
          }
          else
          {
            this.Role = initRole;
            throw exx;
          }
        }
      }
    }

    /// <summary>
    /// Generates a search path.
    /// </summary>
    /// <param name="role">The role for which to generate a search path.</param>
    private void PrepareSearchPaths(RoleNames role)
    {
      // Rebuilt for every role; _errorPaths collects one message per base URL rejected during this
      // call.
      this._searchPaths = new List<string>();
      this._errorPaths = new List<string>();
      for (int i = 0; i < this._baseUrl.Count; i++)
      {
        string url = this._baseUrl[i];
        if (url != null)
        {
          if (!url.EndsWith("/"))
          {
            url += '/';
          }

          if (url != null)
          {
            Uri basePath = null;
            try
            {
              basePath = new Uri(url);
              // Only plain http is accepted; any other scheme, https included, is treated like a
              // malformed URI.
              if (basePath.Scheme != "http")
              {
                throw new UriFormatException("Uri: Only http supported");
              }
            }
            catch (UriFormatException exx)
            {
              string error = exx.Message + " (" + url + ")";
              this._errorPaths.Add(error);
              // Nulling the entry removes this base URL from all later roles and from OnLine, and
              // lets SearchVersion count how many usable URLs remain.
              this._baseUrl[i] = null;
              continue;
            }

            string[] directories = InternetDirectory.GetDirectorieContents(basePath);

            //========= Find the search path
            foreach (string dir in directories)
            {
              // Keeping only links longer than the base URL drops the empty strings returned for
              // rejected links, as well as the base directory itself. A directory /apps/x/ with
              // role Beta gives the candidate /apps/x/Beta/VersionData.xml.
              if (dir.Length > url.Length)
              {
                this._searchPaths.Add(dir + role.ToString() + "/VersionData.xml");
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Search for the servers.
    /// </summary>
    protected void SearchVersion()
    {
      // Records the first role whose file holds exactly the running version; a value of Last means
      // no such file was found.
      RoleNames firstResultLevel = RoleNames.Last;

      // We look for higher versions than our own
      Version lastVersion = new Version();

      // Roles are searched from Production up to and including the current Role, so a Beta user
      // also gets Production results.
      for (RoleNames roleCounter = RoleNames.Production; roleCounter <= this.Role; roleCounter++)
      {
        VersionData currentVersionData = null;
        Version currentVersion = null;

        List<VersionData> subsequentVersions = new List<VersionData>();

        #region Search ver version list
        this.PrepareSearchPaths(roleCounter);
        bool foundSearchPath = false;
        foreach (string path in this._searchPaths)
        {
          // Candidates that do not answer, or that redirect, are skipped silently.
          if (InternetDirectory.ValidPath(new Uri(path)))
          {
            foundSearchPath = true;

            VersionData aVersionData = VersionData.GetFromWeb(path);
            // A Version string that System.Version cannot parse throws here and ends the search.
            currentVersion = new Version(aVersionData.Version);

            #region compare versions
            // Only major and minor are compared, so a file matches the running build whatever its
            // build and revision numbers are. For roles above Production, the first match ends the
            // path loop. For Production the loop continues, so the last matching file wins and
            // every file is checked for newer main versions.
            if (currentVersion.Major == VersionCurrentRunningApplication.Major &&
                currentVersion.Minor == VersionCurrentRunningApplication.Minor)
            {
              currentVersionData = aVersionData;
              if (roleCounter != RoleNames.Production)
              {
                break;
              }
            }

            //===== If we search for a higher version
            if (roleCounter == RoleNames.Production)
            {
              // A file is newer if its major is higher, or if its major is equal and its minor is
              // higher: running 6.1 collects 6.2 and 7.0 but not 6.1.5.
              if (currentVersion.Major > VersionCurrentRunningApplication.Major ||
                  (currentVersion.Major == VersionCurrentRunningApplication.Major &&
                   currentVersion.Minor > VersionCurrentRunningApplication.Minor))
              {
                subsequentVersions.Add(aVersionData);
              }
            }
            #endregion
          }
        } // foreach PATH
        #endregion

        #region Check for errors
        // These checks run only when no matching file was found for this role; if none of them
        // throws, the role contributes nothing.
        if (currentVersionData == null)
        {
          int validUrlCount = 0;
          foreach (string s in this._baseUrl)
          {
            if (s != null)
            {
              validUrlCount++;
            }
          }

          // When every base URL was rejected by the URI checks, the collected messages are joined
          // with " and " into one UrlNotFound, e.g. "msg1 (url1) and msg2 (url2)".
          if (validUrlCount == 0 && this._errorPaths.Count > 0)
          {
            string errors = string.Empty;
            for (int i = 0; i < this._errorPaths.Count; i++)
            {
              errors += this._errorPaths[i];
              if (i < this._errorPaths.Count - 1)
              {
                errors += " and ";
              }
            }
            throw new UrlNotFound(errors);
          }
          // Usable base URLs that produced no candidates at all, because the listings were
          // unreadable or empty, are reported as NoConnection.
          if (validUrlCount > 0 && this._searchPaths.Count == 0)
          {
            // No Show as new release, there is none reachable.
            throw new NoConnection("Cannot connect to the server");
          }
          // For Production only: candidates existed, but none of them answered.
          if (!foundSearchPath && roleCounter == RoleNames.Production)
          {
            throw new NoConnection("Not found a valid diretory structure");
          }
        }
        #endregion Check for errors

        else
        {
          currentVersion = new Version(currentVersionData.Version);

          #region compare versions
          // New main versions are added only when the matching Production file sets
          // ReportNewMainVersion and no main release has been added yet; each newer file is
          // flagged with SetNewMainRelease and appended.
          if (roleCounter == RoleNames.Production && currentVersionData.ReportNewMainVersion &&
              this._newRelCount == 0)
          {
            foreach (VersionData subsequentVersion in subsequentVersions)
            {
              subsequentVersion.SetNewMainRelease();
              if (Count == this._newVersions.Length) Array.Resize(ref this._newVersions, Count + 1);
              this._newVersions[Count++] = subsequentVersion;
              this._newRelCount++;
            }
          }

          // lastVersion starts at 0.0 and holds the version of the previous role handled, so a
          // role whose matching version equals that one is skipped rather than listed twice.
          if (currentVersion != lastVersion)
          {
            lastVersion = currentVersion;
            // An older server version for this major.minor becomes the best match but is not
            // listed.
            if (VersionCurrentRunningApplication > currentVersion)
            {
              this._bestMatch = currentVersionData;
            }
            else
            {
              //===== we compare versions for each founded release level==========
              if (this._releaseLevel == RoleNames.Last)
              {
                this._releaseLevel = roleCounter; // set it just one
              }

              if (VersionCurrentRunningApplication == currentVersion)
              {
                // add only to show newest version, if it is also less then the lastest
                if (firstResultLevel == RoleNames.Last)
                {
                  this._bestMatch = currentVersionData;
                  firstResultLevel = roleCounter;
                }
              }
              else
              {
                currentVersionData.SetLevel(roleCounter);
                if (Count == this._newVersions.Length) Array.Resize(ref this._newVersions, Count + 1);
                this._newVersions[Count++] = currentVersionData;
              }
            }
          }
          #endregion
        }
      }  // for each level

      // Fails only when nothing newer than the running version was listed (main-release entries
      // aside) and no role held exactly the running version; this is what makes SearchNewVersions
      // try a higher role.
      if (Count - this._newRelCount == 0)
      {
        if (firstResultLevel == RoleNames.Last)
        {
          throw new IllegalVersionNumber(VersionCurrentRunningApplication.ToString(), this);
        }
      }
    }

    /// <summary>
    /// Gets whether any of the base URLs can be reached.
    /// </summary>
    public bool OnLine
    {
      get
      {
        // Unlike PrepareSearchPaths, a malformed or non-http base URL throws here instead of being
        // skipped, with the URL appended to the message.
        List<string> httpUrls = new List<string>();
        foreach (string url in this._baseUrl)
        {
          if (url != null)
          {
            try
            {
              Uri basePath = new Uri(url);
              if (basePath.Scheme != "http")
              {
                throw new UriFormatException("Uri: Only http supported");
              }
            }
            catch (UriFormatException exx)
            {
              throw new UriFormatException(exx.Message + " (" + url + ")");
            }
            httpUrls.Add(url);
          }
        }

        // Returns true as soon as one base URL answers without a redirect; each probe can take up
        // to InternetDirectory.TimeOut.
        foreach (string dir in httpUrls)
        {
          if (InternetDirectory.ValidPath(new Uri(dir)))
          {
            return true;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// The getter of the result data. The getter searches internet if there is no current NewVersionHTTP running
    /// </summary>
    /// <returns>
    /// Current version data
    /// </returns>
    public VersionData GetCurrentVersionData()
    {
      // Searches only while nothing has been found, so later calls reuse the first result. The
      // search can throw, and the method returns null when only newer versions were found.
      if (this._bestMatch == null && this.Count == 0)
      {
        this.SearchNewVersions();
      }

      return this._bestMatch;
    }

    /// <summary>
    /// Get or set role
    /// </summary>
    public RoleNames Role
    {
      get
      {
        // Goes through the PersistentRole property, which reloads the role from disk if the cached
        // object is null.
        return this.PersistentRole.Role;
      }

      set
      {
        // Only a changed role is written, which costs file access plus the five-second pause in
        // WriteToDisk; Production and Last delete the file instead.
        if (_userRole.Role != value)
        {
          _userRole.Role = value;
          _userRole.WriteToDisk();
        }
      }
    }

    PersistentRole PersistentRole
    {
      get
      {
        if (_userRole == null)
        {
          _userRole = PersistentRole.ReadFromDisk();
        }
        return _userRole;
      }
    }

    /// <summary>
    /// Gets the highest release level that is reachable.
    /// </summary>
    /// <returns>The highest release level reachable.</returns>
    public RoleNames GetReleaseLevel()
    {
      // Meaningful only after a search; Last means no role had a version at least as new as the
      // running one.
      return this._releaseLevel;
    }

    /// <summary>
    /// Get my own current version for this application
    /// </summary>
    public Version VersionCurrentRunningApplication
    {
      get
      {
        return this._myOwnVersion;
      }
    }

    /// <summary>
    /// Get new version of numnber ix
    /// </summary>
    public VersionData this[int ix]
    {
      get
      {
        // Valid indexes run from 0 to Count-1; higher indexes inside the array return null, and
        // indexes beyond it throw.
        return this._newVersions[ix];
      }
    }

    /// <summary>
    /// Gets the number of elements.
    /// </summary>
    public int Count
    {
      // Incremented by SearchVersion for every entry appended to _newVersions, main releases
      // included, and never reset, so repeated searches keep appending.
      get;
      private set;
    }
  }
}
