/*
 * Configures and runs a cyclic voltammetry scan. Its settings are kept as an indexed list of
 * command parameters, which are linked to an instrument's electrochemical interface and fast
 * setpoint, and its host buffers are sized from a simulated count of scan points. Before a run,
 * PreStart sizes and resets the property and setpoint buffers and registers them with the command
 * updater, which also watches the point count and stop cross counter. After the embedded data is
 * synced to the host, PostStart calculates or trims those buffers, extracts scan numbers and
 * rebuilds the Index signal. Two parameter dependencies tie scan rate, step and interval time
 * together and match the sign of the step to the scan direction. Their change events, like option
 * and sampler changes, retune the sampler's averaging times and the post-scan delay in
 * ConfigureADMeanTimes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Renteria.Simulation.Analyzers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Properties;

using LanvaVan.Renteria.Apk;
using LanvaVan.Maths;
using System.CodeDom.Compiler;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// FHCyclicVoltammetry.
    /// </summary>
    [Serializable]
    [DefaultProperty("StartValue")]
    public class FHCyclicVoltammetry2: FunctionHandler, 
                                        IOptionSupport, IGlobalSamplerSupport, ILocalSamplerSupport, ISetElectroChemicalInterface, 
                                        IPropertyBufferSupport, IPrePostExecute, ISimulatable, IGetSetValueDescriptor,
                                        IScanRateSupport, IRealtimeParameterUpdates, IDiscreteStepSupport, ISetpointApplier
    {

        #region Nested types

        /// <summary>
        /// Index in the list of the CommandParameters. Used to link/unlink/clone.
        /// </summary>
        private enum ParameterIndices
        {
           /// <summary>
           /// Each member equals the position at which the constructor adds the matching parameter,
           /// and the properties index CommandParameters13 with these values cast to int. The
           /// members must therefore stay in the same order as the Add calls, and OnDeserialized
           /// inserts missing parameters at these same positions.
           /// </summary>
           StartValue,
            UpperVertex,					            
            LowerVertex,
            Step,
            IntervalTime,
            NrofStopCrossings,
            ElectroChemInterface,
            SetpointInput,
            Sampler,
            Options,
            PropertyBuffer,
            NrOfDataPoints,
            SetpointBuffer,
            StopValue,
            StopCrossCounter,
            Scanrate,
            PreScanOptions,
            PostScanOptions,
            ValueOfAlpha,
        }

        /// <summary>
        /// Parameter names
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// These strings are the display names passed as the first constructor argument of each
            /// parameter, and they serve as the keys for name-based lookups such as
            /// CommandParameters13[ParameterNames.Step].
            /// </summary>
            public const string NrOfDataPoints = "Number of datapoints";
            public const string SetpointInput = "Setpoint input";
            public const string ElectroChemicalInterface = "Electrochemical interface";
            public const string SignalBuffer = "Signal buffer";
            public const string StartValue = "Start value";
            public const string StopValue = "Stop value";
            public const string StopCrossCounter = "Stop cross counter";
            public const string NrOfStopCrossings = "NrOfStopCrossings";
            public const string UpperVertex = "Upper vertex";
            public const string LowerVertex = "Lower vertex";
            public const string Step = "Step";
            public const string IntervalTime = "Interval time";
            public const string Sampler = "Signals sampler";
            public const string Options = "Options";
            /// <summary>
            /// This is static readonly rather than const because the name is built at run time from
            /// the SystemSignal enum member.
            /// </summary>
            public static readonly string SetpointApplied = SystemSignal.SetpointApplied.ToString();
            /// <summary>
            /// The raw setpoint buffer parameter is named by prefixing "Raw" to the applied
            /// setpoint signal name, so the two names differ but stay tied to each other.
            /// </summary>
            public static readonly string SetpointBuffer = "Raw" + SetpointApplied;
            public const string PostScanOptions = "PostScanOptions";
            public const string PreScanOptions = "PreScanOptions";
            public const string ScanRate = "Scanrate";
            public const string Index = "Index";
            /// <summary>
            /// This string is the lookup key for the alpha parameter both when it is created and in
            /// the Contains check in OnDeserialized. If it were changed, a deserialized list
            /// holding the old name would fail that check and get a second alpha parameter
            /// inserted.
            /// </summary>
            public const string ValueOfAlpha = "ValueOfAplha";
        }
          
        #endregion

        #region Constructor region

        /// <summary>
        /// Uses the class name as the handler name and delegates all setup to the named
        /// constructor.
        /// </summary>
        public FHCyclicVoltammetry2(Instrument instrument)
            : this("FHCyclicVoltammetry2", instrument)
        {
        }

        /// <summary>
        /// Field initializers run before the constructor body, so UseCircularBuffers already reads
        /// true when the constructor copies it to the new buffer container.
        /// </summary>
        bool _isGlobalOption = true;
        bool _useCircularBuffers = true;
        private bool _isGlobalSampler = true;

        /// <summary>
        /// These hold values read back from the embedded layer in SyncEmbeddedToHost. They are not
        /// serialized, so after deserialization they read 0 until the next sync.
        /// </summary>
        [NonSerialized]
        private double _referencePotentialUsed;
        [NonSerialized]
        private double _openCircuitPotentialUsed;

        /// <summary>
        /// Constructor for FHCyclicVoltammetry2.
        /// </summary>
        public FHCyclicVoltammetry2(string name, Instrument instrument)
            : base(name, FunctionType.CyclicVoltammetry2)
        {
            // Identifies the view used for this handler's data.
            ViewDataID = "FHCyclicVoltammetry2";
  
            //setting up CommandParameters
            CommandParameters13.Add(
                new CommandHParameter("Start value", "StartValue", new HSetpointParameter(0.0), "V"));
            CommandParameters13.Add(
                new CommandHParameter("Upper vertex", "UpperVertex", new HSetpointParameter(1.0), "V"));
            CommandParameters13.Add(
                new CommandHParameter("Lower vertex", "LowerVertex", new HSetpointParameter(-1.0), "V"));
            CommandParameters13.Add(
                new CommandHParameter("Step", "Step", new HDoubleParameter(0.00244), "V"));
            CommandParameters13.Add(
                new CommandHParameter("Interval time", "IntervalTime", new HDoubleParameter(0.0244), "s"));
            // Two crossings of the stop value by default: with start and stop both at 0, the scan
            // goes up to the upper vertex, down to the lower vertex and back to 0.
            CommandParameters13.Add(
                new CommandHParameter("NrOfStopCrossings", "NrofStopCrossings", new HLongParameter(2)));
            CommandParameters13.Add(
                new CommandHParameter("Electrochemical interface", "ElectroChemicalInterface", new HObjectParameter(null)));
            CommandParameters13.Add(
                new CommandHParameter("Setpoint input", "SetpointInput", new HObjectParameter(null), true));
            CommandParameters13.Add(
                new CommandHParameter("Signals sampler", "Sampler", new HObjectParameter(null), true));  
            CommandParameters13.Add(
                new CommandHParameter("Options", "Options", new HObjectParameter(null), IParameterDirection.InOut, true));
            CommandParameters13.Add(
                new CommandHParameter("Signal buffer", "PropertyBufferContainer", 
                                            new HObjectParameter(null), IParameterDirection.InOut, true));   
            CommandParameters13.Add(
                new CommandHParameter("Number of datapoints", "NrOfDataPoints", new HLongParameter(0),
                                            IParameterDirection.Out)); 
            // This parameter has no backing buffer until the CalculatedSetpointBuffer setter
            // assigns the setpoint buffer's word buffer to it.
            CommandParameters13.Add(
                new CommandHParameter(ParameterNames.SetpointBuffer, "NULL", 
                                            new HObjectParameter(null), IParameterDirection.InOut, true, "V"));
            CommandParameters13.Add(
                new CommandHParameter("Stop value", "StopValue", new HSetpointParameter(0.0), "V"));
            CommandParameters13.Add(
                new CommandHParameter("Stop cross counter", "StopCrossCounter",
                                            new HLongParameter(-1), IParameterDirection.Out));
            // Unlike its neighbours, this is a plain CommandParameter. The default equals the
            // default step over the default interval time: 0.00244 V / 0.0244 s = 0.1 V/s.
            CommandParameters13.Add(
                new CommandParameter("Scanrate", "ScanRate", new ParameterObject(0.09999999999999999), "V/s"));
            CommandParameters13.Add(
                new CommandHParameter(ParameterNames.PreScanOptions, "PreScanOptions", new HObjectParameter(null), IParameterDirection.InOut, true));
            CommandParameters13.Add(
                new CommandHParameter(ParameterNames.PostScanOptions, "PostScanOptions", new HObjectParameter(null), IParameterDirection.InOut, true));
            CommandParameters13.Add(new CommandHParameter(ParameterNames.ValueOfAlpha,
                            "ValueOfAlpha",
                            new HDoubleParameter(1.0D), ""));

            // This output signal exposes the values of the calculated setpoint buffer, and the
            // CalculatedSetpointBuffer setter replaces its value. It is looked up by the
            // SystemSignal-derived name, not by index.
            CommandParameterDataArray aSetpointBuffer =
                new CommandParameterDataArray(ParameterNames.SetpointApplied, new ParameterObject(null), IParameterDirection.Out, "V", ParameterType.Signal);
            aSetpointBuffer.PropertyName = "SetpointApplied";
            CommandParameters13.Add(aSetpointBuffer);

            // The container must exist before SetElectroChemicalInterface runs, because that
            // method buffers the sampler's properties into it.
            PropertyBufferContainer = new HPropertyBufferContainer(this);
            PropertyBufferContainer.UseCircularBuffers = UseCircularBuffers;
            // This runs only after every indexed parameter has been added. It relies on the
            // vertex, step and crossing parameters to predict the buffer size, and on the
            // interface and setpoint links that it creates itself.
            SetElectroChemicalInterface(instrument);

            // IsScanSupported is virtual and is called here during construction, so an override in
            // a derived class runs before that class's constructor body.
            if (this.IsScanSupported())
            {
                CommandParameterDataArray aScanSignal = 
                    new CommandParameterDataArray(SystemSignal.ScanNumber.ToString(), new ParameterObject<List<int>>(new List<int>()),
                                                            IParameterDirection.Out, "", ParameterType.Signal);
                aScanSignal.Text = Resource.ScanNumber;
                CommandParameters13.Add(aScanSignal);
            }


            // The Index signal is rebuilt by PostStart as 1..N over the longest output signal and
            // is emptied by Reset.
            CommandParameters13.Add(new CommandParameterDataArray("Index", new ParameterObject(new List<int>()),
                                   IParameterDirection.Out, "", ParameterType.Signal));

            CommandParameters13.SetParent(this);

            // The dependency receives the scan rate, step and interval time parameters together
            // with one calculate function for each, listed in the same order.
            List<ICommandParameter> inputAndOutputs = new List<ICommandParameter>();
            inputAndOutputs.Add(CommandParameters13[ParameterNames.ScanRate]);
            inputAndOutputs.Add(CommandParameters13[ParameterNames.Step]);
            inputAndOutputs.Add(CommandParameters13[ParameterNames.IntervalTime]);
            List<CommandParameterDependancy.CalculateParameter> functions = new List<CommandParameterDependancy.CalculateParameter>();
            functions.Add(CommandParameterDependancy.CalculateIntervalTime);
            functions.Add(CommandParameterDependancy.CalculateIntervalTime);
            functions.Add(CommandParameterDependancy.CalculateScanRate);

            ScanRateDependancy = new CommandParameterDependancy(inputAndOutputs, functions);

            // CalculateInitialDirection reads this list by position: 0 is the step, 1 the start
            // value, 2 the lower vertex and 3 the upper vertex. The order of these Adds must match
            // those positions.
            inputAndOutputs = new List<ICommandParameter>();
            inputAndOutputs.Add(CommandParameters13[ParameterNames.Step]);
            inputAndOutputs.Add(CommandParameters13[ParameterNames.StartValue]);
            inputAndOutputs.Add(CommandParameters13[ParameterNames.LowerVertex]);
            inputAndOutputs.Add(CommandParameters13[ParameterNames.UpperVertex]);
            functions = new List<CommandParameterDependancy.CalculateParameter>();
            functions.Add(CalculateInitialDirection);
            functions.Add(CalculateInitialDirection);
            functions.Add(CalculateInitialDirection);
            functions.Add(CalculateInitialDirection);
            InitialDirectionDependancy = new CommandParameterDependancy(inputAndOutputs, functions);

            // With dynamic host buffers, PreStart registers each calculated buffer for watching,
            // and PostStart calculates or trims each buffer instead of recalculating all of them.
            UseDynamicHostBuffers = true;
        }

        /// <summary>
        /// Default constructor for FHCyclicVoltammetry second Generation.
        /// </summary>
        public FHCyclicVoltammetry2()
            : this(TheRenteria.DefaultInstance.GetInstrument()) { }

        /// <summary>
        /// Constructor with the vertices, step and scanrate.
        /// </summary>
        public FHCyclicVoltammetry2(Instrument instrument, double lowerVertex, double upperVertex, double step, double scanrate)
            : this(instrument)
        {
            // The base constructor has already built every parameter, so these assignments only
            // overwrite defaults. The start and stop values are both 0, so the scan begins and
            // ends at 0 V after two crossings.
            LowerVertex = lowerVertex;
            UpperVertex = upperVertex;
            Step = step;
            ScanRate = scanrate;
            NrofStopCrossings = 2;
            StartValue = StopValue = 0;
        }

        /// <summary>
        /// Object deserializer.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected FHCyclicVoltammetry2(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
        #endregion

        #region Overrides members


        /// <summary>
        /// The updater watches the point count and the stop cross counter, and indexes by the point
        /// count. PreStart adds the calculated buffers and SetpointApplied to the watch list when
        /// dynamic host buffers are used.
        /// </summary>
        protected override LanvaVan.Renteria.FunctionHandlers.CommandUpdaters.CommandUpdater CreateCommandUpdater()
        {
            FHCyclicVoltammetry2CommandUpdater commandUpdater = new FHCyclicVoltammetry2CommandUpdater(this, 250.0);
            commandUpdater.AddParameterToWatch("Number of datapoints");
            commandUpdater.AddParameterToWatch("Stop cross counter");
            commandUpdater.Indexer = "Number of datapoints";
            return commandUpdater;
        }

        /// <summary>
        /// Relinks the handler to an instrument, or unlinks it when the instrument is null. An
        /// unregistered instrument is rejected before anything changes. On success the interface
        /// and setpoint input are linked first, because the point prediction and the new setpoint
        /// buffer both read them.
        /// </summary>
        public virtual void SetElectroChemicalInterface(Instrument instrument)
        {
            ICommandParameter parameter = CommandParameters13[(int)ParameterIndices.ElectroChemInterface];
            if (instrument != null)
            {
                if (TheRenteria.FindInstance(instrument) == null)
                {
                    throw new Exception("Cannot do CV on non-registered instrument");
                }

                // CreateSubComponents adds the pre-sample get/set values of the current interface.
                // They are removed here so that relinking does not leave entries for the previous
                // interface behind.
                RemovePreSampleGetSetValues(ElectroChemicalInterface);

                parameter.LinkTo(instrument.ElectrochemicalInterface.EIParameters.ElectrochemicalInterfaceAsCommandParameter);
                parameter = CommandParameters13[(int)ParameterIndices.SetpointInput];
                // The setpoint input follows the instrument's FastSetpoint parameter.
                parameter.LinkTo(instrument.ElectrochemicalInterface.EIParameters.SetpointParameters.GetAsCommandHParameter(SystemSignal.FastSetpoint.ToString()));

                // Relinking always replaces the sampler with a newly created single-segment
                // sampler, so any sampler set earlier through SetSampler is discarded.
                Sampler = HEISampler.CreateSingleSegmentSampler(instrument, true, true, true, 5000);
                // The prediction is computed once and reused for both buffers, because each read
                // of CalculatedNrOfPoints reruns the whole scan simulation.
                int calculatedNrOfPoints = CalculatedNrOfPointsInDatabuffer;

                CalculatedSetpointBuffer = CreateAndAddSetpointBuffer(calculatedNrOfPoints);                       


                PropertyBufferContainer.BufferProperties(Sampler, calculatedNrOfPoints);
                       

                
            }
            else
            {
                RemovePreSampleGetSetValues(ElectroChemicalInterface);
                // Both parameters are linked to empty placeholder parameters rather than left on
                // the old instrument, so the ElectroChemicalInterface and SetpointInput properties
                // return null.
                parameter.LinkTo(new CommandHParameter(string.Empty, "null", new HObjectParameter(null)));
                parameter = CommandParameters13[(int)ParameterIndices.SetpointInput];
                parameter.LinkTo(new CommandHParameter(string.Empty, "null", new HObjectParameter(null)));
                Sampler = null;
                CalculatedSetpointBuffer = null;
                // With no sampler, the container buffers nothing and gets a size of zero.
                PropertyBufferContainer.BufferProperties(Sampler, 0);
            }
        }


        public override void SyncHostToEmbedded()
        {
            // The setpoint buffer parameter is declared InOut in the constructor and is set to Out
            // each time before the base host-to-embedded sync runs.
            CommandParameters13[(int)ParameterIndices.SetpointBuffer].Direction = IParameterDirection.Out;

            base.SyncHostToEmbedded();
        }

        public override void SyncEmbeddedToHost()
        {
            bool test = EFunctionHandler.Enabled;
            long timeStamp = TimeStampEmbedded;
            CommandState state = CommandState;
            // The point count is read once and bounds both syncs below, which start at element 0.
            // The setpoint buffer exists only while an instrument is linked, so this expects
            // SetElectroChemicalInterface to have been given one.
            int nrOfPoints = NrOfDataPoints;
                                             
            CalculatedSetpointBuffer.HWordBufferParameter.SyncEmbeddedToHost(0, nrOfPoints);
            PropertyBufferContainer.SyncEmbeddedToHost(0, nrOfPoints);
                       
            //sync the optionsbuffer
            HOption option = this.Options;
            // Each of the three option slots may be empty, so each is synced only when it is set.
            if (option != null)
                option.SyncEmbeddedToHost();

            option = this.PreScanOptions;
            if (option != null)
                option.SyncEmbeddedToHost();

            option = this.PostScanOptions;
            if (option != null)
                option.SyncEmbeddedToHost();

            //reverse applied from embedded layer
            ReferencePotentialUsed = GetReferencePotentialUsed();
            // Like the reference potential read above, this reads from the embedded layer and
            // throws ApkExceptionNotConnected when the handler is disconnected.
            OpenCircuitPotentialUsed = GetOpenCircuitPotentialUsed();

            int zcrossed = StopCrossCounter;

        }

        #endregion

        #region CV Properties and members


        /// <summary>
        /// Computes the total potential swept by the scan, assuming the first leg runs upward to
        /// the upper vertex.
        /// </summary>
        public double TotalVoltageTravel()
        {
          // Crossings alternate between the upper and lower side, starting with the upper one.
          // With 2 crossings there is (2+1)/2 = 1 upper peak and 1 lower dip; with 3 crossings
          // there are 2 upper peaks and 1 lower dip.
          int nrOfUpperPeaks = (this.NrofStopCrossings + 1) / 2;
            int nrOfLowerPeaks = this.NrofStopCrossings - nrOfUpperPeaks;

            // a full peak (or dip) is twice the distance between the vertex and the stop value.
            double entirePeak = (this.UpperVertex - this.StopValue) * 2;
            double entireDip = (this.StopValue - this.LowerVertex) * 2;


            // The first leg, from start up to the upper vertex and back down to the stop value,
            // covers the first upper peak, which is why that peak is removed from the count next.
            // For example, with start 0, stop 0, upper 1, lower -1 and 2 crossings, this is 2,
            // then 0*2 + 1*2 is added, giving 4 V for 0→1→-1→0.
            double voltageTravel = this.UpperVertex - this.StartValue + (this.UpperVertex - this.StopValue);

            nrOfUpperPeaks--;

            voltageTravel += nrOfUpperPeaks * entirePeak + nrOfLowerPeaks * entireDip;
            return voltageTravel;
        }

        /// <summary>
        /// Converts travel divided by scan rate into 100 ns ticks. For example, 4 V at 0.1 V/s is
        /// 40 s, or 4E8 ticks. A scan rate of 0 gives an infinite quotient, and Convert.ToInt64
        /// throws OverflowException for it.
        /// </summary>
        public TimeSpan TotalDuration()
        {
            double voltageTravel = this.TotalVoltageTravel();
            return new TimeSpan(Convert.ToInt64(voltageTravel / this.ScanRate * 1E7));
        }

        #region Options

        /// <summary>
        /// This value is written by ConfigureADMeanTimes: the alpha the sampler timing actually
        /// achieves, which can be lower than ValueOfAlpha.
        /// </summary>
        public double ValueOfAlphaCalculated { get; set; }

        /// <summary>
        /// Reading this changes PostScanOptions. A single option that is not a list is wrapped into
        /// a list. The list is then forced to hold exactly one delay option: if there are zero or
        /// several, all are removed and a fresh one is inserted at the front, so the delays of
        /// several options are lost. Finally the list is stored back, parented and bound.
        /// </summary>
        private HOptionGetSetValuesDelay ValueOfAlphaOption
        {
            get
            {
                if (IsPostScanOptionSupported == false)
                    return null;
                HOptionList optionList = null;
                if (PostScanOptions != null && PostScanOptions is HOptionList)
                    optionList = PostScanOptions as HOptionList;
                else if (PostScanOptions != null)
                {
                    optionList = new HOptionList(this);
                    optionList.OnAction.Add(PostScanOptions);
                }
                if (optionList == null)
                    optionList = new HOptionList(this);


                List<HOptionGetSetValuesDelay> options =
                    optionList.OnAction.CollectOptions<HOptionGetSetValuesDelay>();

                // A single existing delay option is kept as it is, so its Delay survives repeated
                // reads.
                if (options.Count != 1)
                {
                    foreach (HOptionGetSetValuesDelay option in options)
                        optionList.OnAction.Remove(option);

                    optionList.OnAction.Insert(0, new HOptionGetSetValuesDelay());
                }

                if (optionList != null)
                {
                    PostScanOptions = optionList;
                    PostScanOptions.Parent = this;
                    PostScanOptions.BindOption(this);
                }
                return optionList.OnAction.CollectOptions<HOptionGetSetValuesDelay>()[0];
            }
        }
 

        /// <summary>
        /// Rebuilds the integrator reset option in the post-scan list from the current sampler.
        /// Every existing reset option is removed first, so repeated calls never stack reset
        /// options.
        /// </summary>
        private void ReflectToIntegrator()
        {
            if (IsPostScanOptionSupported == false)
            {
                return;
            }

            // As in ValueOfAlphaOption, a lone non-list post-scan option is wrapped into a new
            // list, so that reset options can be added beside it.
            HOptionList optionList = null;
            if (PostScanOptions != null && PostScanOptions is HOptionList)
                optionList = PostScanOptions as HOptionList;
            else if (PostScanOptions != null)
            {
                optionList = new HOptionList(this);
                optionList.OnAction.Add(PostScanOptions);
            }

            if (optionList != null)
            {
                foreach (HOption option in optionList.OnAction.CollectOptions<HOptionIntegratorReset>())
                    optionList.OnAction.Remove(option);
            }

            // A reset option is added again only when the sampler has an Integrator item backed by
            // an HI20 provider. Without a sampler no reset option is added.
            ISampleSegmentItem si = Sampler != null ? Sampler.SampleSegments.FindSampleSegmentItem("Integrator") : null;
            if (si != null)
            {
                HI20 hi20 = si.Property.PropertyProvider as HI20;
                if (hi20 != null)
                {
                    if (optionList == null)
                        optionList = new HOptionList(this);
                    optionList.OnAction.Add(new HOptionIntegratorReset(hi20));
                }

            }

            // When there was no post-scan option and no integrator was found, the list stays null
            // and PostScanOptions is left as it was.
            if (optionList != null)
            {
                PostScanOptions = optionList;
                PostScanOptions.Parent = this;
                PostScanOptions.BindOption(this);
            }
        }
        #endregion

        /// <summary>
        /// This is always potentiostatic here. CanApplyRelativeSetpoints depends on it, and it is
        /// virtual so that a derived handler can change both.
        /// </summary>
        public virtual Mode Mode
        {
            get
            {
                return Mode.Potentiostatic;
            }
        }
        
        /// <summary>
        /// The configuration properties below are thin wrappers that read and write the parameter
        /// at their ParameterIndices position, so they share the parameters' own values and units.
        /// </summary>
        [Category("Configuration"), Description("Start point of CV on WE.")]
        public virtual double StartValue
        {
            get
            {
                return this.CommandParameters13[(int)ParameterIndices.StartValue].ValueAsDouble;

            }
            set
            {
                this.CommandParameters13[(int)ParameterIndices.StartValue].Value = value;

            }
        }

        [Category("Configuration"), Description("Stop value of CV on WE.")]
        public virtual double StopValue
        {
            get
            {
                return this.CommandParameters13[(int)ParameterIndices.StopValue].ValueAsDouble;

            }
            set
            {
                this.CommandParameters13[(int)ParameterIndices.StopValue].Value = value;
            }
        }

        [Category("Configuration"), Description("Upper vertex of the CV.")]
        public virtual double UpperVertex
        {
            get
            {
                return this.CommandParameters13[(int)ParameterIndices.UpperVertex].ValueAsDouble;
            }
            set
            {
                this.CommandParameters13[(int)ParameterIndices.UpperVertex].Value = value;
            }
        }

        [Category("Configuration"), Description("Lower vertex of CV.")]
        public virtual double LowerVertex
        {
            get
            {
                return this.CommandParameters13[(int)ParameterIndices.LowerVertex].ValueAsDouble;
            }
            set
            {
                this.CommandParameters13[(int)ParameterIndices.LowerVertex].Value = value;
            }
        }

        [Category("Configuration"), Description("Step used to step through the scan. Scanrate = Step (V) / IntervalTime(s).")]
        public virtual double Step
        {
            get
            {
                return this.CommandParameters13[(int)ParameterIndices.Step].ValueAsDouble;
            }
            set
            {
                this.CommandParameters13[(int)ParameterIndices.Step].Value = value;
            }
        }

        /// <summary>
        /// This returns the unit given to the step parameter, which is "V" as created in the
        /// constructor.
        /// </summary>
        public string StepUnit
        {
            get
            {
                return this.CommandParameters13[(int)ParameterIndices.Step].Unit;
            }
        }
        

        /// <summary>
        /// The value is used in seconds: the constructor gives it unit "s" with a default of
        /// 0.0244, and ConfigureADMeanTimes and SetSampler multiply it by 1E6 to get microseconds.
        /// </summary>
        [Category("Parameters"), Description("Interval time in µs. Scanrate = Step (V) / IntervalTime(s).")]
        public virtual double IntervalTime
        {
            get
            {
                return this.CommandParameters13[(int)ParameterIndices.IntervalTime].ValueAsDouble;
            }
            set
            {
                this.CommandParameters13[(int)ParameterIndices.IntervalTime].Value = value;
            }
        }

        /// <summary>
        /// The parameter is created as an HLongParameter but is read back here as an int.
        /// </summary>
        [Category("Parameters"), Description("Number of stop-value-crossings before stopping CV.")]
        public virtual int NrofStopCrossings
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.NrofStopCrossings].ValueAsInt;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.NrofStopCrossings].Value = value;
            }
        }

        /// <summary>
        /// The multiplier of the interval time that ConfigureADMeanTimes aims for; the default is
        /// 1.0. It is looked up by name rather than by enum position.
        /// </summary>
        [Category("Parameters"), Description("Number of stop-value-crossings before stopping CV.")]
        public virtual double ValueOfAlpha
        {
            get
            {
                return CommandParameters13[ParameterNames.ValueOfAlpha].ValueAsDouble;
            }
            set
            {
                CommandParameters13[ParameterNames.ValueOfAlpha].Value = value;
            }
        }

        /// <summary>
        /// Returns null when no instrument is linked, because the parameter then points to an empty
        /// placeholder.
        /// </summary>
        [Category("Configuration"), Description("Specifies the electrochemical interface.")]
        public HEI ElectroChemicalInterface
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.ElectroChemInterface].Value as HEI;
            }
        }

        /// <summary>
        /// An output parameter filled from the embedded layer. SyncEmbeddedToHost uses it as the
        /// number of elements to copy.
        /// </summary>
        [Category("Data/values"), Description("Measured number of points (r/o).")]
        public int NrOfDataPoints
        {
            get
            {
                return this.CommandParameters13[(int)ParameterIndices.NrOfDataPoints].ValueAsInt;
            }
        }

        /// <summary>
        /// A cached value set only during SyncEmbeddedToHost. Reading it does not contact the
        /// device, unlike GetReferencePotentialUsed.
        /// </summary>
        public double ReferencePotentialUsed
        {
            get
            {
                return _referencePotentialUsed;
            }
            private set
            {
                _referencePotentialUsed = value;
            }
        }

        /// <summary>
        /// Reads the value live from the embedded function handler at its value index; it throws
        /// ApkExceptionNotConnected when disconnected.
        /// </summary>
        public double GetReferencePotentialUsed()
        {
            if (IsConnected)
            {
                return EFunctionHandler.GetValue(EFunctionHandler.Value_index_Get_ReferencePotentialUsed).dblVal;
            }
            else
                throw new ApkExceptionNotConnected();
        }

        /// <summary>
        /// A cached counterpart of GetOpenCircuitPotentialUsed, set only during SyncEmbeddedToHost.
        /// </summary>
        public double OpenCircuitPotentialUsed
        {
            get
            {
                return _openCircuitPotentialUsed;
            }
            private set
            {
                _openCircuitPotentialUsed = value;
            }
        }

        public double GetOpenCircuitPotentialUsed()
        {
            if (IsConnected)
            {
                return EFunctionHandler.GetValue(EFunctionHandler.Value_index_Get_OpenCircuitPotentialUsed).dblVal;
            }
            else
                throw new ApkExceptionNotConnected();
        }
        
        private object GetHostValue(ICommandParameter p)
        {
            CommandHParameter cp = p as CommandHParameter;
            if (cp == null)
                return p.Value;

            return cp.HParameter.InnerParameterObject.Value;
        }

        /// <summary>
        /// Passes the start, stop and both vertex values to Statistics.MaxAbs.
        /// </summary>
        internal virtual double MaxAppliedValue()
        {
            return Statistics.MaxAbs(new double[] {StartValue, StopValue, UpperVertex, LowerVertex});
        }

        /// <summary>
        /// Predicts the number of scan points by stepping through the scan on discretized values.
        /// The sign of the step sets the first direction, and every point that is taken counts. For
        /// example, with start 0, stop 0, upper 1, lower -1, step 0.5 and 2 crossings, the points
        /// are 0.5, 1, 0.5, 0 (first crossing), -0.5, -1, -0.5, 0 (second crossing), so the result
        /// is 8.
        /// </summary>
        internal int CalculateRequiredNrOfPoints()
        {
            int pointsCount = 0;

            double startValue = GetDiscreteValue(StartValue);
            double stopValue = GetDiscreteValue(StopValue);
            double upperVertex = GetDiscreteValue(UpperVertex);
            double lowerVertex = GetDiscreteValue(LowerVertex);
            double deltaPeakStart = GetDiscreteValue(Step);

            // A zero step would never move, so only the margin is returned instead of looping
            // forever.
            if (deltaPeakStart == 0.0)
                return ExtraNrOfPoints;

            // A stop value outside the closed interval between the vertices is never reached, so
            // the loop would not end. Only the margin is returned instead.
            if (stopValue > upperVertex || stopValue < lowerVertex)
                return ExtraNrOfPoints;

            // A crossing count of zero or less skips the loop and yields 0 points.
            int stopsCrossed = GetHostInnerParameter((int)ParameterIndices.NrofStopCrossings).ValueAsInt;

            double current = startValue;
            while (stopsCrossed > 0)
            {
                double previous = current;
                current += deltaPeakStart;

                // A crossing counts only when the stop value lies strictly past the previous point
                // and at or before the current one. A start value equal to the stop value
                // therefore does not count as a crossing on the first step. Both points are held
                // within the vertices, where the scan turns, so a stop value on a vertex counts
                // once even when a step overshoots that vertex.
                double reached = Math.Min(Math.Max(current, lowerVertex), upperVertex);
                double left = Math.Min(Math.Max(previous, lowerVertex), upperVertex);
                if ((deltaPeakStart > 0 && reached >= stopValue && stopValue > left) ||
                    (deltaPeakStart < 0 && reached <= stopValue && stopValue < left))
                    stopsCrossed--;

                // The direction reverses once the unclamped point reaches or passes the vertex in
                // the current direction. The next step then moves back from the overshot value,
                // and the clamping above keeps crossing checks within the vertices.
                if ((deltaPeakStart > 0 && current >= upperVertex) ||
                    (deltaPeakStart < 0 && current <= lowerVertex))
                    deltaPeakStart *= -1;

                pointsCount++;
            }

            return pointsCount;
        }

        /// <summary>
        /// Builds a fresh potentiostatic setpoint calculator on the linked interface and setpoint
        /// input, assigns the value and returns what the calculator reports back.
        /// CalculateRequiredNrOfPoints calls this five times for each prediction.
        /// </summary>
        internal virtual double GetDiscreteValue(double value)
        {
            SetpointCalculator sc =
                new SetpointCalculator(ElectroChemicalInterface, Mode.Potentiostatic, CurrentRange.CR07_1A, false, ActiveEI.PrimaryEI);
            sc.MainSetpoint = new Setpoint(SetpointInput, /* for discreting this flag doesnt matter */ false);
            sc.Setpoint = value;
            return sc.Setpoint;
        }

        /// <summary>
        /// This reruns the full simulation loop on every read, so with small steps each access is
        /// costly. GetEstimatedDuration and CalculatedNrOfPointsInDatabuffer both go through it.
        /// </summary>
        [Category("Data/values"), Description("Estimated number of points.")]
        public virtual int CalculatedNrOfPoints
        {
            get
            {
                return CalculateRequiredNrOfPoints();
            }
        }

        /// <summary>
        /// Adds the fixed margin to the prediction, so 8 predicted points give a buffer of 18.
        /// </summary>
        internal int CalculatedNrOfPointsInDatabuffer
        {
            get
            {
                return CalculatedNrOfPoints + ExtraNrOfPoints;
            }
        }


        [Category("Configuration"), Description("Scanrate in V/s. Scanrate = Step (V) / IntervalTime(s).")]
        public double ScanRate
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.Scanrate].ValueAsDouble;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.Scanrate].Value = value;
            }
        }

        /// <summary>
        /// Number of stop-value-crossings before cv stopped.
        /// </summary>
        [Category("Data/values"), Description("Gets the stop cross counter (r/o).")]
        public int StopCrossCounter
        {
            get
            {

                return CommandParameters13[(int)ParameterIndices.StopCrossCounter].ValueAsInt;
                
            }
        }

        /// <summary>
        /// Reading this goes through ValueOfAlphaOption and so may rewrite PostScanOptions.
        /// </summary>
        public double ValueOfAlphaDelay
        {
            get
            {
                return ValueOfAlphaOption.Delay;
            }
        }

        /// <summary>
        /// Holds the setpoint input.
        /// </summary>
        [Category("Parameters - optional"), Description("Specifies setpoint to use.")]
        public HEISetpoint SetpointInput
        {
            // Keeps the setpoint buffer converting with the same setpoint as the parameter link.
            get
            {
                return CommandParameters13[(int)ParameterIndices.SetpointInput].Value as HEISetpoint;
            }
            set
            {
                UnLinkAndLinkWithHObject((int)ParameterIndices.SetpointInput, value);
                if (_calculatedSetpointBuffer != null)
                    _calculatedSetpointBuffer.HEISetpoint = value;
            }
        }

        /// <summary>
        /// Holds the sampler.
        /// </summary>
        [Category("Parameters - optional"), Description("User specified sampler.")]
        public HEISampler Sampler
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.Sampler].Value as HEISampler;
            }
            // Every assigned sampler is parented to this handler, so timing changes made through
            // it affect this handler.
            set
            {
                CommandParameters13[(int)ParameterIndices.Sampler].Value = value;
                if (value != null)
                {
                    value.Parent = this;
                }
            }
        }

        /// <summary>
        /// Holds the options.
        /// </summary>
        [Category("Parameters - optional"), Description("User specified options.")]
        public HOption Options
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.Options].Value as HOption;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.Options].Value = value;
            }
        }

        /// <summary>
        /// After the option is applied, the integrator reset and the sampler timing are rebuilt.
        /// Both depend on the post-scan option list and on the sampler.
        /// </summary>
        public virtual void SetOption(HOption option)
        {
            HOption.SetOption(option, this);
            ReflectToIntegrator();
            ReflectToNewSamplerTimes();
        }

        #region Pre/ PostscanOption support members

        /// <summary>
        /// Always true, so ValueOfAlphaOption and ReflectToIntegrator never take their early return
        /// in this class.
        /// </summary>
        public bool IsPreScanOptionSupported
        {
            get
            {
                return true;
            }
        }

        public HOption PreScanOptions
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.PreScanOptions].Value as HOption;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.PreScanOptions].Value = value;
            }
        }

        public bool IsPostScanOptionSupported
        {
            get
            {
                return true;
            }
        }

        public HOption PostScanOptions
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.PostScanOptions].Value as HOption;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.PostScanOptions].Value = value;
            }
        }

        /// <summary>
        /// Follows the same sequence as SetOption: apply the option, then rebuild the integrator
        /// reset and the sampler timing.
        /// </summary>
        public void SetPreScanOption(HOption option)
        {
            HOption.SetPreScanOption(option, this);
            ReflectToIntegrator();
            ReflectToNewSamplerTimes();
        }

        public void SetPostScanOption(HOption option)
        {
            HOption.SetPostScanOption(option, this);
            ReflectToIntegrator();
            ReflectToNewSamplerTimes();
        }
        #endregion

        /// <summary>
        /// Called before download.
        /// </summary>
        protected override void CreateSubComponents(FunctionCallLayer fcl)
        {
            // SetElectroChemicalInterface removes the interface's values from this list before it
            // relinks, so each download adds them once for the interface that is linked at that
            // time.
            AddPreSampleGetSetValues(ElectroChemicalInterface); //add at the back of the list
  
            base.CreateSubComponents(fcl);
            
        }

        /// <summary>
        /// Typed-down for intellisense.
        /// </summary>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {   
            // The embedded counterpart is created with this handler's function id on the given
            // call layer.
            return new EFHCyclicVoltammetry2(FunctionID, fcl);
        }

        #endregion

        /// <summary>
        /// Determines whether or not this option is used for all FHs in the experiment.
        /// </summary>
        public bool IsGlobalOption
        {
            get { return _isGlobalOption; }
            set { _isGlobalOption = value; }
        }

        /// <summary>
        /// Holds the PropertyBufferContainer
        /// </summary>
        [Category("Parameters - optional"), Description("Property Buffer that stores the required properties.")]
        public HPropertyBufferContainer PropertyBufferContainer
        {
            // The setter retunes the sampler timing. During construction the sampler is still
            // null, so that call returns without doing anything.
            get
            {
                return CommandParameters13[(int)ParameterIndices.PropertyBuffer].Value as HPropertyBufferContainer;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.PropertyBuffer].Value = value;
                ReflectToNewSamplerTimes();

            }
        }

        /// <summary>
        /// The flag is pushed to both the property buffer container and the setpoint word buffer,
        /// each only when it exists. Buffers created later read the flag when they are built.
        /// </summary>
        public bool UseCircularBuffers
        {
            get
            {
                return _useCircularBuffers;
            }
            set
            {
                _useCircularBuffers = value;
                if (PropertyBufferContainer != null)
                    PropertyBufferContainer.UseCircularBuffers = value;

                if (CalculatedSetpointBuffer != null)
                    CalculatedSetpointBuffer.HWordBufferParameter.IsCircular = value;
            }
        }

        /// <summary>
        /// Whether or not to dynamically buffer all datapoints.
        /// </summary>
        [Description("Whether or not to dynamically buffer all datapoints.")]
        public bool UseDynamicHostBuffers
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the CalculatedSetpointBuffer
        /// </summary>
        private CalculatedSetpointBuffer _calculatedSetpointBuffer;

        /// <summary>
        /// Only creates the buffer, sized to the predicted points and set as circular or not.
        /// Assigning it to CalculatedSetpointBuffer is what wires it into the parameters.
        /// </summary>
        private CalculatedSetpointBuffer CreateAndAddSetpointBuffer(int calculatedNrOfPoints)
        {
            HWordBufferParameter wordBufferParameter = new HWordBufferParameter(calculatedNrOfPoints, true);

            CalculatedSetpointBuffer setpointBuffer = new CalculatedSetpointBuffer(this, SetpointInput, wordBufferParameter);
            setpointBuffer.HWordBufferParameter.IsCircular = UseCircularBuffers;

            return setpointBuffer;
        }


        /// <summary>
        /// Holds the CalculatedSetpointBuffer
        /// </summary>
        [Category("Parameters - optional"), Description("Buffer that stores the values set (r/o).")]
        public CalculatedSetpointBuffer CalculatedSetpointBuffer
        {
            // The setter keeps two parameters in step with the buffer: the raw setpoint buffer
            // parameter holds its word buffer, and the SetpointApplied signal holds its value
            // array. Null clears both.
            get
            {
                return _calculatedSetpointBuffer;
            }
            private set
            {
                _calculatedSetpointBuffer = value;

                string setpointAppliedName = ParameterNames.SetpointApplied;

                if (_calculatedSetpointBuffer == null)
                {
                    ((CommandHParameter)CommandParameters13[(int)ParameterIndices.SetpointBuffer]).Parameter = null;

                    CommandParameters13[setpointAppliedName].Value = null;
                }
                else
                {
                    HParameter buffer = _calculatedSetpointBuffer.HWordBufferParameter;
                    ((CommandHParameter)CommandParameters13[(int)ParameterIndices.SetpointBuffer]).Parameter = buffer;
                    CommandParameters13[setpointAppliedName].Value = _calculatedSetpointBuffer.ValueAsArray;
                }
            }
        }

        /// <summary>
        /// Null unless a setpoint buffer is set and its value array is a List&lt;double&gt;.
        /// </summary>
        public List<double> SetpointApplied
        {
            get { return CommandParameters13[ParameterNames.SetpointApplied].Value as List<double>; }
        }

        #region Overrides for improving robustness during huge downloads

        /// <summary>
        /// Overrides <see cref="FunctionHandler.OnStart"/>.
        /// </summary>
        public override void OnStart()
        {
            // A longer function-call timeout is pushed only around the base start. The finally
            // block pops it again, so the layer's earlier timeout comes back even when the start
            // throws.
            try
            {
                if (IsConnected)
                    EFunctionHandler.FunctionCallLayer.PushFunctionTimeOut(20000);

                base.OnStart();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (IsConnected)
                    EFunctionHandler.FunctionCallLayer.PopFunctionTimeOut();
            }
        }
        /// <summary>
        /// Overrides <see cref="FunctionHandler.OnStart(object[])"/>.
        /// </summary>
        public override void OnStart(object[] args)
        {
            try
            {
                // Same pattern as the parameterless OnStart, with a larger timeout value.
                if (IsConnected)
                    EFunctionHandler.FunctionCallLayer.PushFunctionTimeOut(25000);

                base.OnStart(args);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (IsConnected)
                    EFunctionHandler.FunctionCallLayer.PopFunctionTimeOut();
            }
        }

        public override void Reset()
        {
            CommandParameters13["Index"].Value = new List<int>(); //clear the index so it wont break the grid when going from 33.000 to 100 datapoints while not having downloaded the fh

            // The scan number signal is emptied as well, so it cannot be longer than the new data
            // after a reset.
            if (IsScanSupported()) 
            {
                if (CommandParameters13.Contains(SystemSignal.ScanNumber.ToString()))
                {
                    CommandParameterDataArray cpdarray = CommandParameters13[SystemSignal.ScanNumber.ToString()] as CommandParameterDataArray;
                    if (cpdarray != null)
                    {
                        cpdarray.Value = new List<int>();
                    }
                }
            }
            base.Reset();
        }

        #endregion

        /// <summary>
        /// Returns the estimated duration to execute the command.
        /// </summary>
        public override double GetEstimatedDuration()
        {
            // Point count times interval time, without the margin points. For example, 8 points at
            // 0.0244 s give 0.1952 s.
            return CalculatedNrOfPoints * IntervalTime;
        }

        /// <summary>
        /// A null sampler clears the sampler and every buffered property. Otherwise a clone is
        /// taken, so the caller's sampler is never changed, and the handler is marked as using a
        /// local sampler.
        /// </summary>
        public void SetSampler(HEISampler sampler)
        {
            if (sampler == null)
            {
                Sampler = null;
                PropertyBufferContainer.HPropertyBufferCollection.Clear();
            }
            else
            {
                HEISampler clonedSampler = sampler.Clone();

                // Each optimized ADC segment lasts one interval, in microseconds. For example,
                // 0.0244 s becomes 24400.
                foreach (SampleSegmentAdc164 sampleSegment in clonedSampler.SampleSegments.OptimizedSampleSegmentsAdc164)
                    sampleSegment.Duration = Convert.ToInt32(Math.Round(IntervalTime * 1E6));

                this.Sampler = clonedSampler;

                // The buffers get only the margin size here. PreStart resizes them to the
                // predicted point count before a run.
                PropertyBufferContainer.BufferProperties(clonedSampler, ExtraNrOfPoints);

                ReflectToIntegrator();
                ReflectToNewSamplerTimes();
                IsGlobalSampler = false;
            }
           
        }

        /// <summary>
        /// Without a sampler there is nothing to time, so this does nothing.
        /// </summary>
        private void ReflectToNewSamplerTimes()
        {
            if (Sampler == null)
                return;

            ConfigureADMeanTimes();
            
        }

        /// <summary>
        /// Tunes the sampler's averaging times and the post-scan delay so that current is sampled
        /// at about ValueOfAlpha of each interval. The first pass sets quarter- and half-interval
        /// mean times; with 0.0244 s these are 6100 µs and 12200 µs. Each access to
        /// ValueOfAlphaOption below may rewrite PostScanOptions.
        /// </summary>
        public void ConfigureADMeanTimes()
        {
            int aMean1Time = Convert.ToInt32(IntervalTime * 1E6 / 4);
            int aMean2Time = Convert.ToInt32(IntervalTime * 1E6 / 2);
            Sampler.ConfigureAdmeanTimes(aMean1Time, aMean2Time,
                                         Convert.ToInt32(IntervalTime * 1E6),
                                         Convert.ToInt32(ValueOfAlphaOption.Delay * 1E6));

            DurationCalculator dc = new DurationCalculator(this, 4E-5);
            // The duration calculator's result, in seconds, for the commands before the first
            // disable line. It is subtracted from the time available in each interval.
            double initialDuration = dc.CalculateTotalDuration(true, false, false); // Includes commands up to the first disable command line

            double softwareOverheads = 0; // in s
            // The software overhead of each segment is added once for every item named Current,
            // compared without regard to case, and converted from microseconds to seconds.
            foreach (ISampleSegment ss in Sampler.SampleSegments)
            {
                foreach (ISampleSegmentItem ssi in ss.Items)
                {
                    if (string.Compare(ssi.Property.Name, "Current", true) == 0)
                        softwareOverheads += Convert.ToDouble(ss.SoftwareOverheadTime) / 1E6;
                }
            }

            double intervalTime = IntervalTime;
            // The averaging window is recomputed from the target part of the interval plus half
            // the overhead, minus the initial commands, and the mean times are set again as half
            // and quarter of it.
            double requiredDuration = ValueOfAlpha * intervalTime + softwareOverheads / 2 - initialDuration;

            aMean2Time = Convert.ToInt32(requiredDuration * 1E6 / 2);
            aMean1Time = Convert.ToInt32(requiredDuration * 1E6 / 4);
            Sampler.ConfigureAdmeanTimes(aMean1Time, aMean2Time,
                                         Convert.ToInt32(IntervalTime * 1E6),
                                         Convert.ToInt32(ValueOfAlphaOption.Delay * 1E6));

            // The durations of segments that sample Current are summed as in the overhead loop,
            // now with the retuned mean times.
            double currentDuration = 0; // in s
            foreach (ISampleSegment ss in Sampler.SampleSegments)
            {
                foreach (ISampleSegmentItem ssi in ss.Items)
                {
                    if (string.Compare(ssi.Property.Name, "Current", true) == 0)
                        currentDuration += Convert.ToDouble(ss.Duration) / 1E6;
                }
            }

            // The delay fills what remains of the target part of the interval after half the
            // current sampling, but never exceeds the time that the sampler and initial commands
            // leave free. Neither bound goes below 0.
            double delay = Math.Max(intervalTime - ValueOfAlpha * intervalTime - currentDuration / 2, 0);
            delay = Math.Min(Math.Max(intervalTime - (Sampler.Duration / 1E6 + initialDuration), 0), delay);

            // This works out to 1 - currentDuration/(2·interval) - delay/interval. For example,
            // with interval 0.02 s, ValueOfAlpha 0.5 and currentDuration 0.01 s, the delay is
            // 0.005 s and the result is 0.5, so the retuned mean times are kept.
            double calculatedValueOfAlpha = -(currentDuration + 2 * delay - 2 * intervalTime) / (2 * intervalTime);

            // If the target cannot be reached, the quarter- and half-interval mean times are
            // restored with the computed delay. With ValueOfAlpha 1 and any positive current
            // duration, the delay is 0 and the result falls below 1, so this branch always runs.
            if (calculatedValueOfAlpha < ValueOfAlpha)
            {
                aMean1Time = Convert.ToInt32(IntervalTime * 1E6 / 4);
                aMean2Time = Convert.ToInt32(IntervalTime * 1E6 / 2);
                Sampler.ConfigureAdmeanTimes(aMean1Time, aMean2Time,
                                             Convert.ToInt32(IntervalTime * 1E6),
                                             Convert.ToInt32(delay * 1E6));
            }

            // The delay and the achieved alpha are stored even when the mean times were reverted
            // above.
            this.ValueOfAlphaOption.Delay = delay;
            this.ValueOfAlphaCalculated = calculatedValueOfAlpha;
        }

        /// <summary>
        /// SetSampler sets this to false when a sampler is supplied.
        /// </summary>
        public bool IsGlobalSampler
        {
            get { return _isGlobalSampler; }
            set { _isGlobalSampler = value; }
        }

        /// <summary>
        /// Prepares the buffers for a run, and always returns true. Unless overridden, the global
        /// size is set to the predicted points plus the margin. The size is then capped at the
        /// container's maximum and applied to every container and to the setpoint buffer, each of
        /// which is reset.
        /// </summary>
        public bool PreStart()
        {

            if (!GlobalBufferSizeOverride)
                GlobalBufferSize = CalculatedNrOfPointsInDatabuffer;

            int bufferSize = GlobalBufferSize;

            int maxbuff = PropertyBufferContainer.CalculateMaxNrOfElements(2,
                                                                ProcessorType.USB_IF030);
            if (bufferSize > maxbuff)
                bufferSize = maxbuff;

            //смена размера буфера
            foreach (HPropertyBufferContainer container in PropertyBufferContainers)
            {
                container.GlobalBufferSize = bufferSize;
                container.ResetAllHostBuffers();
            }

            if (CalculatedSetpointBuffer != null)
            {
                CalculatedSetpointBuffer.HWordBufferParameter.SetRequiredSize = true;
                CalculatedSetpointBuffer.HWordBufferParameter.SizeRequired = bufferSize;
                CalculatedSetpointBuffer.Reset();
            }

            // register different monitoring/calculating buffers on the command updates

            if (UseDynamicHostBuffers)
            {
                // Every calculated host buffer, and the applied setpoint signal, is added to the
                // updater's watch list, so their values are refreshed while the run is in
                // progress.
                foreach (var buffer in (PropertyBufferContainers.SelectMany<HPropertyBufferContainer, CalculatedHostBuffer>
                    (container => container.CalculatedHostBuffers)))
                    CommandUpdater.AddParameterToWatch(buffer.GetNameForCommandParameter());
                CommandUpdater.AddParameterToWatch(ParameterNames.SetpointApplied);
            }

            return true;
        }
        //called as a function handlercontained in preplugin
        public void Execute()
        {
            throw new ApkException("The method or operation is not implemented.");
        }

        /// <summary>
        /// The command state is switched to PostProcessing during the host calculations. The
        /// finally block restores the previous state, even when a calculation throws.
        /// </summary>
        public void PostStart()
        {
            CommandState state = CommandState;
            try
            {
                CommandState = CommandState.PostProcessing;

                if (UseDynamicHostBuffers)
                {
                    foreach (HPropertyBufferContainer container in PropertyBufferContainers)
                    {
                        foreach (CalculatedHostBuffer buffer in container.CalculatedHostBuffers)
                        {
                            // A buffer that holds fewer values than the elements available is
                            // calculated; otherwise it is trimmed.
                            if (buffer.ValueAsArray.Count < buffer.ElementsAvailable)
                                buffer.Calculate();
                            else
                                buffer.TrimBuffer();
                        }
                    }

                    if (CalculatedSetpointBuffer != null)
                    {
                        if (CalculatedSetpointBuffer.ValueAsArray.Count < CalculatedSetpointBuffer.ElementsAvailable)
                            CalculatedSetpointBuffer.Calculate();
                        else
                            CalculatedSetpointBuffer.TrimBuffer();
                    }
                }

                else
                {
                    // Without dynamic buffers, every host buffer is recalculated in full after the
                    // run.
                    foreach (HPropertyBufferContainer container in PropertyBufferContainers)
                        container.CalculateAllHostBuffers();

                    if (CalculatedSetpointBuffer != null)
                        CalculatedSetpointBuffer.Calculate();
                }

                if (IsScanSupported()) //host computations required due to a lack of enough memory in the embedded layer
                {
                    if (CommandParameters13.Contains(SystemSignal.ScanNumber.ToString()))
                    {
                        CommandParameterDataArray cpdarray = CommandParameters13[SystemSignal.ScanNumber.ToString()] as CommandParameterDataArray;
                        if (cpdarray != null)
                        {
                            cpdarray.Value = ScanExtractor.ExtractScans(this);
                        }
                    }
                }

                // Finds the longest list among the output signal parameters, excluding Index
                // itself; values that are not lists are skipped. Index then becomes 1..N; for
                // example, a longest signal of 18 points gives 1 to 18.
                var maxSignalLength = CommandParameters13.SignalCommandParameters.Where(cp => cp.Name != "Index" && cp.Direction != IParameterDirection.In).Select(signal => signal.Value).OfType<IList>().Select(list => list.Count).Max();
                CommandParameters13["Index"].Value = Enumerable.Range(1, maxSignalLength).ToList();

                if (UseDynamicHostBuffers)
                {


                    // Runs only when both named parameters exist. The raw current samples held by
                    // the calculated current buffer are copied to the raw current parameter as an
                    // array and then cleared from the buffer. An empty or null sample list leaves
                    // both unchanged.
                    if (CommandParameters13.Contains("EI_0.CalcCurrent") && CommandParameters13.Contains("EI_0.RawCurrent"))
                    {
                        ICommandParameter calcCurrentParameter = CommandParameters13["EI_0.CalcCurrent"];
                        CalculatedHostBuffer buffer = PropertyBufferContainer.FindCalculatedHostBuffer(calcCurrentParameter);
                        if (buffer != null)
                        {
                            List<Adc164RawCrSample> rawData = buffer.Adc164RawCrSamples;
                            ICommandParameter rawCurrentParameter = CommandParameters13["EI_0.RawCurrent"];
                            if (rawData != null && rawData.Any())
                            {
                                rawCurrentParameter.Value = rawData.ToArray();
                                buffer.ClearCrSamples();
                            }

                        }
                    }
                }
            }
            finally
            {
                CommandState = state;
            }
        }

        /// <summary>
        /// The simulator always models the scan as potentiostatic.
        /// </summary>
        public virtual SimulatorBase GetSimulator()
        {
            return new SimFHCVPotentiostatic(this);
        }

        public double GetScanRate()
        {
            return ScanRate;
        }

        public double GetIntervalTime()
        {
            return IntervalTime;
        }

        /// <summary>
        /// Always true here. It is virtual and is called from the constructor, Reset and PostStart,
        /// so an override decides whether a scan number signal exists.
        /// </summary>
        public virtual bool IsScanSupported()
        {
            return true;
        }

        private CommandParameterDependancy _initialDirectionDependancy;

        /// <summary>
        /// The setter unsubscribes from the old dependency before subscribing to the new one, so
        /// only the current dependency triggers sampler retiming.
        /// </summary>
        public CommandParameterDependancy InitialDirectionDependancy
        {
            get
            {
                return _initialDirectionDependancy;
            }

            protected set
            {
                if (_initialDirectionDependancy != null)
                    _initialDirectionDependancy.ValuesChanged -= _initialDirectionDependancy_ValuesChanged;

                _initialDirectionDependancy = value;

                if (_initialDirectionDependancy != null)
                    _initialDirectionDependancy.ValuesChanged += _initialDirectionDependancy_ValuesChanged;
            }
        }

        void _initialDirectionDependancy_ValuesChanged(object sender, EventArgs e)
        {
            ReflectToNewSamplerTimes();
        }

        /// <summary>
        /// Forces the step sign from the start position; positions are 0 step, 1 start, 2 lower and
        /// 3 upper. A start at or above the upper vertex makes the step negative, and a start at or
        /// below the lower vertex makes it positive; in between, the sign is unchanged. For
        /// example, step 0.00244 with start 1 and upper 1 becomes -0.00244. When both tests hold,
        /// the positive one applies last.
        /// </summary>
        public static void CalculateInitialDirection(List<ICommandParameter> values)
        {
            if (values[1].ValueAsDouble >= values[3].ValueAsDouble)
                values[0].Value = Math.Abs(values[0].ValueAsDouble) * -1;

            if (values[1].ValueAsDouble <= values[2].ValueAsDouble)
                values[0].Value = Math.Abs(values[0].ValueAsDouble);
        }

        private CommandParameterDependancy _scanrateDependancy;

        /// <summary>
        /// The setter moves the change handler from the old dependency to the new one, like
        /// InitialDirectionDependancy.
        /// </summary>
        public CommandParameterDependancy ScanRateDependancy
        {
            get
            {
                return _scanrateDependancy;
            }

            private set
            {
                if (_scanrateDependancy != null)
                    _scanrateDependancy.ValuesChanged -= scanrate_ValuesChanged;

                _scanrateDependancy = value;

                _scanrateDependancy.ValuesChanged += scanrate_ValuesChanged;
            }
        }
              
        void scanrate_ValuesChanged(object sender, EventArgs e)
        {
            ReflectToNewSamplerTimes();
        }

        /// <summary>
        /// This runs before the fields are restored, so the value set here is a default that stays
        /// in place only when the stream does not restore the field.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext contexct)
        {
            UseDynamicHostBuffers = true;
        }
        /// <summary>
        /// Rebuilds both dependencies against the deserialized parameters, with the same lists and
        /// function order as the constructor, and subscribes the change handlers again. It then
        /// inserts any options or alpha parameter missing from the deserialized list at their enum
        /// positions, so that index-based access stays valid.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            if (ScanRateDependancy != null)
            {
                List<ICommandParameter> inputAndOutputs = new List<ICommandParameter>();
                inputAndOutputs.Add(CommandParameters13[ParameterNames.ScanRate]);
                inputAndOutputs.Add(CommandParameters13[ParameterNames.Step]);
                inputAndOutputs.Add(CommandParameters13[ParameterNames.IntervalTime]);
                List<CommandParameterDependancy.CalculateParameter> functions = new List<CommandParameterDependancy.CalculateParameter>();
                functions.Add(CommandParameterDependancy.CalculateIntervalTime);
                functions.Add(CommandParameterDependancy.CalculateIntervalTime);
                functions.Add(CommandParameterDependancy.CalculateScanRate);

                ScanRateDependancy.SetDependancies(inputAndOutputs, functions);
                ScanRateDependancy.ValuesChanged += scanrate_ValuesChanged;
            }

            if (InitialDirectionDependancy != null)
            {
                List<ICommandParameter> inputAndOutputs = new List<ICommandParameter>();
                inputAndOutputs.Add(CommandParameters13[ParameterNames.Step]);
                inputAndOutputs.Add(CommandParameters13[ParameterNames.StartValue]);
                inputAndOutputs.Add(CommandParameters13[ParameterNames.LowerVertex]);
                inputAndOutputs.Add(CommandParameters13[ParameterNames.UpperVertex]);
                List<CommandParameterDependancy.CalculateParameter> functions = new List<CommandParameterDependancy.CalculateParameter>();
                functions.Add(CalculateInitialDirection);
                functions.Add(CalculateInitialDirection);
                functions.Add(CalculateInitialDirection);
                functions.Add(CalculateInitialDirection);

                InitialDirectionDependancy.SetDependancies(inputAndOutputs, functions);
                InitialDirectionDependancy.ValuesChanged += _initialDirectionDependancy_ValuesChanged;
            }


            if (!CommandParameters13.Contains(ParameterNames.PreScanOptions))
            {
                CommandHParameter cp = new CommandHParameter(ParameterNames.PreScanOptions, "PreScanOptions", new HObjectParameter(null), IParameterDirection.InOut, true);
                cp.Parent = this;
                this.CommandParameters13.Insert((int)ParameterIndices.PreScanOptions, cp);
            }
            if (!CommandParameters13.Contains(ParameterNames.PostScanOptions))
            {
                CommandHParameter cp = new CommandHParameter(ParameterNames.PostScanOptions, "PostScanOptions", new HObjectParameter(null), IParameterDirection.InOut, true);
                cp.Parent = this;
                this.CommandParameters13.Insert((int)ParameterIndices.PostScanOptions, cp);
            }
            if (!CommandParameters13.Contains(ParameterNames.ValueOfAlpha))
            {
                CommandHParameter cp = new CommandHParameter(ParameterNames.ValueOfAlpha, "ValueOfAlpha", new HDoubleParameter(1.0D), "");
                cp.Parent = this;
                this.CommandParameters13.Insert((int)ParameterIndices.ValueOfAlpha, cp);
            }

            this.RemoveHiddenMathParserIndexers("Index");

            // The start, vertex and stop parameters are passed to ReplaceDoubleParameter, in line
            // with the HSetpointParameter type the constructor gives them.
            HSetpointParameter.ReplaceDoubleParameter(CommandParameters13[ParameterNames.StartValue]);
            HSetpointParameter.ReplaceDoubleParameter(CommandParameters13[ParameterNames.UpperVertex]);
            HSetpointParameter.ReplaceDoubleParameter(CommandParameters13[ParameterNames.LowerVertex]);
            HSetpointParameter.ReplaceDoubleParameter(CommandParameters13[ParameterNames.StopValue]);
        }

        /// <summary>
        /// A new single-element list is built on every read, so adding to it has no effect on the
        /// handler.
        /// </summary>
        public IList<HPropertyBufferContainer> PropertyBufferContainers
        {
            get { return new List<HPropertyBufferContainer> { PropertyBufferContainer }; }
        }

        /// <summary>
        /// Gets or sets the size of all the property buffers.
        /// </summary>
        [Category("Parameters - optional"), Description("Size of all the property buffers.")]
        public int GlobalBufferSize
        {
            // PreStart overwrites this with the predicted buffer size unless
            // GlobalBufferSizeOverride is set.
            get;
            set;
            
        }

        /// <summary>
        /// Gets or sets whether the GlobalBufferSize property overrides the size of all property buffers.
        /// </summary>
        [Category("Parameters - optional"), Description("Whether the GlobalBufferSize property overrides the size of all property buffers.")]
        public bool GlobalBufferSizeOverride
        {
            get;
            set;
        }

        /// <summary>
        /// The value index that ToggleScanDirection passes to the embedded GetValue call.
        /// </summary>
        internal const int Value_index_Get_ToggleScanDirection = 50;
        /// <summary>
        /// Does nothing while disconnected. Otherwise it sends the request to the embedded handler
        /// and records an event.
        /// </summary>
        public void ToggleScanDirection()
        {
            if (!IsConnected)
                return;

            EFunctionHandler.GetValue(Value_index_Get_ToggleScanDirection);
            AddEvent("Reverse scan direction toggled");
        } 

        /// <summary>
        /// Setpoint calculations go through the linked electrochemical interface.
        /// </summary>
        protected override SetpointCalculator CreateSetpointCalculator()
        {
            return base.CreateSetpointCalculator(ElectroChemicalInterface);
        }

        /// <summary>
        /// The same margin is used for the buffer size and as the result for a zero step or an
        /// unreachable stop value.
        /// </summary>
        const int ExtraNrOfPoints = 10; // 10 extra is suitable for both 1 as 2 crossings

     

        public GetSetValueDescriptor GetGetSetValueDescriptor()
        {
            return new FHCVGetSetValueDescriptor(this);
        }

        /// <summary>
        /// Lists the six parameters that may change while the scan runs; start value and interval
        /// time are not among them.
        /// </summary>
        public virtual IEnumerable<ICommandParameter> GetRealtimeParameters()
        {
            yield return CommandParameters13[ParameterNames.UpperVertex];
            yield return CommandParameters13[ParameterNames.LowerVertex];
            yield return CommandParameters13[ParameterNames.StopValue];
            yield return CommandParameters13[ParameterNames.NrOfStopCrossings];
            yield return CommandParameters13[ParameterNames.Step];
            yield return CommandParameters13[ParameterNames.ScanRate];
        }

        /// <summary>
        /// Only changes to step or scan rate need the scan held; the other realtime parameters
        /// apply without a hold.
        /// </summary>
        public bool RequiresHold(ICommandParameter parameter)
        {
            return parameter.Name == ParameterNames.Step || parameter.Name == ParameterNames.ScanRate;
        }

        /// <summary>
        /// The step after the same discretization used in the point prediction.
        /// </summary>
        public double GetDiscreteStep()
        {
            return GetDiscreteValue(this.Step);
        }

        /// <summary>
        /// True here because Mode is always potentiostatic, unless a derived class overrides Mode.
        /// </summary>
        public bool CanApplyRelativeSetpoints => Mode == Mode.Potentiostatic;
    }
}
