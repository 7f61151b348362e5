using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;

using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

using System.ComponentModel;

using LanvaVan.Shared.Database;

namespace LanvaVan.Shared
{
	/// <summary>
	/// Describes a measurement procedure together with its stored earlier versions
	/// and provides loading and activation from file.
	/// </summary>
	[Serializable]
	public class ProcedureDescription
	{
		/// <summary>
		/// Inner class for ProcedureDescription
		/// providing saving of the header and the full procedure into one file
		/// </summary>
		public class UnsafeLoader
		{
			///<summary>
			/// WARNINGS:
			/// 	- If serializing runs out of memory, executed commands are stripped from the ExecCommand tree and saving is retried once.
			/// 	- The ProcedureDescription needs to be activated for that retry.
			///</summary>
			/// <param name="pd">Object to be serialized.</param>
			/// <param name="fileName">The file the object will be serialized into.</param>
			public static void Save(ProcedureDescription pd, string fileName)
			{
			    Save(pd, fileName, _lockObject);
			}

		    ///<summary>
		    /// WARNINGS:
		    /// 	- If serializing runs out of memory, executed commands are stripped from the ExecCommand tree and saving is retried once.
		    /// 	- The ProcedureDescription needs to be activated for that retry.
		    ///</summary>
		    /// <param name="pd">Object to be serialized.</param>
		    /// <param name="fileName">The file the object will be serialized into.</param>
		    /// <param name="lockObject">specify a custom lockObject for thread safety</param>
		    public static void Save(ProcedureDescription pd, string fileName, object lockObject)
			{
                lock (lockObject)
                {
                    var retry = false;

                    while (true)
                    {
                        try
                        {
                            var tempFile = Path.GetTempFileName();
                            using (FileStream fs = new FileStream(tempFile, FileMode.Create))
                            {
                                BinaryFormatter bf = new BinaryFormatter()
                                {
                                    AssemblyFormat = FormatterAssemblyStyle.Simple,
                                    Context = new StreamingContext(StreamingContextStates.File)
                                };

                                var exeCommand = pd.ExecCommand;
                                var origCommand = pd.OriginalExecCommand;
                                var repository = pd.Repository;
                                var events = pd.Events;

                                pd.ExecCommand = null;
                                pd.OriginalExecCommand = null;
                                pd.Repository = null;
                                pd.Events = null;

                                try
                                {
                                    bf.Serialize(fs, pd);
                                }
                                finally
                                {
                                    pd.ExecCommand = exeCommand;
                                    pd.OriginalExecCommand = origCommand;
                                    pd.Repository = repository;
                                    pd.Events = events;
                                }

                                bf.Serialize(fs, pd);
                            }

                            if (File.Exists(fileName))
                            {
                                File.Delete(fileName);
                            }

                            File.Move(tempFile, fileName);

                            return;

                        }
                        catch (Exception exception)
                        {
                            if (!(exception is OutOfMemoryException || exception is IndexOutOfRangeException))
                            {
                                throw;
                            }

                            if (retry || pd.ExecCommand == null || pd.NeedsActivation)
                            {
                                throw;
                            }

                            CommandHelper.Strip(pd.ExecCommand);
                            retry = true;
                        }
                    }
                }
			}

            private static readonly object _lockObject = new object();
		}




        ///<summary>
        /// Delegate methods that allows the conversion of the deserialized object to a ProcedureDescription.
        ///</summary>
        /// <param name="o">The object deserialized from file.</param>
        public delegate ProcedureDescription ConvertMethodDelegate(object o);
		/// <summary>
        /// Occurs when preconvert of procedure description was started
		/// </summary>
        public static event EventHandler LoadConvertStarted;
		/// <summary>
        /// Invokes the preconvert start event
		/// </summary>
        /// <param name="file">the file name</param>
        protected static void OnLoadConvertStarted(string file)
        {
            if (LoadConvertStarted != null)
            {
                LoadConvertStarted(file, new EventArgs());
            }
        }
		/// <summary>
        /// Occurs when preconvert of procedure description has finished
		/// </summary>
        public static event EventHandler LoadConvertFinished;
    	/// <summary>
    	/// Invokes the preconvert finished event
    	/// </summary>
        /// <param name="file">the file name</param>
        protected static void OnLoadConvertFinished(string file)
        {
            if (LoadConvertFinished != null)
            {
                LoadConvertFinished(file, new EventArgs());
            }
        }
		/// <summary>
        /// Occurs when the progress of reading the header has changed
		/// </summary>
        public static event ProgressChangedEventHandler LoadHeaderProgress;
    	/// <summary>
    	/// Invokes the load header progress event
    	/// </summary>
        /// <param name="file">the file name</param>
        /// <param name="args">the progress arguments</param>
        protected static void OnLoadHeaderProgress(string file, ProgressChangedEventArgs args)
        {
            if (LoadHeaderProgress != null)
            {
                LoadHeaderProgress(file, args);
            }
        }
		/// <summary>
        /// Occurs when the progress of loading has changed
		/// </summary>
        public static event ProgressChangedEventHandler LoadProgress;
    	/// <summary>
    	/// Invokes the load progress event
    	/// </summary>
    	/// <param name="file">the file name</param>
    	/// <param name="args">the progress arguments</param>
        protected static void OnLoadProgress(string file, ProgressChangedEventArgs args)
        {
            if (LoadProgress != null)
            {
                LoadProgress(file, args);
            }
        }
		/// <summary>
        /// Occurs when the procedure description has been loaded completely
		/// </summary>
        public static event EventHandler LoadFinished;
    	/// <summary>
    	/// Invokes the finished loading event
    	/// </summary>
        /// <param name="file">the file name</param>
        protected static void OnLoadFinished(string file)
        {
            if (LoadFinished != null)
            {
                LoadFinished(file, new EventArgs());
            }
        }

        /// <summary>
		/// ctor
        /// </summary>
        /// <param name="command">first Command</param>
		public ProcedureDescription(IExecCommand command)
        {
            ExecCommand = command;
            PlotPreview = new PlotPreview();
	        Sync();
        }
        /// <summary>
        /// ctor for ExtendedSequence
        /// </summary>
        /// <param name="extendedSequence">first ExtendedSequence</param>
        public ProcedureDescription(ExtendedSequence extendedSequence) : this((IExecCommand)extendedSequence) {
        }

        /// <summary>
        /// ctor copy constructor
        /// </summary>
        /// <param name="proceduredescription">the procedure description that must be copied</param>
		public ProcedureDescription(ProcedureDescription proceduredescription)
            : this(proceduredescription.ExecCommand)
        {
        }

        #region ProcedureDescription properties getter and setter
        /// <summary>
        /// name of procedure description
        /// </summary>
        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }
        /// <summary>
        /// description of the procedure
        /// </summary>
        public string Text
        {
            get { return _text; }
            private set { _text = value; }
        }
        /// <summary>
        /// the version of this procedure description at the time of its creation
        /// </summary>
        [Obsolete("Obsolete",true)]
        public Version Version
        {
            get { return _version; }
            private set { _version = value; }
        }
        /// <summary>
        /// estimated duration of the procedure in minutes
        /// </summary>
        public double EstimatedDuration
        {
            get { return _estimatedDuration; }
            set { _estimatedDuration = value; }
        }
        /// <summary>
        /// time of the creation of the procedure
        /// </summary>
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            private set { _timeStamp = value; }
        }
        /// <summary>
        /// time of the last modification
        /// </summary>
        public DateTime ModifiedTimeStamp
        {
            get { return _modifiedTimeStamp; }
            private set { _modifiedTimeStamp = value; }
        }
        /// <summary>
        /// instrument description (serialnumber) this procedure is bound to
        /// </summary>
        public string Instrument
        {
            get { return _instrument; }
            private set { _instrument = value; }
        }
        /// <summary>
        /// the instrument description this procedure was created for
        /// </summary>
        public string InstrumentDescription
        {
            get { return _instrumentDescription; }
            set { _instrumentDescription = value; }
        }
        /// <summary>
        /// A summary of the saved earlier versions of the procedure
        /// </summary>
        public List<ProcedureDescriptionSummary> RepositorySummary
        {
            get { return _repositorySummary; }
            set { _repositorySummary = value; }
        }
        /// <summary>
        /// the current execCommand
        /// </summary>
        public IExecCommand ExecCommand
        {
            get
            {
                if (_execCommand == null)
                {
                    Activate();
                }
                return _execCommand;
            }
            set { _execCommand = value; }
        }
        /// <summary>
        /// the initial execCommand as loaded from file
        /// </summary>
        public IExecCommand OriginalExecCommand
        {
            get
            {
                if (_originalExecCommand == null)
                {
                    Activate();
                }
                return _originalExecCommand;
            }
            set { _originalExecCommand = value; }
        }
        /// <summary>
        /// complete repository of ExecCommands
        /// </summary>
        public Dictionary<DateTime, IExecCommand> Repository
        {
            get
            {
                if (_repository == null)
                {
                    Activate();
                }
                return _repository;
            }
            set { _repository = value; }
        }

        /// <summary>
        /// user's remarks
        /// </summary>
        [Editor(typeof(RemarksEditor), typeof(UITypeEditor))]
        public string[] Remarks
        {
            get { return _remarks; }
            set { _remarks = value; }
        }
        /// <summary>
        /// star rating from 0 to 5
        /// </summary>
        public int Rating
        {
            get { return _rating; }
            set
            {
                if (value < 0 || value > 5)
                    throw new ArgumentOutOfRangeException("Rating", "Star rating must be between 0 and 5.");

                _rating = value;
            }
        }
        /// <summary>
        /// Preview plot information
        /// </summary>
        public PlotPreview PlotPreview { get; private set; }
        /// <summary>
        /// A collection of tags the will make it easier to search
        /// </summary>
        public ICollection<string> Tags { get; set; }
        #endregion
        #region ProcedureDescription - activation, conversion, filename etc...
        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        /// <value>The file name.</value>
        public string FileName
        {
            get { return _filename; }
            set { _filename = value; }
        }
        /// <summary>
        /// Gets the needs activation.
        /// The converted ProcedureDescription needs to be activated after read from file
        /// It is quit destructive to access data this way - to CallActivate to access this data
        /// </summary>
        /// <value>The needs activation.</value>
        public bool NeedsActivation
        {
            get { return _needsActivation; }
            private set { _needsActivation = value; }
        }
        /// <summary>
        /// Gets or sets the convert method with which the ProcedureDescription has been converted.
        /// </summary>
        /// <value>The convert method.</value>
        public ConvertMethodDelegate ConvertMethod
        {
            get { return _convertMethod; }
            set { _convertMethod = value; }
        }
        /// <summary>
        /// Gets a value indicating whether this <see cref="ProcedureDescription"/> needs conversion.
        /// </summary>
        /// <value><c>true</c> if needs conversion; otherwise, <c>false</c>.</value>
        public bool NeedsConversion
        {
            get { return _needsConversion; }
            private set { _needsConversion = value; }
        }
        public bool IsConverted
        {
            get
            {
                return _isConverted;
            }
            private set
            {
                _isConverted = value;
            }
        }
        /// <summary>
        /// Gets or sets the result events of the procedure.
        /// </summary>
        public List<ResultInfo> Events
        {
            get { return _events; }
            set { _events = value; }
        }

        #endregion

        #region new Repository
        /// <summary>
        /// Reverts the <see cref="ProcedureDescription"/> to the version indicated by <paramref name="entry"/>.
        /// </summary>
        /// <param name="entry">The <see cref="ProcedureDescriptionSummary"/> containing the version to revert to.</param>
        /// <returns>True if the operation succeeds, otherwise false</returns>
        public bool RepositoryRevert(ProcedureDescriptionSummary entry)
        {
            var wasInactive = NeedsActivation;

            Activate();

            if (!RepositorySummary.Contains(entry))
            {
                if (wasInactive)
                {
                    Deactivate();
                }

                return false;
            }

            ExecCommand = ExecCommandBase.Clone(Repository[entry.TimeStamp]);

            var toRemove = new List<DateTime>();
            foreach (DateTime date in Repository.Keys)
            {
                if (date > entry.TimeStamp)
                {
                    toRemove.Add(date);
                }
            }

            foreach (DateTime date in toRemove)
            {
                Repository.Remove(date);
            }

            Sync();

            ProcedureDescriptionDatabase.SaveProcedureDescription(this);

            if (wasInactive)
            {
                Deactivate();
            }

            return true;
        }
        /// <summary>
        /// Archives the <see cref="ProcedureDescription"/> in its current state.
        /// </summary>
        /// <returns>True if the operation succeeds, otherwise false</returns>
        public bool RepositoryStore()
        {
            var wasInactive = NeedsActivation;

            Activate();

            if (ExecCommand == null)
            {
                if (wasInactive)
                {
                    Deactivate();
                }

                return false;
            }

            if (Repository == null)
            {
                Repository = new Dictionary<DateTime, IExecCommand>();
            }

            Repository.Add(DateTime.Now, ExecCommandBase.Clone(ExecCommand));
            Sync();

            ProcedureDescriptionDatabase.SaveProcedureDescription(this);

            if (wasInactive)
            {
                Deactivate();
            }

            return true;
        }

        /// <summary>
        /// Deletes the given earlier version from the repository.
        /// </summary>
        /// <param name="entries">List of entries to delete.</param>
        /// <returns>True if the operation succeeds, otherwise false</returns>
        public bool RepositoryDelete(List<ProcedureDescriptionSummary> entries)
        {
            var wasInactive = NeedsActivation;

            Activate();

            if (Repository == null)
            {
                if (wasInactive)
                {
                    Deactivate();
                }

                return false;
            }

            foreach (var entry in entries)
            {
                if (RepositorySummary.Contains(entry))
                {
                    Repository.Remove(entry.TimeStamp);
                }
            }

            Sync();

            ProcedureDescriptionDatabase.SaveProcedureDescription(this);

            if (wasInactive)
            {
                Deactivate();
            }

            return true;
        }

        /// <summary>
        /// Synchronizes with exec command.
        /// </summary>
        /// <param name="pd">The pd.</param>
        public void Sync(ProcedureDescription pd)
        {
            Name = pd.Name;
            Text = pd.Text;
            TimeStamp = pd.TimeStamp;
            ModifiedTimeStamp = pd.ModifiedTimeStamp;
            Remarks = pd.Remarks;
            Instrument = pd.Instrument;
            InstrumentDescription = pd.InstrumentDescription;
            RepositorySummary = pd.RepositorySummary;

            ExecCommand = null;
            OriginalExecCommand = null;

            NeedsActivation = true;

            VersionCreated = pd.VersionCreated;
            VersionModified = pd.VersionModified;
            PlotPreview = pd.PlotPreview;
        }
        /// <summary>
        /// Synchronizes this instance.
        /// </summary>
        public void Sync()
        {
            Name = ExecCommand.Name;
            Text = ExecCommand.Text;
            TimeStamp = ExecCommand.TimeStamp;

            var es = ExecCommand as ExtendedSequence;
            if (es != null)
            {
                ModifiedTimeStamp = es.ModifiedTimeStamp;
                Remarks = es.Remarks;
                Instrument = es.Instrument;
                InstrumentDescription = es.InstrumentDescription;
                VersionCreated = es.VersionCreated;
                VersionModified = es.VersionModified;
            }

            RepositorySummary.Clear();

            if (Repository != null)
            {
                foreach (var entry in Repository)
                {
                    if (entry.Value is ExtendedSequence)
                    {
                        RepositorySummary.Add(new ProcedureDescriptionSummary(entry.Value.Text, entry.Key, ((ExtendedSequence)entry.Value).Remarks, Instrument, InstrumentDescription));
                    }
                    else
                    {
                        RepositorySummary.Add(new ProcedureDescriptionSummary(entry.Value.Text, entry.Key, new string[] { }, Instrument, InstrumentDescription));
                    }
                }
            }

            RepositorySummary.Sort();
        }

        /// <summary>
        /// Sets original the execcommand as the current state of the procedure.
        /// </summary>
        public void RevertToOriginalCommand()
        {
            var originalCommand = OriginalExecCommand;

            if (originalCommand == null)
            {
                return;
            }

            OriginalExecCommand = null;
            ExecCommand = originalCommand;
        }
        #endregion

        ///<summary>
        /// Activates this instance.
        ///</summary>
        ///<param name="binder"></param>
		public void Activate(SerializationBinder binder=null)
        {
            lock (lockObject)
            {
                if (NeedsActivation)
                {
                    var pd = Load(FileName, true, ConvertMethod, binder);

                    if (pd == null)
                    {
                        return;
                    }

                    ExecCommand = pd.ExecCommand;
                    OriginalExecCommand = pd.OriginalExecCommand;
                    Repository = pd.Repository;
                    Events = pd.Events;

                    NeedsActivation = false;
                }
            }
        }
        /// <summary>
        /// Deactivates this instance.
        /// </summary>
		public void Deactivate()
		{
            lock (lockObject)
            {
                ExecCommand = null;
                OriginalExecCommand = null;
                Repository = null;
                Events = null;

                NeedsActivation = true;
            }
		}

        /// <summary>
        /// If the Procedure Description is already activated
        /// it returns the OriginalExecCommand
        /// or null
        /// without activating it
        /// </summary>
        /// <returns></returns>
        public IExecCommand GetOriginalExecCommandNoActivate()
        {
            return _originalExecCommand;
        }





        /// <summary>
        /// Converts the specified o.
        /// </summary>
        /// <param name="o">The deserialized object.</param>
        /// <param name="activate">if set to <c>true</c> [activate].</param>
        /// <param name="convertMethod">The convert method.</param>
        /// <param name="fileName"></param>
		private static ProcedureDescription Convert(object o, bool activate, ConvertMethodDelegate convertMethod, string fileName)
        {
            if (o == null)
            {
                return null;
            }

        	var p = o as ProcedureDescription;

			if (p != null)
			{
				p.NeedsConversion = false;
				p.IsConverted = false;
			}
			else
			{
                OnLoadConvertStarted(fileName);
				p = convertMethod(o);
                OnLoadConvertFinished(fileName);

				p.NeedsConversion = false;
				p.IsConverted = true;
			}

			return p;
        }

        /// <summary>
        /// Loads the specified o.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="activate">if set to <c>true</c> [activate].</param>
        /// <param name="convertMethod"></param>
        /// <param name="binder">Binds the file's types; without it only the types procedure and data files hold are read.</param>
        /// <returns>Returns a ProcedureDescription</returns>
		public static ProcedureDescription Load(string fileName, bool activate, ConvertMethodDelegate convertMethod, 
                                                SerializationBinder binder=null)
        {
            lock (lockObject)
            {
                ProcedureDescription pd = null;
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    if (fs.Length == 0)
                    {
                        EcoTrace.TraceError(string.Join(Environment.NewLine, new[] { fileName + " had no bytes in it." }));
                        return null;
                    }

                    try
                    {
                        var bf = new BinaryFormatter
                        {
                            AssemblyFormat = FormatterAssemblyStyle.Simple,
                            Context = new StreamingContext(StreamingContextStates.File),
                            Binder = binder ?? FileTypesBinder
                        };

                        if (!activate)
                        {
                            bf.SurrogateSelector = new ProcedureDescriptionSurrogate();
                        }

                        var deserialized = SerializeHelper.Deserialize<object>(fs, bf,
                    (sender, args) =>
                    {
                        if (activate)
                        {
                            OnLoadProgress(fileName, args);
                        }
                        else
                        {
                            OnLoadHeaderProgress(fileName, args);
                        }
                    }
                            );

                        pd = Convert(deserialized, activate, convertMethod, fileName);

                        //IF you have an ExtendedSequence in your procedure description
                        //we need to unsubscribe the surrogate and load the original object
                        if ((fs.Length != fs.Position) && activate)
                        {
                            bf.SurrogateSelector = null; //original ExecCommand

                            var original = SerializeHelper.Deserialize<object>(fs, bf, (sender, args) => OnLoadProgress(fileName, args));

                            pd = Convert(original, activate, convertMethod, fileName);
                        }

                        pd.NeedsActivation = !activate;
                        pd.ConvertMethod = convertMethod;
                        pd.FileName = fileName;
                    }
                    catch (Exception)
                    {
                        Version version = Assembly.GetExecutingAssembly().GetName().Version;
                        if (pd != null && pd.VersionModified != null && pd.VersionModified > version)
                        {
                            throw new ProcedureDescriptionVersionMismatchException() { ProcedureDescriptionVersion = pd.VersionModified };
                        }

                        throw;
                    }
                    finally
                    {
                        fs.Close();
                        OnLoadFinished(fileName);
                    }
                }

                return pd;
            }
        }

        ///<summary>
        /// Fixes the command state for mdi graphics loading
        ///</summary>
        ///<param name="command"></param>
        private void FixCommandState(IExecCommand command)
        {
            if (command == null)
            {
                return;
            }

            foreach (IExecCommand c in command.Commands)
            {
                FixCommandState(c);
            }

            if (command is ExecCommandSequence)
            {
                foreach (IExecCommand c in command.Commands)
                {
                    if (c.CommandState == CommandState.Done)
                    {
                        (command as ExecCommandBase).CommandState = CommandState.Done;
                        break;
                    }
                }
            }
        }
        ///<summary>
        /// Provides deserialize help method for ProcedureDescriptionSummary in old ProcedureDescription files
        ///</summary>
        ///<param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_repositorySummary == null)
            {
                _repositorySummary = new List<ProcedureDescriptionSummary>();
            }

            FixCommandState(_execCommand);

            if (PlotPreview == null)
            {
                PlotPreview = new PlotPreview();
            }
        }

        #region private sync members
        [Description("The application version when the procedure was created" )]
        public Version VersionCreated
        {
            get
            {
                if (_versionCreated == null)
                    _versionCreated = new Version(0,0);

                return _versionCreated;
            }
            set { _versionCreated = value; }
        }

        [Description("The application version when the procedure was modified")]
        public Version VersionModified
        {
            get
            {
                if (_versionModified == null)
                    _versionModified = new Version(0,0);

                return _versionModified;
            }
            set { _versionModified = value; }
        }

        public static object lockObject = new object();

        /// <summary>
        /// The types procedure and data files hold: the program's own and these of the framework.
        /// </summary>
        private static readonly SerializationBinder FileTypesBinder = new AllowedTypesSerializationBinder(
            new[] { "LanvaVan", "LanvaVan.Shared" },
            new[]
            {
                "mscorlib:System.Object", "mscorlib:System.String", "mscorlib:System.Boolean", "mscorlib:System.Int32",
                "mscorlib:System.Double", "mscorlib:System.DateTime", "mscorlib:System.Version",
                "mscorlib:System.UnitySerializationHolder", "mscorlib:System.Reflection.BindingFlags",
                "mscorlib:System.Collections.ArrayList", "mscorlib:System.Collections.Hashtable",
                "mscorlib:System.Collections.Generic.List`1", "mscorlib:System.Collections.Generic.Dictionary`2",
                "mscorlib:System.Collections.Generic.KeyValuePair`2", "mscorlib:System.Collections.Generic.GenericEqualityComparer`1",
                "mscorlib:System.Collections.Generic.ObjectEqualityComparer`1", "mscorlib:System.Collections.Generic.EnumEqualityComparer`1",
                "System:System.IO.Ports.Handshake", "System:System.IO.Ports.Parity", "System:System.IO.Ports.StopBits",
                "System.Drawing:System.Drawing.Color", "System.Drawing:System.Drawing.FontStyle",
                "System.Drawing:System.Drawing.Drawing2D.DashStyle"
            });

        private string _name;
        private string _text;
        [NonSerialized]
        [UpgraderNull("1.6")]
        private Version _version;
        private double _estimatedDuration;
        private DateTime _timeStamp;
        private DateTime _modifiedTimeStamp;
        private string _instrument = String.Empty;
        private string _instrumentDescription;
        private List<ProcedureDescriptionSummary> _repositorySummary = new List<ProcedureDescriptionSummary>();

        public IExecCommand _execCommand;
        private IExecCommand _originalExecCommand;
        private Dictionary<DateTime, IExecCommand> _repository;
        private string[] _remarks;
        private int _rating;

        [NonSerialized]
        private string _filename;
        [NonSerialized]
        private bool _needsActivation;
        [NonSerialized]
        private ConvertMethodDelegate _convertMethod;
        [NonSerialized]
        private bool _needsConversion;
        [NonSerialized]
        private bool _isConverted;
        private List<ResultInfo> _events;
        private Version _versionCreated;
        private Version _versionModified;

        #endregion
    }
}
