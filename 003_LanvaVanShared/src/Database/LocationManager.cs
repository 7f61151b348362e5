/*
 * Keeps an in-memory map from full file path to a value loaded from each file under Location whose
 * name matches Filter, and keeps it in step with the disk through a FileSystemWatcher. Subclasses
 * supply Load, Reload and Rename; the watcher handlers decide when to call them and raise the New,
 * Delete, Initialized and DirectoryChanged events. Every read or write of the map goes through
 * _lock, and the handlers fire New and Delete events only after leaving it. Setting Location fills
 * the map, and Start must then be called before watcher events arrive.
 */
namespace LanvaVan.Shared.Database
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using LanvaVan.Utils;

    public abstract class LocationManager<T>
        where T : class
    {
        /// <summary>
        /// Guards _collection and is taken by every public accessor and watcher handler; it is
        /// reentrant, so the Location setter holding it while SetLocation takes it again is
        /// allowed.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Keyed by the full path the watcher reports, so keys from events and from directory scans
        /// must use the same form to match.
        /// </summary>
        private readonly Dictionary<string, T> _collection = new Dictionary<string, T>();
        /// <summary>
        /// Not readonly because FileSystemWatcher_Error disposes it and puts a new watcher in its
        /// place.
        /// </summary>
        private FileSystemWatcher _fileSystemWatcher = new FileSystemWatcher();
        private LocationManagerSettings<T> _settings = new LocationManagerSettings<T>();

        private string _filter;
        /// <summary>
        /// Built from _filter by the Filter setter and used to test single paths from watcher
        /// events, while directory scans pass _filter itself to GetFiles.
        /// </summary>
        private Regex _regex;

        [NonSerialized]
        private LocationEventHandler<T> _deleteEventHandler;

        [NonSerialized]
        private LocationEventHandler<T> _newEventHandler;

        [NonSerialized]
        private EventHandler _initializedEventHandler;

        private string _location;

        /// <summary>
        /// Uses the "*.nox" filter and no location, so the map stays empty until Location is set.
        /// </summary>
        public LocationManager()
            : this("*.nox")
        {
        }

        public LocationManager(string filter)
        {
            Filter = filter;
            Initialize();
        }

        /// <summary>
        /// Location is set after the filter constructor has configured the watcher, so SetLocation
        /// can assign the watcher path and load the map at once.
        /// </summary>
        public LocationManager(string location, string filter)
            : this(filter)
        {
            Location = location;
        }

        /// <summary>
        /// Configures the watcher between BeginInit and EndInit and hooks its events; it does not
        /// enable raising, which Start does.
        /// </summary>
        private void Initialize()
        {
            try
            {
                FileSystemWatcher.BeginInit();
                FileSystemWatcher.IncludeSubdirectories = true;
                FileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;
                // 16384 * 16 = 262144 bytes, so bursts of changes in deep trees are less likely to
                // overflow the buffer and raise Error.
                FileSystemWatcher.InternalBufferSize = 16384 * 16;

                SubscribeEvents();
            }
            finally
            {
                FileSystemWatcher.EndInit();
            }
        }

        public void Start()
        {
            FileSystemWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Created and Changed share one handler, which tells a new file from a known one by
        /// checking the map.
        /// </summary>
        private void SubscribeEvents()
        {
            FileSystemWatcher.Created += FileSystemWatcher_Changed;
            FileSystemWatcher.Changed += FileSystemWatcher_Changed;
            FileSystemWatcher.Deleted += FileSystemWatcher_Deleted;
            FileSystemWatcher.Error += FileSystemWatcher_Error;
            FileSystemWatcher.Renamed += FileSystemWatcher_Renamed;
        }

        private void UnsubscribeEvents()
        {
            FileSystemWatcher.Created -= FileSystemWatcher_Changed;
            FileSystemWatcher.Changed -= FileSystemWatcher_Changed;
            FileSystemWatcher.Deleted -= FileSystemWatcher_Deleted;
            FileSystemWatcher.Error -= FileSystemWatcher_Error;
            FileSystemWatcher.Renamed -= FileSystemWatcher_Renamed;
        }

        /// <summary>
        /// Rebuilds the watching from scratch: the old watcher is unhooked and disposed, a new one
        /// gets the same path and settings, and the map is reloaded from disk.
        /// </summary>
        private void FileSystemWatcher_Error(object sender, ErrorEventArgs e)
        {
            // Runs before disposal, so the handlers come off the old watcher; Initialize below
            // hooks them onto the new one.
            UnsubscribeEvents();
            lock (_lock)
            {
                _fileSystemWatcher.Dispose();
                _fileSystemWatcher = new FileSystemWatcher();
                var location = Location;
                // Clearing _location makes the first test in SetLocation pass, so the new watcher
                // always gets its path.
                _location = null;

                try
                {
                    //--- don't fire EventInitializedLocationWatcher already locked by FileSystemWatcher_Error
                    SetLocation(location, false);
                    Initialize();
                    Start();
                    // Reloads here rather than through SetLocation so the Initialized event fires
                    // once, after the lock is released.
                    InitializeCollection();
                }
                catch (IOException)
                {
                    //--- there is probably no place in Location Manager anymore
                }
                catch (ArgumentException)
                {
                    //--- location cannot be empty
                }
            }
            // Fires even when the rebuild failed and was swallowed above.
            FireInitializedEvent();
        }

        /// <summary>
        /// A tracked file renamed to a name that still matches is rekeyed in place and the method
        /// returns; a renamed directory has every tracked key beneath it rekeyed and
        /// DirectoryChanged raised; every other case falls through to the delete-then-change pair
        /// at the end.
        /// </summary>
        private void FileSystemWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            lock (_lock)
            {
                if (File.Exists(e.FullPath) && Collection.ContainsKey(e.OldFullPath))
                {
                    // For a tracked file renamed to a name outside the filter, this test fails, so
                    // the old key is dropped by the Deleted call below and the Changed call loads
                    // nothing.
                    if (_regex.IsMatch(e.FullPath))
                    {
                        Rename(Collection[e.OldFullPath], e.FullPath);
                        Collection[e.FullPath] = Collection[e.OldFullPath];
                        Collection.Remove(e.OldFullPath);
                        return;
                    }
                }
                else if (Directory.Exists(e.FullPath))
                {
                    // Only keys below the old directory plus a separator are moved, so a sibling
                    // such as "data2" is untouched when "data" is renamed.
                    Collection.Keys.Where(file => file.StartsWith(e.OldFullPath + Path.DirectorySeparatorChar)).ToList().ForEach(file =>
                        {
                            T value = Collection[file];
                            Collection.Remove(file);
                            // String.Replace changes every occurrence of the old directory path in
                            // the key, not only the leading one.
                            file = file.Replace(e.OldFullPath, e.FullPath);
                            Collection[file] = value;
                            Rename(value, file);
                        });
                    OnDirectoryChanged(e.OldFullPath, e.FullPath);
                }
            }
            // A file renamed out of the filter leaves the store as a deleted one does, and one renamed into it comes in as a created one does.
            FileSystemWatcher_Deleted(sender, new FileSystemEventArgs(WatcherChangeTypes.Deleted, Path.GetDirectoryName(e.OldFullPath), Path.GetFileName(e.OldFullPath)));
            FileSystemWatcher_Changed(sender, e);
        }

        /// <summary>
        /// Removes the deleted path and, for a deleted directory, every key beneath it, then fires
        /// one Delete event per removed value outside the lock.
        /// </summary>
        private void FileSystemWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            List<T> deleted = new List<T>();
            lock (_lock)
            {
                // A file saved again is deleted and moved back in at once; Mono raises the watcher's
                // events on thread-pool threads, so the move may come before the delete: a file that
                // is there again stays.
                Collection.Keys.Where(key => (key == e.FullPath || key.StartsWith(e.FullPath + Path.DirectorySeparatorChar)) && !File.Exists(key)).ToList().ForEach(key =>
                    {
                        var value = Collection[key];
                        Collection.Remove(key);
                        deleted.Add(value);
                    });
            }

            foreach (T value in deleted)
            {
                FireDeleteEvent(value);
            }
        }

        /// <summary>
        /// On a file path, reloads a known entry or loads a new matching one; on a created
        /// directory, waits until it can be listed and loads every untracked matching file inside.
        /// Each value found fires a New event after the lock is released.
        /// </summary>
        private void FileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            List<T> changed = new List<T>();
            lock (_lock)
            {
                if (File.Exists(e.FullPath))
                {
                    T value = default(T);
                    if (Collection.ContainsKey(e.FullPath))
                    {
                        value = Reload(Collection[e.FullPath], e.FullPath);
                        // A null from Reload keeps the old value, and an equal value is not stored
                        // again; the value still reaches the New event below unless it is null.
                        if (value != null && !value.Equals(Collection[e.FullPath]))
                        {
                            Collection[e.FullPath] = value;
                        }
                    }
                    else if (_regex.IsMatch(e.FullPath))
                    {
                        value = DelayedLoad(e.FullPath);
                        if (value != null)
                        {
                            Collection[e.FullPath] = value;
                        }
                    }

                    if (value != null)
                    {
                        changed.Add(value);
                    }
                }
                else if (Directory.Exists(e.FullPath) && e.ChangeType == WatcherChangeTypes.Created)
                {
                    // Blocks while holding _lock until the directory can be listed or is gone.
                    WaitForDirectory(e.FullPath);
                    DirectoryInfo directory = new DirectoryInfo(e.FullPath);
                    // A directory gone again before it could be read holds nothing to add.
                    foreach (var file in directory.Exists ? directory.GetFiles(_filter, SearchOption.AllDirectories) : new FileInfo[0])
                    {
                        // Skips files already tracked, since their own Created events may have
                        // been handled before the directory's.
                        if (!Collection.ContainsKey(file.FullName))
                        {
                            T value = DelayedLoad(file.FullName);
                            if (value != null)
                            {
                                Collection.Add(file.FullName, value);
                                changed.Add(value);
                            }
                        }
                    }
                }
            }

            foreach (T c in changed)
            {
                FireNewEvent(c);
            }
        }


        /// <summary>
        /// Explicit accessors store the handler in a field marked NonSerialized; the other two
        /// events below do the same.
        /// </summary>
        public event LocationEventHandler<T> DeleteEventHandler
        {
            add { _deleteEventHandler += value; }
            remove { _deleteEventHandler -= value; }
        }

        private void FireDeleteEvent(T value)
        {
            if (_deleteEventHandler != null)
            {
                _deleteEventHandler(this, new LocationEventArgs<T>(value));
            }
        }

        public event LocationEventHandler<T> NewEventHandler
        {
            add { _newEventHandler += value; }
            remove { _newEventHandler -= value; }
        }

        private void FireNewEvent(T value)
        {
            if (_newEventHandler != null)
            {
                _newEventHandler(this, new LocationEventArgs<T>(value));
            }
        }

        public event EventHandler InitializedEventHandler
        {
            add { _initializedEventHandler += value; }
            remove { _initializedEventHandler -= value; }
        }

        protected void FireInitializedEvent()
        {
            if (_initializedEventHandler != null)
            {
                _initializedEventHandler(this, EventArgs.Empty);
            }
        }

        public event ValueChangeEventHandler<string> DirectoryChanged;

        protected void OnDirectoryChanged(string oldPath, string newPath)
        {
            if (DirectoryChanged != null)
            {
                DirectoryChanged(this, new ValueChangeEventArgs<string>(oldPath, newPath));
            }
        }

        private Dictionary<string, T> Collection
        {
            get { return _collection; }
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers can enumerate it while watcher threads
        /// change the map.
        /// </summary>
        public List<KeyValuePair<string, T>> GetCollection()
        {
            lock (_lock)
            {
                return Collection.ToList();
            }
        }

        public List<T> GetCollectionValues()
        {
            lock (_lock)
            {
                return Collection.Values.ToList();
            }
        }

        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException for a path that is not in the map.
        /// </summary>
        public T GetCollectionValue(string key)
        {
            lock (_lock)
            {
                return Collection[key];
            }
        }

        public void SetCollectionValue(string key, T value)
        {
            lock (_lock)
            {
                Collection[key] = value;
            }
        }

        public bool CollectionContainsValue(T value)
        {
            lock (_lock)
            {
                return Collection.ContainsValue(value);
            }
        }

        public bool CollectionContainsKey(string key)
        {
            lock (_lock)
            {
                return Collection.ContainsKey(key);
            }
        }

        protected FileSystemWatcher FileSystemWatcher
        {
            get { return _fileSystemWatcher; }
        }

        /// <summary>
        /// Reads need no lock; the setter takes _lock and reloads the map if the path changed.
        /// </summary>
        public string Location
        {
            get
            {
                return _location;
            }
            set
            {
                lock (_lock)
                {
                    SetLocation(value, true);
                }
            }
        }

        /// <summary>
        /// Does nothing when the location, and the path the watcher already has, both equal value;
        /// otherwise it points the watcher at value, and with reinit it reloads the map and raises
        /// Initialized.
        /// </summary>
        private void SetLocation(string value, bool reinit)
        {
            if (_location == null || !_location.Equals(value) || !FileSystemWatcher.Path.Equals(value))
            {
                try
                {
                    FilePath.CreateFolderIfNotExists(value, false);
                    _location = value;
                    // The FileSystemWatcher.Path setter throws ArgumentException for an empty or
                    // missing directory, which the caller must handle.
                    FileSystemWatcher.Path = value;
                }
                finally
                {
                    // Being in finally, the reload and Initialized event still run when assigning
                    // the path threw, before the exception leaves.
                    if (reinit)
                    {
                        //--- lock required to prevent locking issue while initialize 
                        lock (_lock)
                        {
                            InitializeCollection();
                        }
                        FireInitializedEvent();
                    }
                }
            }
        }

        public LocationManagerSettings<T> Settings
        {
            get { return _settings;  }
            protected set { _settings = value; }
        }

        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                _filter = value;
                // Only '.' and '*' are translated and the pattern is anchored only at the end, so
                // "*.nox" becomes ".*\.nox$" and matches any full path ending in ".nox".
                _regex = new Regex(value.Replace(".", "\\.").Replace("*", ".*") + "$");
            }
        }

        /// <summary>
        /// Callers must hold _lock; it clears the map first, so a missing directory leaves it
        /// empty, and settings are loaded either way.
        /// </summary>
        protected void InitializeCollection()
        {
            Collection.Clear();
            if (Directory.Exists(Location))
            {
                DirectoryInfo directory = new DirectoryInfo(Location);
                foreach (var file in directory.GetFiles(_filter, SearchOption.AllDirectories))
                {
                    T value = DelayedLoad(file.FullName);
                    if (value != null)
                    {
                        Collection.Add(file.FullName, value);
                    }
                }
            }
            // For a subclass named NoteManager at C:\data the settings path is
            // C:\data\NoteManager.Settings.
            Settings = LocationManagerSettings<T>.Load(Location + Path.DirectorySeparatorChar + this.GetType().Name + ".Settings");
        }

        /// <summary>
        /// Waits for a file to become accessible, or to be gone.
        /// </summary>
        /// <param name="fileName">The name of the file to wait for.</param>
        protected void WaitForFile(string fileName)
        {
            // Callers such as DelayedLoad run under _lock, so other threads wait as long as this
            // loop does.
            FileInfo fileInfo = new FileInfo(fileName);
            bool fileNotReady = true;
            // Polls every 10 ms for as long as the file exists and cannot be opened for reading; a
            // file removed meanwhile ends the wait.
            while (fileNotReady && File.Exists(fileName))
            {
                try
                {
                    fileInfo.OpenRead().Close();
                    fileNotReady = false;
                }
                catch (IOException)
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// Waits for a directory to become accessible, or to be gone.
        /// </summary>
        /// <param name="directory">The name of the directory to wait for.</param>
        protected void WaitForDirectory(string directory)
        {
            // Same loop as WaitForFile, with a listing of the directory as the readiness test.
            DirectoryInfo directoryInfo = new DirectoryInfo(directory);
            bool directoryNotReady = true;
            while (directoryNotReady && Directory.Exists(directory))
            {
                try
                {
                    directoryInfo.GetFiles();
                    directoryNotReady = false;
                }
                catch (IOException)
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// Waits until the file can be read before Load sees it; a null result is treated by every
        /// caller as "do not track this file".
        /// </summary>
        protected T DelayedLoad(string fileName)
        {
            WaitForFile(fileName);
            return Load(fileName);
        }

        protected abstract T Load(string fullPath);
        /// <summary>
        /// Returns the value to keep for a changed file; null keeps the old one.
        /// </summary>
        protected abstract T Reload(T value, string fullPath);
        /// <summary>
        /// Called after the map moves the value to newPath, whether a file or its parent directory
        /// was renamed.
        /// </summary>
        protected abstract void Rename(T value, string newPath);
    }
}
