using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using LanvaVan.Renteria.Options;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// Base of the level function handlers (FHLevel, FHPreCurrentRangingCV, and through FHLevel
    /// FHLevelOcp and FHWaitLevel): the embedded level samples the signals of its sampler
    /// <see cref="TotalNrOfDataPointsToMeasure"/> times, once every <see cref="IntervalTime"/>
    /// seconds, into its property buffers. <see cref="Duration"/> is the time this takes:
    /// Duration = IntervalTime × TotalNrOfDataPointsToMeasure. Editing the duration or the
    /// interval time recomputes the number of points; editing the number of points recomputes
    /// the duration.
    /// </summary>
    [Serializable]
    public abstract class FHLevelBase : FunctionHandler, IOptionSupport, IGlobalSamplerSupport, ILocalSamplerSupport,
        IPropertyBufferSupport, ISetElectroChemicalInterface, IPrePostExecute
    {
        /// <summary>
        /// Id the embedded level function handler is created from.
        /// </summary>
        private const int FunctionIdLevel = 0x30301;

        private bool _isGlobalOption = true;
        private bool _isGlobalSampler = true;

        /// <summary>
        /// False leaves the embedded size of the buffers to the firmware until PreStart sizes them.
        /// </summary>
        private bool _setRequiredSize;

        [NonSerialized]
        private CommandParameterDependancy _durationDependancy;

        private const string DurationParameter = "Duration";

        #region Constructors

        /// <summary>
        /// Creates a level that measures <paramref name="totalNrOfPointsToMeasure"/> points, one
        /// every <paramref name="intervalTime"/> seconds.
        /// </summary>
        /// <param name="instrument">The instrument whose signals are sampled, or null for no sampler.</param>
        /// <param name="intervalTime">Interval time in seconds.</param>
        /// <param name="totalNrOfPointsToMeasure">Number of points to measure.</param>
        /// <param name="setRequiredSize">Whether the buffer sizes are pushed to the embedded buffers when they are created.</param>
        protected FHLevelBase(Instrument instrument, double intervalTime, int totalNrOfPointsToMeasure, bool setRequiredSize)
            : base("FHLevel", FunctionIdLevel)
        {
            _setRequiredSize = setRequiredSize;

            // The order of the CommandHParameter adds gives the embedded slots and must match
            // ParameterIndices.
            CommandParameters13.Add(new CommandHParameter(DevStrings.ParameterName_IntervalTimeInusec, "IntervalTime", new HDoubleParameter(intervalTime), "s"));
            CommandParameters13.Add(new CommandHParameter(DevStrings.ParameterName_TotalNrOfPointsToMeasure, "TotalNrOfDataPointsToMeasure", new HLongParameter(totalNrOfPointsToMeasure)));
            CommandParameters13.Add(new CommandHParameter(DevStrings.ParameterName_Sampler, "Sampler", new HObjectParameter(null), true));
            CommandParameters13.Add(new CommandHParameter(DevStrings.ParameterName_Options, "Options", new HObjectParameter(null), IParameterDirection.InOut, true));
            CommandParameters13.Add(new CommandHParameter(DevStrings.ParameterName_SignalBuffer, "PropertyBufferContainer", new HObjectParameter(null), IParameterDirection.InOut, true));
            CommandParameters13.Add(new CommandHParameter(DevStrings.ParameterName_NrOfDataPointsMeasured, "NrOfDataPoints", new HLongParameter(0), IParameterDirection.Out));
            // The duration stays on the host; the embedded level only needs the interval and the
            // number of points.
            CommandParameters13.Add(new CommandParameter(DurationParameter, "Duration", new ParameterObject<double>(intervalTime * totalNrOfPointsToMeasure), IParameterDirection.In, "s"));
            CommandParameters13.SetParent(this);

            PropertyBufferContainer = new HPropertyBufferContainer(this);
            UseDynamicHostBuffers = true;

            SetElectroChemicalInterface(instrument);

            CreateDurationDependancy();
        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        protected FHLevelBase(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

        #region Timing

        /// <summary>
        /// Links duration, interval time and number of points, in the order the calculators
        /// expect: [0] duration, [1] interval time, [2] number of points.
        /// </summary>
        private void CreateDurationDependancy()
        {
            var parameters = new List<ICommandParameter>
            {
                CommandParameters13[DurationParameter],
                CommandParameters13[(int)ParameterIndices.IntervalTime],
                CommandParameters13[(int)ParameterIndices.TotalNrOfPoints]
            };
            var calculators = new List<CommandParameterDependancy.CalculateParameter>
            {
                CalculateNrOfPoints,
                CalculateNrOfPoints,
                CalculateDuration
            };
            _durationDependancy = new CommandParameterDependancy(parameters, calculators);
            _durationDependancy.ValuesChanged += DurationDependancy_ValuesChanged;
        }

        private void DurationDependancy_ValuesChanged(object sender, EventArgs e)
        {
            // The interval time sets the sample times.
            ReflectToNewSamplerTimes();
        }

        /// <summary>
        /// The number of points is the duration divided by the interval time, rounded to the
        /// nearest whole point: 2.5 s at 0.01 s gives 250. A zero interval time overflows, and the
        /// dependency then puts the edited value back.
        /// </summary>
        private static void CalculateNrOfPoints(List<ICommandParameter> values)
        {
            values[2].Value = Convert.ToInt32(values[0].ValueAsDouble / values[1].ValueAsDouble);
        }

        /// <summary>
        /// The duration is the number of points times the interval time: 5 points at 0.005 s give
        /// 0.025 s.
        /// </summary>
        private static void CalculateDuration(List<ICommandParameter> values)
        {
            values[0].Value = values[2].ValueAsInt * values[1].ValueAsDouble;
        }

        /// <summary>
        /// Interval time in seconds between two measured points.
        /// </summary>
        [Category("Parameters"), Description("Interval time (s) between two measured points.")]
        public virtual double IntervalTime
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.IntervalTime].ValueAsDouble;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.IntervalTime].Value = value;
            }
        }

        /// <summary>
        /// The total number of data points to measure.
        /// </summary>
        [Category("Parameters"), Description("The total number of data points to measure.")]
        public virtual int TotalNrOfDataPointsToMeasure
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.TotalNrOfPoints].ValueAsInt;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.TotalNrOfPoints].Value = value;
            }
        }

        /// <summary>
        /// The duration in seconds of the level.
        /// </summary>
        [Category("Parameters"), Description("The duration (s) of the level.")]
        public double Duration
        {
            get
            {
                return CommandParameters13[DurationParameter].ValueAsDouble;
            }
            set
            {
                CommandParameters13[DurationParameter].Value = value;
            }
        }

        /// <summary>
        /// Number of points measured (r/o).
        /// </summary>
        [Category("Data/values"), Description("Measured number of points (r/o).")]
        public int NrOfDataPoints
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.NrOfDataPointsMeasured].ValueAsInt;
            }
        }

        /// <summary>
        /// The time between two samples; a level that samples faster than its interval returns
        /// that shorter time.
        /// </summary>
        public virtual double GetIntervalTime()
        {
            return IntervalTime;
        }

        public override double GetEstimatedDuration()
        {
            return Duration;
        }

        #endregion

        #region Electrochemical interface and sampler

        /// <summary>
        /// Gives the level the current, potential and time sampler of the instrument's
        /// electrochemical interface; without a registered instrument the level has no sampler.
        /// </summary>
        public virtual void SetElectroChemicalInterface(Instrument instrument)
        {
            if (instrument != null && TheRenteria.FindInstance(instrument) != null)
            {
                Sampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);
            }
            else
            {
                Sampler = null;
            }
            BufferSamplerProperties();
            ReflectToNewSamplerTimes();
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
        /// Sets a copy of the sampler and buffers its signals; a sampler set here belongs to this
        /// level, so it is no longer taken as the global one.
        /// </summary>
        public void SetSampler(HEISampler sampler)
        {
            if (sampler == null)
            {
                Sampler = null;
                BufferSamplerProperties();
            }
            else
            {
                Sampler = sampler.Clone();
                BufferSamplerProperties();
                ReflectToNewSamplerTimes();
                IsGlobalSampler = false;
            }
        }

        public bool IsGlobalSampler
        {
            get { return _isGlobalSampler; }
            set { _isGlobalSampler = value; }
        }

        /// <summary>
        /// Buffers every signal of the sampler for the points to measure.
        /// </summary>
        private void BufferSamplerProperties()
        {
            HPropertyBufferContainer container = PropertyBufferContainer;
            if (container == null)
            {
                return;
            }
            container.BufferProperties(Sampler, TotalNrOfDataPointsToMeasure);
            foreach (HPropertyBuffer buffer in container.HPropertyBufferCollection)
            {
                buffer.BufferParameter.SetRequiredSize = _setRequiredSize;
            }
        }

        protected void ReflectToNewSamplerTimes()
        {
            if (Sampler == null)
            {
                return;
            }
            ConfigureADMeanTimes();
        }

        /// <summary>
        /// Fits the sampler in the sample interval: a quarter of it to average, at most half of it
        /// for the whole sampler. With 0.01 s these are 2500 and 5000 µs.
        /// </summary>
        public void ConfigureADMeanTimes()
        {
            int intervalTime_µs = Convert.ToInt32(GetIntervalTime() * 1E6);
            Sampler.ConfigureAdmeanTimes(intervalTime_µs / 4, intervalTime_µs / 2, intervalTime_µs, 0);
        }

        #endregion

        #region Options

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

        public virtual void SetOption(HOption option)
        {
            HOption.SetOption(option, this);
            ReflectToNewSamplerTimes();
        }

        public bool IsGlobalOption
        {
            get { return _isGlobalOption; }
            set { _isGlobalOption = value; }
        }

        [Browsable(false)]
        public HOption PreScanOptions
        {
            get { throw new ApkException("The method or operation is not implemented."); }
            set { throw new ApkException("The method or operation is not implemented."); }
        }

        [Browsable(false)]
        public HOption PostScanOptions
        {
            get { throw new ApkException("The method or operation is not implemented."); }
            set { throw new ApkException("The method or operation is not implemented."); }
        }

        /// <summary>
        /// A level does not scan, so it has no pre or post scan options.
        /// </summary>
        public bool IsPreScanOptionSupported
        {
            get { return false; }
        }

        public bool IsPostScanOptionSupported
        {
            get { return false; }
        }

        public void SetPreScanOption(HOption option)
        {
            throw new ApkException("The method or operation is not implemented.");
        }

        public void SetPostScanOption(HOption option)
        {
            throw new ApkException("The method or operation is not implemented.");
        }

        #endregion

        #region Property buffers

        /// <summary>
        /// Holds the PropertyBufferContainer
        /// </summary>
        [Category("Parameters - optional"), Description("Property Buffer that stores the required properties.")]
        public HPropertyBufferContainer PropertyBufferContainer
        {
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

        public IList<HPropertyBufferContainer> PropertyBufferContainers
        {
            // A level without a container (e.g. FHPreCurrentRangingCV) stores no signals.
            get
            {
                var containers = new List<HPropertyBufferContainer>();
                if (PropertyBufferContainer != null)
                {
                    containers.Add(PropertyBufferContainer);
                }
                return containers;
            }
        }

        /// <summary>
        /// Gets or sets the size of all the property buffers.
        /// </summary>
        [Category("Parameters - optional"), Description("Size of all the property buffers.")]
        public int GlobalBufferSize { get; set; }

        /// <summary>
        /// Gets or sets whether the GlobalBufferSize property overrides the size of all property buffers.
        /// </summary>
        [Category("Parameters - optional"), Description("Whether the GlobalBufferSize property overrides the size of all property buffers.")]
        public bool GlobalBufferSizeOverride { get; set; }

        /// <summary>
        /// Whether or not to dynamically buffer all datapoints.
        /// </summary>
        [Description("Whether or not to dynamically buffer all datapoints.")]
        public bool UseDynamicHostBuffers { get; set; }

        #endregion

        #region IPrePostExecute

        /// <summary>
        /// Sizes the buffers before the start: to the points to measure unless GlobalBufferSize
        /// overrides it, capped at what the instrument memory holds.
        /// </summary>
        public virtual bool PreStart()
        {
            if (!GlobalBufferSizeOverride)
            {
                GlobalBufferSize = TotalNrOfDataPointsToMeasure;
            }

            foreach (HPropertyBufferContainer container in PropertyBufferContainers)
            {
                container.GlobalBufferSize = Math.Min(GlobalBufferSize, container.CalculateMaxNrOfElements(0, Processor));
                container.ResetAllHostBuffers();
            }

            // The dynamic buffers are watched so their values come in while the level runs.
            if (UseDynamicHostBuffers && CommandUpdater != null)
            {
                foreach (CalculatedHostBuffer buffer in PropertyBufferContainers.SelectMany(container => container.CalculatedHostBuffers))
                {
                    CommandUpdater.AddParameterToWatch(buffer.GetNameForCommandParameter());
                }
            }

            return true;
        }

        public void Execute()
        {
            throw new NotSupportedException();
        }

        public void PostStart()
        {
            // The command state is restored even when the calculation throws.
            CommandState state = CommandState;
            try
            {
                CommandState = CommandState.PostProcessing;
                OnPostStart();
            }
            finally
            {
                CommandState = state;
            }
        }

        /// <summary>
        /// Completes the host buffers from the measured data.
        /// </summary>
        protected virtual void OnPostStart()
        {
            foreach (HPropertyBufferContainer container in PropertyBufferContainers)
            {
                if (UseDynamicHostBuffers)
                {
                    foreach (CalculatedHostBuffer buffer in container.CalculatedHostBuffers)
                    {
                        // A buffer that already holds all available elements is only trimmed.
                        if (buffer.ValueAsArray.Count >= buffer.ElementsAvailable)
                        {
                            buffer.TrimBuffer();
                        }
                        else
                        {
                            buffer.Calculate();
                        }
                    }
                }
                else
                {
                    container.CalculateAllHostBuffers();
                }
            }
        }

        #endregion

        #region Deserialization

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Runs before the fields are restored, so this is the default for data that lacks it.
            UseDynamicHostBuffers = true;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // The dependency is not serialized.
            CreateDurationDependancy();
        }

        #endregion

        /// <summary>
        /// These values must match the order of the CommandHParameter adds in the constructor.
        /// </summary>
        private enum ParameterIndices
        {
            IntervalTime = 0,
            TotalNrOfPoints,
            Sampler,
            Options,
            PropertyBuffer,
            NrOfDataPointsMeasured
        }
    }
}
