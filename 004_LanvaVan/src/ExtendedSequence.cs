/*
 * Extends a command sequence with options, a sampler, memory figures, remarks, revision versions
 * and a list of end commands. The constructor registers two output parameters, which the
 * Instrument and InstrumentDescription properties read and write by name. EndStatusAutolab is a
 * view over an FHGetSetValues entry in EndCommands, created on first access. After the base
 * completion, OnComplete runs the end commands in order. When an object from an older assembly
 * version is deserialized, it is passed through version fixers and its missing instrument
 * parameters are added back.
 */
#region Using

using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Collections.Generic;

using LanvaVan.Renteria;
using LanvaVan.Renteria.Commands;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.Ats;
using LanvaVan.Renteria.SamplerEditor;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Utils.Sequencer;
using System.Reflection;
using System.Runtime.Serialization;

#endregion

namespace LanvaVan
{
    [Serializable()]
    public class ExtendedSequence : ExecCommandSequence, IOptionSupport, IGlobalSamplerSupport, ILocalSamplerSupport
    {
        /// <summary>
        /// Basic parameter names
        /// </summary>
        public class ParameterNames
        {
            public const string Instrument = "Instrument";
            public const string InstrumentDescription = "InstrumentDescription";
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public ExtendedSequence()
        {
            // ViewDataID and Name are fixed identifiers, and FullyQualifiedName stores the
            // assembly-qualified type name. VersionCreated records the assembly version at
            // construction.
            LocalizedText = Name = "ExtendedSequence"; ViewDataID = "ExtendedSequence";
            FullyQualifiedName = this.GetType().AssemblyQualifiedName;
            VersionCreated = GetCurrentVersion();
            // Both parameters are outputs with a fresh ParameterObject. SetParent on the
            // collection then links both of them to this sequence.
            CommandParameters13.Add(new CommandParameter(ParameterNames.Instrument, ParameterNames.Instrument, new ParameterObject(), IParameterDirection.Out));
            CommandParameters13.Add(new CommandParameter(ParameterNames.InstrumentDescription, ParameterNames.InstrumentDescription, new ParameterObject(), IParameterDirection.Out));
            CommandParameters13.SetParent(this);
        }
        /// <summary>
        /// The default constructor runs first, so the instrument parameters exist before Text is
        /// set.
        /// </summary>
        public ExtendedSequence(string text) : this()
        {
            Text = text;
        }
        #region IOptionSupport Members
        HOption _options;
        /// <summary>
        /// Get and set options
        /// </summary>
        [Category("Sequence")]
        public HOption Options
        {
            get { return _options; }
            set { _options = value; }
        }

        public virtual void SetOption(HOption option)
        {
            HOption.SetOption(option, this);
        }
        /// <summary>
        /// Defaults to true, and only the setter changes it.
        /// </summary>
        bool _isGlobalOption = true;
        public bool IsGlobalOption
        {
            get { return _isGlobalOption; }
            set { _isGlobalOption = value; }
        }

        HOption _preScanOptions = null;
        public HOption PreScanOptions
        {
            get { return _preScanOptions; }
            set { _preScanOptions = value; }
        }

        HOption _postScanOptions = null;
        public HOption PostScanOptions
        {
            get { return _postScanOptions; }
            set { _postScanOptions = value; }
        }

        /// <summary>
        /// Only post-scan options are supported: SetPreScanOption throws ApkException, while
        /// SetPostScanOption delegates to HOption.
        /// </summary>
        public bool IsPreScanOptionSupported
        {
            get { return false; }
        }

        public bool IsPostScanOptionSupported
        {
            get { return true; }
        }

        public void SetPreScanOption(HOption option)
        {
            throw new ApkException("The method or operation is not implemented.");
        }

        public void SetPostScanOption(HOption option)
        {
            HOption.SetPostScanOption(option, this);
        }
        #endregion
        #region IGlobalSamplerSupport and ILocalSamplerSupport Members
        HEISampler _sampler;
        [Category("Sequence")]
        [Editor(typeof(SamplerEditorHelper), typeof(UITypeEditor))]
        public HEISampler Sampler
        {
            get { return _sampler; }
            // Assigning a sampler makes this sequence its parent, which CheckIntegrity requires.
            // Assigning null clears the field and leaves the old sampler's Parent as it was.
            set
            {
                _sampler = value;
                if (value != null) value.Parent = this;
            }
        }

        /// <summary>
        /// The sampler goes through the property so its parent is set, then it is marked local.
        /// IsGlobalSampler otherwise starts as true.
        /// </summary>
        public void SetSampler(HEISampler sampler)
        {
            // definition local lösen
            Sampler = sampler;
            IsGlobalSampler = false;
        }
        /// <summary>
        /// True until SetSampler or the setter clears it.
        /// </summary>
        bool _isGlobalSampler = true;
        public bool IsGlobalSampler
        {
            get { return _isGlobalSampler; }
            set { _isGlobalSampler = value; }
        }
        #endregion
        #region Memory Usage
        /// <summary>
        /// amount of memory in kByte free
        /// </summary>
        [ReadOnly(true)]
        [Category("Memory usage (KB)")]
        public UInt64 MemoryBeforeFree { get; set; }
        /// <summary>
        /// amount of memory in kByte used by procedure
        /// </summary>
        [ReadOnly(true)]
        [Category("Memory usage (KB)")]
        public UInt64 MemoryBeforeUsedBy { get; set; }
        /// <summary>
        /// Shown read-only in the property grid like the other memory figures, but it has a public
        /// setter.
        /// </summary>
        [ReadOnly(true)]
        [Category("Memory usage (KB)")]
        public UInt64 MemoryEstimated { get; set; }
        /// <summary>
        /// amount of memory in kByte free
        /// </summary>
        [ReadOnly(true)]
        [Category("Memory usage (KB)")]
        public UInt64 MemoryAfterFree { get; set; }
        /// <summary>
        /// amount of memory in kByte used by procedure
        /// </summary>
        [ReadOnly(true)]
        [Category("Memory usage (KB)")]
        public UInt64 MemoryAfterUsedBy { get; set; }
        [TypeConverter(typeof(RemarksTypeConverter))]
        [Editor(typeof(RemarksEditor), typeof(UITypeEditor))]
        public string[] Remarks
        {
            // An empty array is created and cached instead of returning null, so callers can
            // enumerate Remarks without a null check.
            get
            {
                if (_remarks == null) _remarks = new string[0];
                return _remarks;
            }
            set { _remarks = value; }
        }
        string[] _remarks;

        public DateTime ModifiedTimeStamp
        {
            get
            {
                return _modifiedTimeStamp;
            }
            // Setting the timestamp also stamps VersionModified with the current assembly version,
            // which OnDeserialized compares against.
            set
            {
                _modifiedTimeStamp = value;
                VersionModified = GetCurrentVersion();
            }
        }
        #endregion
        #region Instrument Window
        DateTime _modifiedTimeStamp;
        /// <summary>
        /// CommandsParameter.      Instrument
        /// </summary>
        public String Instrument
        {
            // Both properties look up the parameter stored under its ParameterNames key. The
            // constructor or OnDeserialized must have added that parameter first.
            get { return CommandParameters13[ParameterNames.Instrument].ValueAsString; }
            set { CommandParameters13[ParameterNames.Instrument].Value = value; }
        }
        /// <summary>
        /// CommandsParameter.      InstrumentDescription
        /// </summary>
        public String InstrumentDescription
        {
            get { return CommandParameters13[ParameterNames.InstrumentDescription].ValueAsString; }
            set { CommandParameters13[ParameterNames.InstrumentDescription].Value = value; }
        }
        #endregion
        /// <summary>
        /// Hardware status to be adapted after the procedure is completed.
        /// </summary>
        [Category("End sequence")]
        [Editor(typeof(GetSetValueCollectionEditorEx), typeof(UITypeEditor))]
        public IList<GetSetValue> EndStatusAutolab
        {
            // Both accessors go through DefaultFHGetSetValues, so even a read adds an
            // FHGetSetValues command to EndCommands if none exists. The setter replaces that
            // command's values, not the list itself.
            get { return DefaultFHGetSetValues.GetSetValues; }
            set
            {
                DefaultFHGetSetValues.ReplaceGetSetValues(value);
            }
        }
        public override EnumCommandType Type
        {
            get { return EnumCommandType.Control; }
        }
        #region Revision Information
        /// <summary>
        /// Starts as Unspecified, and only the setter changes it.
        /// </summary>
        LanvaVan.Renteria.Ats.NovaReady _novaRegistered = LanvaVan.Renteria.Ats.NovaReady.Unspecified;
        /// <summary>
        /// Indicates of the procedure has been written for Nova kernel.
        /// </summary>
        [ReadOnly(true)]
        public NovaReady NovaRegistered
        {
            get { return _novaRegistered; }
            set { _novaRegistered = value; }
        }

        System.Version _versionCreated;
        [Description("The autolab-kernelversion when the procedure was created.")]
        public Version VersionCreated
        {
            // A null version is replaced by 0.0 and stored. Comparisons therefore never see null,
            // and a procedure with no recorded version counts as older than any current assembly
            // version above 0.0.
            get
            {
                if (_versionCreated == null)
                {
                    return _versionCreated = new Version(0, 0);
                }
                return _versionCreated;
            }
            set { _versionCreated = value; }
        }
        System.Version _versionModified;
        [Description("The autolab-kernel version when the procedure was modified.")]
        public Version VersionModified
        {
            get
            {
                if (_versionModified == null)
                {
                    return _versionModified = new Version(0, 0);
                }
                return _versionModified;
            }
            set { _versionModified = value; }
        }
        /// <summary>
        /// Reads the version of the assembly that contains this class, whichever program hosts it.
        /// </summary>
        static private Version GetCurrentVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version;
        }
        #endregion  // Revision Information
        #region Cleanup commands
        /// <summary>
        /// Commands executed at the end of the sequence independent to stop mode
        /// </summary>
        [EditorAttribute(typeof(EndCommandsCollectionEditor), typeof(UITypeEditor))]
        public List<IExecCommand> EndCommands
        {
            // Created lazily, so EndCommands is never null when read. Assigning null is undone on
            // the next read.
            get
            {
                if (_endCommands == null)
                {
                    _endCommands = new List<IExecCommand>();
                }
                return _endCommands;
            }
            set
            {
                _endCommands = value;
            }
        }
        /// <summary>
        /// Limits the collection editor to four item kinds. The two empty nested classes serve only
        /// as type markers. CreateInstance maps each marker to an FHSetSetpoint with a matching
        /// Name and ViewDataID, and any other type, EndStatusCommand included, yields a new
        /// EndStatusCommand.
        /// </summary>
        private class EndCommandsCollectionEditor : CollectionEditor
        {

            public EndCommandsCollectionEditor(Type type) : base(type) { }
            protected override Type[] CreateNewItemTypes()
            {
                return new Type[] { typeof(FHGetSetValues), typeof(FHSetSetpointPotential), typeof(FHSetSetpointCurrent), typeof(EndStatusCommand) };
            }
            protected override Object CreateInstance(Type itemType)
            {
                if (itemType == typeof(FHGetSetValues)) return new FHGetSetValues();
                if (itemType == typeof(FHSetSetpointPotential)) return new FHSetSetpoint() { Name = "FHSetSetpointPotential", ViewDataID = "FHSetSetpointPotential" };
                if (itemType == typeof(FHSetSetpointCurrent)) return new FHSetSetpoint() { Name = "FHSetSetpointCurrent", ViewDataID = "FHSetSetpointCurrent" };

                return new EndStatusCommand();
            }
            class FHSetSetpointPotential
            {
            }
            class FHSetSetpointCurrent
            {
            }
        }
        private List<IExecCommand> _endCommands = null;

        /// <summary>
        /// Returns the first FHGetSetValues in EndCommands, or null. Any later FHGetSetValues
        /// entries are ignored by EndStatusAutolab but still run in OnComplete.
        /// </summary>
        FHGetSetValues FindFHGetSetValues()
        {
            foreach (IExecCommand item in EndCommands)
            {
                if (item is FHGetSetValues)
                {
                    return item as FHGetSetValues;
                }
            }
            return null;
        }
        /// <summary>
        /// Get or create a getSetValues command
        /// </summary>
        FHGetSetValues DefaultFHGetSetValues
        {
            get
            {
                FHGetSetValues fhGetSetValues = FindFHGetSetValues();
                if (fhGetSetValues == null)
                {
                    // The new command is appended at the end of EndCommands, so it runs after any
                    // end commands already listed.
                    fhGetSetValues = new FHGetSetValues();
                    EndCommands.Add(fhGetSetValues);
                }
                return fhGetSetValues;
            }
        }
        #endregion
        #region execution related
        protected override void OnPrepare(object[] args)
        {
            // When Options is null this step is skipped. Otherwise the options' parent link is
            // cleared before the base preparation runs.
            if (Options != null)
                Options.Parent = null;//Optionen sind in der Prozedur gespeichert
            base.OnPrepare(args);
        }
        protected override void OnComplete(object[] args)
        {
            // The base completion runs first, so end commands always come after the sequence's own
            // completion handling.
            base.OnComplete(args);//!! childs

            foreach (IExecCommand item in EndCommands)
            {
                FHGetSetValues getSetValues = item as FHGetSetValues;
                // FHGetSetValues entries are not started as commands; their value lists are
                // applied directly through ExecuteGetSetValueList. Every other end command is
                // started, in list order.
                if (getSetValues != null)
                {
                    FHGetSetValues.ExecuteGetSetValueList(getSetValues.GetSetValues, true);
                }
                else
                {
                    item.Start();
                }
            }
        }
        #endregion
        #region Assist in Procedure maintenance

        /// <summary>
        /// Upgrade work runs only when VersionModified is older than the current assembly version.
        /// Objects saved by the same or a newer version are left unchanged.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Version current = GetCurrentVersion();
            if (VersionModified < current)
            {
                // Collects every IVersionFix command under this sequence and passes each one the
                // created, modified and current versions, so it can adapt itself.
                foreach (IVersionFix fix in CommandModel.CollectCommands<IVersionFix>(this, null, null))
                {
                    fix.FixVersion(VersionCreated, VersionModified, current);
                }
                // Some parameters CommandParameters
                if (!CommandParameters13.Contains(ParameterNames.Instrument))
                {
                    CommandParameters13.Add(new CommandParameter(ParameterNames.Instrument, ParameterNames.Instrument, new ParameterObject(), IParameterDirection.Out));
                    CommandParameters13[ParameterNames.Instrument].Parent = this;
                }
                if (!CommandParameters13.Contains(ParameterNames.InstrumentDescription))
                {
                    CommandParameters13.Add(new CommandParameter(ParameterNames.InstrumentDescription, ParameterNames.InstrumentDescription, new ParameterObject(), IParameterDirection.Out));
                    CommandParameters13[ParameterNames.InstrumentDescription].Parent = this;
                }
            }

        }
        #endregion // Assist in Procedure maintenance

        public override SimulatorBase GetSimulator()
        {
            // Simulation is delegated to a SimExtendedSequence built around this instance.
            return new LanvaVan.Renteria.Simulation.SimExtendedSequence(this);
        }
    }
}
