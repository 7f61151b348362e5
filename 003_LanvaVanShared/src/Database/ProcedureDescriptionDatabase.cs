/*
 * Keeps a shared list of procedure description managers and sends each save or delete of a
 * procedure description file through the manager whose location covers that file's folder. Every
 * manager adds itself to the list in its constructor, and the three sealed singletons each create
 * one manager when their type is initialized. Save and delete hold the registry lock, then the
 * chosen manager's lock, so the file operation and any update to that manager's collection happen
 * together. A file outside every location is still saved or deleted, but no collection is updated.
 * The manager base class also loads files, returning a placeholder when loading fails, and
 * refreshes deactivated items on reload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using LanvaVan.Utils;
using Microsoft.VisualBasic.FileIO;

namespace LanvaVan.Shared.Database
{
	public static class ProcedureDescriptionDatabase 
	{
		/// <summary>
		/// Held for the whole of a save or delete, so scanning the managers and writing or deleting
		/// the file happen as one step.
		/// </summary>
		private static readonly object SynchronizeObject = new object();

	    private static readonly List<ProcedureDescriptionManager> _managers = new List<ProcedureDescriptionManager>();

	    /// <summary>
	    /// Returns the live list, not a copy, so managers added by constructors elsewhere are
	    /// visible here.
	    /// </summary>
	    public static List<ProcedureDescriptionManager> Managers
	    {
	        get { return _managers; }
	    }

		/// <summary>
		/// Save an item to an existing filename.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static void SaveProcedureDescription(ProcedureDescription pd)
		{
	        // Uses the item's current FileName as the target; a null or empty FileName makes the
	        // overload return without saving.
	        SaveProcedureDescription(pd, pd.FileName);
		}

	    /// <summary>
		/// Save an item to a new file and change the assosciated filename.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
        public static void SaveProcedureDescription(ProcedureDescription pd, string filename)
		{
            lock (SynchronizeObject)
		    {
		        if (pd == null)
		            return;

                if (string.IsNullOrEmpty(filename))
                    return;

                ProcedureDescriptionManager manager = null;
                // Picks the first manager whose Location is a prefix of the target folder, so
                // subfolders match. For example, with Location "C:\Data", the file
                // "C:\Data\Sub\a.nox" has folder "C:\Data\Sub", which starts with "C:\Data". When
                // locations nest, registration order decides which manager matches.
                foreach (var m in Managers)
                {
                    if (m == null) 
                        continue;
                    lock (m)
                        if (m.Location != null && Path.GetDirectoryName(filename).StartsWith(m.Location) == true)
                        {
                            manager = m;
                            break;
                        }
                }

                if (manager != null)
                {
                    lock (manager)
                    {
                        // Deactivated items are refused before anything is written, and the check
                        // runs while the manager is locked.
                        if (pd.NeedsActivation)
                            throw new ArgumentException("Trying to save a Deactivated procedure");

                        pd.Sync();
                        // Only this branch creates the folder, because the target may be a
                        // subfolder of the manager's location that does not exist yet.
                        Directory.CreateDirectory(Path.GetDirectoryName(filename));
                        ProcedureDescription.UnsafeLoader.Save(pd, filename, ProcedureDescription.lockObject);
                        // Records the item under the target filename, so after a save-as the
                        // manager tracks the new path.
                        manager.SetCollectionValue(filename, pd);
                    }
                }
                else
                {
                    // No manager covers the folder, so the file is written and no collection is
                    // updated.
                    if (pd.NeedsActivation)
                        throw new ArgumentException("Trying to save a Deactivated procedure");

                    pd.Sync();
                    ProcedureDescription.UnsafeLoader.Save(pd, filename, ProcedureDescription.lockObject);
                }
		    }

		}

	    /// <summary>
		/// Delete the file of an item by moving it to the recycle bin.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static void DeleteProcedureDescription(ProcedureDescription pd)
		{
			lock (SynchronizeObject)
			{
                if (pd == null)
                    return;

                if (string.IsNullOrEmpty(pd.FileName))
                    return;

			    ProcedureDescriptionManager manager = null;
                // The match here is stricter than in save: the file's folder must equal Location
                // exactly, so a file in a subfolder falls to the no-manager branch. Both branches
                // delete in the same way; the manager only adds its lock.
                foreach (var m in Managers)
                {
                    lock (m)
                        if ((m.Location != null) && (m.Location.Equals(Path.GetDirectoryName(pd.FileName))))
                        {
                            manager = m;
                            break;
                        }
                }

	            if (manager != null)
	            {
                    // Moves the file to the recycle bin and shows only error dialogs; a file that
                    // no longer exists is skipped without error.
                    lock (manager)
                        if (File.Exists(pd.FileName))
                            FileSystem.DeleteFile(pd.FileName, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
	            }
	            else
	            {
                    if (File.Exists(pd.FileName))
                        FileSystem.DeleteFile(pd.FileName, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
	            }
			}
		}
	}

	public sealed class DataDatabase : ProcedureDescriptionManager
    {
        /// <summary>
        /// Created once when the type is initialized, and the base constructor registers it with
        /// the save and delete routing. The converter throws ApplicationException if it is called
        /// before a real one is assigned through ConvertMethod.
        /// </summary>
        private static readonly DataDatabase _instance =
            new DataDatabase(delegate
            {
                throw new ApplicationException("No converter available");
            });

        private DataDatabase(ProcedureDescription.ConvertMethodDelegate convertMethod)
            : base(convertMethod)
        {
        }

        //This class is a singelton class. Collectionbinding does not work on static classes,
        // therefore this singelton implementation was chosen.
        public static DataDatabase Instance
        {
            get
            {
                return _instance;
            }
        }
    }

    public sealed class ProcedureDatabase : ProcedureDescriptionManager
    {
        /// <summary>
        /// Same singleton pattern as the data database: registered on creation, with a throwing
        /// converter until one is assigned.
        /// </summary>
        private static readonly ProcedureDatabase _instance =
            new ProcedureDatabase(delegate
            {
                throw new ApplicationException("No converter available");
            });

        private ProcedureDatabase(ProcedureDescription.ConvertMethodDelegate convertMethod)
            : base(convertMethod)
        {
        }

        //This class is a singelton class. Collectionbinding does not work on static classes,
        // therefore this singelton implementation was chosen.
        public static ProcedureDatabase Instance
        {
            get
            {
                return _instance;
            }
        }
		
    }

    public sealed class StandardDatabase : ProcedureDescriptionManager
    {
        /// <summary>
        /// Same singleton pattern: registered on creation, with a throwing converter until one is
        /// assigned.
        /// </summary>
        private static readonly StandardDatabase _instance =
            new StandardDatabase(delegate
            {
                throw new ApplicationException("No converter available");
            });

        private StandardDatabase(ProcedureDescription.ConvertMethodDelegate convertMethod)
            : base(convertMethod)
        {
        }

        //This class is a singelton class. Collectionbinding does not work on static classes,
        // therefore this singelton implementation was chosen.
        public static StandardDatabase Instance
        {
            get
            {
                return _instance;
            }
        }
    }

    public abstract class ProcedureDescriptionManager : LocationManager<ProcedureDescription>
    {

        public ProcedureDescriptionManager(ProcedureDescription.ConvertMethodDelegate convertMethod)
        {
            ConvertMethod = convertMethod;
            // Registration is what lets the static save and delete find this manager by its
            // Location.
            ProcedureDescriptionDatabase.Managers.Add(this);
        }

        ~ProcedureDescriptionManager()
        {
            ProcedureDescriptionDatabase.Managers.Remove(this);
        }

	    private ProcedureDescription.ConvertMethodDelegate _convertMethod;

        public ProcedureDescription.ConvertMethodDelegate ConvertMethod 
        {
            get { return _convertMethod; }
            // Also copies the new converter onto every item already in the collection, so loaded
            // items and later loads use the same converter.
            set
            {
                _convertMethod = value;
                foreach (ProcedureDescription pd in GetCollectionValues())
                {
                    pd.ConvertMethod = _convertMethod;
                }
            }
        }

	    /// <summary>
	    /// Keeps an existing FileName; otherwise builds Location plus the filtered Text plus
	    /// ".nox". For example, Text "Pump test" and Location "C:\Data" give "C:\Data\Pump
	    /// test.nox", which is then passed to FilePath.CreateUniqueFileName.
	    /// </summary>
	    public string CreateUniqueFileName(ProcedureDescription pd)
	    {
	        string path = pd.FileName;
	        if (string.IsNullOrEmpty(path))
	            path = Location + Path.DirectorySeparatorChar + FilePath.FilterInvalidFileCharacters(pd.Text) + ".nox";
	        return FilePath.CreateUniqueFileName(path);
	    }

	    /// <summary>
	    /// A load failure never leaves this method: it returns a placeholder titled "Error loading
	    /// for 'file name'", carrying the exception message as a remark and the original path as
	    /// its FileName.
	    /// </summary>
	    protected override ProcedureDescription Load(string fullPath)
	    {
	        try
	        {
                return ProcedureDescription.Load(fullPath, false, ConvertMethod, null);
	        }
	        catch (Exception e)
	        {
	            ExtendedSequence seq = new ExtendedSequence(String.Format("Error loading for '{0}'", Path.GetFileName(fullPath)));
                seq.Remarks = new [] {e.Message};
	            ProcedureDescription placeholder = new ProcedureDescription(seq);
	            placeholder.FileName = fullPath;
	            return placeholder;
	        }

	    }

	    /// <summary>
	    /// Only items that still need activation are synced from DelayedLoad; all other items are
	    /// returned unchanged.
	    /// </summary>
	    protected override ProcedureDescription Reload(ProcedureDescription value, string fullPath)
	    {
            if ((value.NeedsActivation))
	            value.Sync(DelayedLoad(fullPath));
	        return value;
	    }

	    /// <summary>
	    /// Only updates the tracked FileName; no file is moved here.
	    /// </summary>
	    protected override void Rename(ProcedureDescription value, string newPath)
	    {
            value.FileName = newPath;
	    }
    }
}
