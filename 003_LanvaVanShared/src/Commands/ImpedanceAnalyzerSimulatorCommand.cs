/*
 * Holds the simulation settings for two impedance channels, X and Y, as named entries in the
 * command's parameter collection, and the properties read and write those entries by name. At run
 * time SetFcl must supply the function call layer first. OnPrepare uses it to find the instrument
 * module with the Fra role and takes its embedded analyzer. OnStart pushes the connection, noise
 * frequency list, white noise amplitude and offset amplitude into each channel that is a channel
 * simulator. OnComplete releases the analyzer. After deserialization, missing noise parameters are
 * added with defaults and null lists are replaced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FIA.Simulator;
using LanvaVan.Shared.Analysis.FitAndSimulation;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using NoiseFrequency = LanvaVan.Renteria.FIA.Simulator.ImpedanceChannelSimulator.NoiseFrequency;

namespace LanvaVan.Shared.Commands
{
    /// <summary>
    /// Impedance analyzer simulator command
    /// </summary>
    [Serializable]
    public class ImpedanceAnalyzerSimulatorCommand : ExecCommandBase, IPrepareWithFcl
    {
        #region ParameterNames

        /// <summary>
        /// Parameter names
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// InConnectionX
            /// </summary>
            public const string InConnectionX = "InConnectionX";
            /// <summary>
            /// NoiseFrequenciesX
            /// </summary>
            public const string NoiseFrequenciesX = "NoiseFrequenciesX";
            /// <summary>
            /// NoiseInAmplitudeX
            /// </summary>
            public const string NoiseInAmplitudeX = "NoiseInAmplitudeX";
            /// <summary>
            /// NoiseInPhaseX
            /// </summary>
            public const string NoiseInPhaseX = "NoiseInPhaseX";
            /// <summary>
            /// OffsetAmplitudeX
            /// </summary>
            public const string OffsetAmplitudeX = "OffsetAmplitudeX";
            /// <summary>
            /// NoiseInOffsetX
            /// </summary>
            public const string NoiseInOffsetX = "NoiseInOffsetX";
            /// <summary>
            /// Noise in X amplitude (in %/100)
            /// </summary>
            public const string WhiteNoiseAmplitudeX = "WhiteNoiseAmplitudeX";
            /// <summary>
            /// InConnectionY
            /// </summary>
            public const string InConnectionY = "InConnectionY";
            /// <summary>
            /// NoiseFrequenciesY
            /// </summary>
            public const string NoiseFrequenciesY = "NoiseFrequenciesY";
            /// <summary>
            /// NoiseInAmplitudeY
            /// </summary>
            public const string NoiseInAmplitudeY = "NoiseInAmplitudeY";
            /// <summary>
            /// NoiseInPhaseY
            /// </summary>
            public const string NoiseInPhaseY = "NoiseInPhaseY";
            /// <summary>
            /// OffsetAmplitudeY
            /// </summary>
            public const string OffsetAmplitudeY = "OffsetAmplitudeY";
            /// <summary>
            /// NoiseInOffsetY
            /// </summary>
            public const string NoiseInOffsetY = "NoiseInOffsetY";
            /// <summary>
            /// Noise in Y amplitude (in %/100)
            /// </summary>
            public const string WhiteNoiseAmplitudeY = "WhiteNoiseAmplitudeY";
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ImpedanceAnalyzerSimulatorCommand"/> class.
        /// </summary>
        public ImpedanceAnalyzerSimulatorCommand()
        {
            // The chained assignment gives Name, ViewDataID and LocalizedText the same string.
            Name = ViewDataID = LocalizedText = "ImpedanceAnalyzerSimulatorCommand";


            // The ParameterNames constant is passed as both of the first two arguments. The
            // properties and OnDeserialized look entries up by the same constants, so renaming one
            // changes the key in every place at once.
            CommandParameters13.Add(new CommandParameter(ParameterNames.InConnectionX, ParameterNames.InConnectionX,
                    new ParameterObject(new Connection()), IParameterDirection.In));
            // Each noise frequency list starts empty rather than null, so OnStart always has a
            // list to hand to the channel.
            CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseFrequenciesX, ParameterNames.NoiseFrequenciesX,
                    new ParameterObject(new List<NoiseFrequency>()), IParameterDirection.In));
            // Numeric entries are stored as boxed doubles with a default of 0D, so their
            // ValueAsDouble getters read zero until set.
            CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseInAmplitudeX, ParameterNames.NoiseInAmplitudeX,
                    new ParameterObject(0D), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseInPhaseX, ParameterNames.NoiseInPhaseX,
                    new ParameterObject(0D), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.OffsetAmplitudeX, ParameterNames.OffsetAmplitudeX,
                    new ParameterObject(0D), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseInOffsetX, ParameterNames.NoiseInOffsetX,
                    new ParameterObject(0D), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.WhiteNoiseAmplitudeX, ParameterNames.WhiteNoiseAmplitudeX,
                    new ParameterObject(0D), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.InConnectionY, ParameterNames.InConnectionY,
                    new ParameterObject(new Connection()), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseFrequenciesY, ParameterNames.NoiseFrequenciesY,
                    new ParameterObject(new List<NoiseFrequency>()), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseInAmplitudeY, ParameterNames.NoiseInAmplitudeY,
                    new ParameterObject(0D), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseInPhaseY, ParameterNames.NoiseInPhaseY,
                    new ParameterObject(0D), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.OffsetAmplitudeY, ParameterNames.OffsetAmplitudeY,
                    new ParameterObject(0D), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseInOffsetY, ParameterNames.NoiseInOffsetY,
                    new ParameterObject(0D), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter(ParameterNames.WhiteNoiseAmplitudeY, ParameterNames.WhiteNoiseAmplitudeY,
                    new ParameterObject(0D), IParameterDirection.In));

            // SetParent is called once, after every entry has been added; entries added later need
            // another call, which OnDeserialized makes.
            CommandParameters13.SetParent(this);

            // Writes fresh instances through the setters, which replaces the Value of the entries
            // created above.
            InConnectionX = new Connection();
            InConnectionY = new Connection();
            NoiseFrequenciesX = new List<NoiseFrequency>();
            NoiseFrequenciesY = new List<NoiseFrequency>();

        }

        #region public parameters

        /// <summary>
        /// Circuit to model (starting from the working electrode) 
        /// </summary>
        [Editor(typeof(CircuitEditorHelper), typeof(UITypeEditor))]
        public Connection InConnectionX
        {
            // The as cast yields null if Value holds null or some other type, so callers of this
            // getter must allow for null.
            get { return this.CommandParameters13[ParameterNames.InConnectionX].Value as Connection; }
            set { this.CommandParameters13[ParameterNames.InConnectionX].Value = value; }
        }

        /// <summary>
        /// Noise Frequencies
        /// </summary>
        public List<NoiseFrequency> NoiseFrequenciesX
        {
            get { return this.CommandParameters13[ParameterNames.NoiseFrequenciesX].Value as List<NoiseFrequency>; }
            set { this.CommandParameters13[ParameterNames.NoiseFrequenciesX].Value = value; }
        }

        /// <summary>
        /// NoiseInAmplitude
        /// </summary>
        public double NoiseInAmplitudeX
        {
            // The getter reads ValueAsDouble, while the setter stores the double in Value itself.
            get { return this.CommandParameters13[ParameterNames.NoiseInAmplitudeX].ValueAsDouble; }
            set { this.CommandParameters13[ParameterNames.NoiseInAmplitudeX].Value = value; }
        }

        /// <summary>
        /// NoiseInPhase
        /// </summary>
        public double NoiseInPhaseX
        {
            get { return this.CommandParameters13[ParameterNames.NoiseInPhaseX].ValueAsDouble; }
            set { this.CommandParameters13[ParameterNames.NoiseInPhaseX].Value = value; }
        }

        /// <summary>
        /// Noise in X amplitude (in %/100)
        /// </summary>
        public double WhiteNoiseAmplitudeX
        {
            // The value is a fraction, not a percentage. For example, 0.05 stands for 5 %.
            get { return this.CommandParameters13[ParameterNames.WhiteNoiseAmplitudeX].ValueAsDouble; }
            set { this.CommandParameters13[ParameterNames.WhiteNoiseAmplitudeX].Value = value; }
        }

        /// <summary>
        /// OffsetAmplitude
        /// </summary>
        public double OffsetAmplitudeX
        {
            get { return this.CommandParameters13[ParameterNames.OffsetAmplitudeX].ValueAsDouble; }
            set { this.CommandParameters13[ParameterNames.OffsetAmplitudeX].Value = value; }
        }

        /// <summary>
        /// NoiseInOffset
        /// </summary>
        public double NoiseInOffsetX
        {
            get { return this.CommandParameters13[ParameterNames.NoiseInOffsetX].ValueAsDouble; }
            set { this.CommandParameters13[ParameterNames.NoiseInOffsetX].Value = value; }
        }



        /// <summary>
        /// Circuit to model (starting from the working electrode) 
        /// </summary>
        [Editor(typeof(CircuitEditorHelper), typeof(UITypeEditor))]
        public Connection InConnectionY
        {
            // The Y properties mirror the X ones exactly and only differ in the ParameterNames key
            // they use.
            get { return this.CommandParameters13[ParameterNames.InConnectionY].Value as Connection; }
            set { this.CommandParameters13[ParameterNames.InConnectionY].Value = value; }
        }

        /// <summary>
        /// Noise Frequencies
        /// </summary>
        public List<NoiseFrequency> NoiseFrequenciesY
        {
            get { return this.CommandParameters13[ParameterNames.NoiseFrequenciesY].Value as List<NoiseFrequency>; }
            set { this.CommandParameters13[ParameterNames.NoiseFrequenciesY].Value = value; }
        }

        /// <summary>
        /// NoiseInAmplitude
        /// </summary>
        public double NoiseInAmplitudeY
        {
            get { return this.CommandParameters13[ParameterNames.NoiseInAmplitudeY].ValueAsDouble; }
            set { this.CommandParameters13[ParameterNames.NoiseInAmplitudeY].Value = value; }
        }

        /// <summary>
        /// NoiseInPhase
        /// </summary>
        public double NoiseInPhaseY
        {
            get { return this.CommandParameters13[ParameterNames.NoiseInPhaseY].ValueAsDouble; }
            set { this.CommandParameters13[ParameterNames.NoiseInPhaseY].Value = value; }
        }

        /// <summary>
        /// Noise in Y amplitude (in %/100)
        /// </summary>
        public double WhiteNoiseAmplitudeY
        {
            get { return this.CommandParameters13[ParameterNames.WhiteNoiseAmplitudeY].ValueAsDouble; }
            set { this.CommandParameters13[ParameterNames.WhiteNoiseAmplitudeY].Value = value; }
        }

        /// <summary>
        /// OffsetAmplitude
        /// </summary>
        public double OffsetAmplitudeY
        {
            get { return this.CommandParameters13[ParameterNames.OffsetAmplitudeY].ValueAsDouble; }
            set { this.CommandParameters13[ParameterNames.OffsetAmplitudeY].Value = value; }
        }

        /// <summary>
        /// NoiseInOffset
        /// </summary>
        public double NoiseInOffsetY
        {
            get { return this.CommandParameters13[ParameterNames.NoiseInOffsetY].ValueAsDouble; }
            set { this.CommandParameters13[ParameterNames.NoiseInOffsetY].Value = value; }
        }

        #endregion

        #region IPrepareWithFcl Members

        /// <summary>
        /// The analyzer and the call layer are runtime objects and are not serialized. After
        /// deserialization they are null until SetFcl and OnPrepare run again.
        /// </summary>
        [NonSerialized]
        private ImpedanceAnalyzer _ia;

        /// <summary>
        /// Set only in OnPrepare; OnStart and OnComplete read it without a null check.
        /// </summary>
        private ImpedanceAnalyzer ImpedanceAnalyzer
        {
            get { return _ia; }
            set { _ia = value; }
        }

        [NonSerialized]
        private FunctionCallLayer _fcl;

        /// <summary>
        /// Set only through SetFcl; OnPrepare depends on it.
        /// </summary>
        private FunctionCallLayer FCL
        {
            get { return _fcl; }
            set { _fcl = value; }
        }

        /// <summary>
        /// Sets the FCL object
        /// </summary>
        /// <param name="fcl">FCL object</param>
        public void SetFcl(FunctionCallLayer fcl)
        {
            // Must be called before OnPrepare, because OnPrepare uses this layer to locate the
            // instrument.
            this.FCL = fcl;
        }

        #endregion

        /// <summary>
        /// Prepare
        /// </summary>
        protected override void OnPrepare(object[] args)
        {
            // Base preparation runs before the analyzer is looked up.
            base.OnPrepare(args);

            // The lookup chain has no null checks, so the instance, the instrument and a Fra-role
            // module must all exist, or this line or the next throws.
            var module = TheRenteria.FindInstance(FCL).GetInstrument().FindModuleWithRole(ModuleRole.Fra);
            // Creates the module's embedded object or adds a reference to it. This is balanced by
            // ImpedanceAnalyzer.Release in OnComplete.
            module.CreateOrAddRefEmbObject(FCL);
            // The as cast yields null if the embedded object is not an ImpedanceAnalyzer. OnStart
            // and OnComplete would then fail when they dereference it.
            ImpedanceAnalyzer = module.EObjectBase as ImpedanceAnalyzer;
        }

        /// <summary>
        /// Start
        /// </summary>
        protected override void OnStart(object[] args)
        {
            // Base start logic runs before the channel settings are applied.
            base.OnStart(args);

            // Only channels of the simulator type receive settings; any other channel type gives
            // null here and is left unchanged.
            var analyzerX = ImpedanceAnalyzer.ChannelX as ImpedanceChannelSimulator;
            if (analyzerX != null)
            {
                // Settings are assigned on each start, so property changes made after OnStart
                // reach the channel only on the next start.
                analyzerX.InConnection = InConnectionX;
                analyzerX.NoiseFrequencies = NoiseFrequenciesX;
                analyzerX.WhiteNoiseAmplitude = WhiteNoiseAmplitudeX;
                analyzerX.OffsetAmplitude = OffsetAmplitudeX;
            }

            // The Y channel is handled independently of X, so one channel may be a simulator and
            // the other not.
            var analyzerY = ImpedanceAnalyzer.ChannelY as ImpedanceChannelSimulator;
            if (analyzerY != null)
            {
                // Mirrors the X assignments using the Y properties.
                analyzerY.InConnection = InConnectionY;
                analyzerY.NoiseFrequencies = NoiseFrequenciesY;
                analyzerY.WhiteNoiseAmplitude = WhiteNoiseAmplitudeY;
                analyzerY.OffsetAmplitude = OffsetAmplitudeY;
            }
        }

        /// <summary>
        /// Complete
        /// </summary>
        protected override void OnComplete(object[] args)
        {
            // Releases the analyzer before base completion, balancing the reference taken in
            // OnPrepare.
            ImpedanceAnalyzer.Release();

            base.OnComplete(args);
        }

        /// <summary>
        /// Type
        /// </summary>
        public override EnumCommandType Type
        {
            // Reports the command type as FIA.
            get { return EnumCommandType.FIA; }
        }

        /// <summary>
        /// The formatter calls this after all serialized fields have been restored, so the
        /// parameter collection is already in place here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // WhiteNoiseAmplitudeX serves as the marker. If it is absent, all six noise and offset
            // entries for both channels are added with defaults. InConnectionX and InConnectionY
            // are not added here, so they must already be in the stored collection.
            if (!this.CommandParameters13.Contains(ParameterNames.WhiteNoiseAmplitudeX))
            {
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseFrequenciesX, ParameterNames.NoiseFrequenciesX,
                    new ParameterObject(new List<NoiseFrequency>()), IParameterDirection.In));
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseInAmplitudeX, ParameterNames.NoiseInAmplitudeX,
                    new ParameterObject(0D), IParameterDirection.In));
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseInPhaseX, ParameterNames.NoiseInPhaseX,
                    new ParameterObject(0D), IParameterDirection.In));
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.OffsetAmplitudeX, ParameterNames.OffsetAmplitudeX,
                    new ParameterObject(0D), IParameterDirection.In));
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseInOffsetX, ParameterNames.NoiseInOffsetX,
                    new ParameterObject(0D), IParameterDirection.In));
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.WhiteNoiseAmplitudeX, ParameterNames.WhiteNoiseAmplitudeX,
                    new ParameterObject(0D), IParameterDirection.In));

                // The Y entries are added in the same block as the X ones, so a collection lacking
                // the X marker gets both sets.
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseFrequenciesY, ParameterNames.NoiseFrequenciesY,
                    new ParameterObject(new List<NoiseFrequency>()), IParameterDirection.In));
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseInAmplitudeY, ParameterNames.NoiseInAmplitudeY,
                    new ParameterObject(0D), IParameterDirection.In));
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseInPhaseY, ParameterNames.NoiseInPhaseY,
                    new ParameterObject(0D), IParameterDirection.In));
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.OffsetAmplitudeY, ParameterNames.OffsetAmplitudeY,
                    new ParameterObject(0D), IParameterDirection.In));
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.NoiseInOffsetY, ParameterNames.NoiseInOffsetY,
                    new ParameterObject(0D), IParameterDirection.In));
                this.CommandParameters13.Add(new CommandParameter(ParameterNames.WhiteNoiseAmplitudeY, ParameterNames.WhiteNoiseAmplitudeY,
                    new ParameterObject(0D), IParameterDirection.In));

                // Links the newly added entries to this command, as the constructor does.
                this.CommandParameters13.SetParent(this);
            }


            // A null list, for example from an entry stored with a null value, is replaced by an
            // empty one so OnStart never passes null to a channel.
            if (this.NoiseFrequenciesX == null)
                this.NoiseFrequenciesX = new List<NoiseFrequency>();
            if (this.NoiseFrequenciesY == null)
                this.NoiseFrequenciesY = new List<NoiseFrequency>();

        }

        /// <summary>
        /// Gets the simulator.
        /// </summary>
        /// <returns></returns>
        public override SimulatorBase GetSimulator()
        {
            // The returned simulator's Validate adds no results, so this command reports nothing
            // during simulation validation.
            return new ImpedanceAnalyzerSimulatorSimulator(this);
        }

    }
}
