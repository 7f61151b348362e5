/*
 * Serves as the abstract base for linear-scan and cyclic-voltammetry measurements: it holds the
 * scan setup (start value, two vertices, scan rate, stop crossings) as positional command
 * parameters and drives an embedded ELinearScan object. The constructor binds the main
 * electrochemical interface and its scan generator, and setting the scan generator also builds the
 * MonitorScangen that tracks progress. CreateSubComponents must run before OnPrepare, which turns
 * the current properties into a scan generator settings bag and hands it, the generator, the
 * interface and the monitor to the embedded object. SyncEmbeddedToHost then reads results back,
 * and ReleaseSubComponents drops every reference taken. A change in scan rate rescales
 * IntervalTime, and PostStart fills an Index signal sized to the longest output signal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Renteria.Monitors;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Renteria.Simulation;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// Performs a Linear Scan.
    /// </summary>
    [Serializable]
    public abstract class CVLinearScan : FunctionHandler, ISimulatable, IScanRateSupport, IDeserializationCallback, IPrePostExecute, ISetpointApplier
    {
        #region Private Fields

        /// <summary>
        /// Not serialized, so it reads 0 after loading until SyncEmbeddedToHost fills it from the
        /// embedded handler.
        /// </summary>
        [NonSerialized]
        private double _referenceVoltageUsed;

        [NonSerialized]
        private double _openCircuitPotentialUsed;

        private HEI _hei;
        private HScangen _hScangen;
        private HScangenSettings _hScangenSettings;

        /// <summary>
        /// These two settings are plain fields rather than command parameters, so they are not in
        /// CommandParameters13 and ParameterIndices does not cover them.
        /// </summary>
        private Scangen.ScangenDirection _initialDirection;
        private Scangen250.TerminationMode _stopOnStartValueOrVertex;
        /// <summary>
        /// Sample interval; multiplied by ScanRate it gives StepValue, and it is rescaled whenever
        /// ScanRate changes.
        /// </summary>
        private double _intervalTime;
        /// <summary>
        /// Replaced with a new MonitorScangen every time a non-null HScangen is assigned.
        /// </summary>
        private MonitorBase _monitor;

        #endregion Private Fields

        #region Abstract Fields & Method

        /// <summary>
        /// Estimated number of datapoints to measure.
        /// </summary>
        [Description("Estimated number of datapoints to measure.")]
        [Category("Parameters")]
        public abstract int CalculatedNrOfPoints { get; }

        public abstract bool PreStart();

        #endregion Abstract Fields & Method

        #region Constructor

        /// <summary>
        /// Parameters are added in the order that ParameterIndices expects, because the properties
        /// read them by position: StartValue 0, UpperVertex 1, LowerVertex 2, NumberOfStopCrossings
        /// 3, ScanRate 4, StopCrossCounter 5.
        /// </summary>
        public CVLinearScan()
        {
            Name = "CVLinearScan";

            LocalizedText = Name;
            CommandParameters13.Add(new CommandHParameter(ParameterNames.StartValue, ParameterNames.StartValue, new HSetpointParameter(0.0), IParameterDirection.In, "V"));
            CommandParameters13.Add(new CommandHParameter(ParameterNames.UpperVertex, ParameterNames.UpperVertex, new HSetpointParameter(1.0), IParameterDirection.In, "V"));
            CommandParameters13.Add(new CommandHParameter(ParameterNames.LowerVertex, ParameterNames.LowerVertex, new HSetpointParameter(-1.0), IParameterDirection.In, "V"));
            CommandParameters13.Add(new CommandParameter(ParameterNames.NumberOfStopCrossings, ParameterNames.NumberOfStopCrossings, new HLongParameter(3), IParameterDirection.In));
            // Set before the scan rate handler is attached, so this default is not rescaled; with
            // the default rate of 0.1 it gives a step of 0.00024.
            IntervalTime = Convert.ToDouble(0.0024M);
            CommandParameters13.Add(new CommandParameter(ParameterNames.ScanRate, ParameterNames.ScanRate, new HDoubleParameter(0.1), IParameterDirection.In, "V/s"));
            // From here on, any scan rate change adjusts IntervalTime so that the step per sample
            // stays the same.
            CommandParameters13[ParameterNames.ScanRate].ValueChanged += CVLinearScan_ScanRateValueChanged;
            // Output parameter that CVLinearScanCommandUpdater writes with the number of crossings
            // reached so far.
            CommandParameters13.Add(new CommandParameter(ParameterNames.StopCrossCounter, ParameterNames.StopCrossCounter, new HLongParameter(0), IParameterDirection.Out, String.Empty));
            CommandParameterDataArray SignalScanNumber = new CommandParameterDataArray(SystemSignal.ScanNumber.ToString(),
                                                        new ParameterObject<System.Collections.Generic.List<int>>(new System.Collections.Generic.List<int>()), IParameterDirection.Out, String.Empty,
                                                        ParameterType.Signal);
            SignalScanNumber.Text = global::LanvaVan.Properties.Resource.ScanNumber;
            CommandParameters13.Add(SignalScanNumber);
            _initialDirection = Scangen.ScangenDirection.Up;
            _stopOnStartValueOrVertex = Scangen250.TerminationMode.LastVertex;
            // The scan generator is looked up on the instrument that owns this interface, and
            // assigning it also creates Monitor.
            HEI = TheRenteria.DefaultInstance.GetMainElectrochemicalInterface();
            HScangen = (HScangen)TheRenteria.GetInstrument(HEI).FindModuleWithRole(ModuleRole.ScanGen);

            // Filled by OnPostStart with row numbers that match the measured signals.
            CommandParameters13.Add(new CommandParameterDataArray("Index", new ParameterObject(new List<int>()), IParameterDirection.Out, String.Empty, ParameterType.Signal));

            CommandParameters13.SetParent(this);
        }

        /// <summary>
        /// Runs after deserialization. It restores the scan rate handler and falls back to default
        /// hardware objects when none were stored, so that CreateSubComponents finds HEI, HScangen
        /// and Monitor set.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            CommandParameters13[ParameterNames.ScanRate].ValueChanged += CVLinearScan_ScanRateValueChanged;
            
            if (HEI == null)
            {
                HEI = TheRenteria.DefaultInstance.GetMainElectrochemicalInterface();
            }
            if (HScangen == null)
            {
                // Unlike the constructor, this looks the scan generator up on the default
                // instrument rather than on HEI's instrument.
                HScangen = (HScangen)TheRenteria.DefaultInstance.GetInstrument().FindModuleWithRole(ModuleRole.ScanGen);
            }

            RemoveHiddenMathParserIndexers("Index");

            // A StartValue stored as a plain parameter is swapped for a CommandHParameter linked
            // to the old one. It is removed first and reinserted at its enum index, so positional
            // access by the properties stays valid.
            if (!(CommandParameters13[ParameterNames.StartValue] is LanvaVan.Renteria.CommandHParameter))
            {
                LanvaVan.Utils.Sequencer.ICommandParameter cp = CommandParameters13[ParameterNames.StartValue];
                CommandParameters13.Remove(cp);
                CommandHParameter chp = new CommandHParameter(ParameterNames.StartValue, ParameterNames.StartValue, new HDoubleParameter(), IParameterDirection.In, "V");
                chp.Parent = this;
                chp.LinkTo(cp);
                HSetpointParameter.ReplaceDoubleParameter(chp);
                CommandParameters13.Insert((int)ParameterIndices.StartValue, chp);                
            }
            // Same replacement for UpperVertex, reinserted at index 1.
            if (!(CommandParameters13[ParameterNames.UpperVertex] is LanvaVan.Renteria.CommandHParameter))
            {
                LanvaVan.Utils.Sequencer.ICommandParameter cp = CommandParameters13[ParameterNames.UpperVertex];
                CommandParameters13.Remove(cp);
                CommandHParameter chp = new CommandHParameter(ParameterNames.UpperVertex, ParameterNames.UpperVertex, new HDoubleParameter(), IParameterDirection.In, "V");
                chp.Parent = this;                
                chp.LinkTo(cp);
                HSetpointParameter.ReplaceDoubleParameter(chp);
                CommandParameters13.Insert((int)ParameterIndices.UpperVertex, chp);
            }
            // Same replacement for LowerVertex, reinserted at index 2.
            if (!(CommandParameters13[ParameterNames.LowerVertex] is LanvaVan.Renteria.CommandHParameter))
            {
                LanvaVan.Utils.Sequencer.ICommandParameter cp = CommandParameters13[ParameterNames.LowerVertex];
                CommandParameters13.Remove(cp);
                CommandHParameter chp = new CommandHParameter(ParameterNames.LowerVertex, ParameterNames.LowerVertex, new HDoubleParameter(), IParameterDirection.In, "V");
                chp.Parent = this;
                chp.LinkTo(cp);
                HSetpointParameter.ReplaceDoubleParameter(chp);
                CommandParameters13.Insert((int)ParameterIndices.LowerVertex, chp);
            }
        }
        #endregion

        #region Embedded Object / SubComponents

        /// <summary>
        /// Returns null if the embedded object is not an ELinearScan.
        /// </summary>
        [Browsable(false)]
        internal ELinearScan ELinearScan
        {
            get
            {
                return EObjectBase as ELinearScan;
            }
        }

        /// <summary>
        /// Used the selected <see cref="Renteria.HEI"/>.
        /// </summary>
        [Browsable(false)]
        public HEI HEI
        {
            get
            {
                return _hei;
            }
            set
            {
                _hei = value;
            }
        }
        /// <summary>
        /// Use the selected scan generator.
        /// </summary>
        public HScangen HScangen
        {
            get
            {
                return _hScangen;
            }
            // Each non-null assignment replaces Monitor with a monitor for the new generator;
            // assigning null keeps the previous monitor.
            set
            {
                _hScangen = value;
                if (_hScangen != null)
                    Monitor = new MonitorScangen(_hScangen);
            }
        }

        /// <summary>
        /// The abstract base has no embedded object of its own; concrete subclasses must override
        /// this.
        /// </summary>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            throw new ApkException("Cannot CreateEmbeddedObject for abstract class");
        }

        /// <summary>
        /// Releases, in order, the settings bag, the generator, the interface and the monitor, then
        /// detaches the monitor from the embedded scan before the base release. The bag is cleared
        /// so the next CreateSubComponents fetches a new one.
        /// </summary>
        protected override void ReleaseSubComponents()
        {
            if (_hScangenSettings != null)
                _hScangenSettings.ReleaseConnection();
            _hScangenSettings = null;
            if (HScangen != null)
                HScangen.ReleaseConnection();
            if (HEI != null)
                HEI.ReleaseConnection();
            if (Monitor != null)
                Monitor.ReleaseConnection();
            ELinearScan.SetMonitorScangen(null);
            base.ReleaseSubComponents();
        }

        [Browsable(false)]
        protected HScangenSettings HScangenSettings
        {
            get
            {
                return _hScangenSettings;
            }
        }

        /// <summary>
        /// Requires HEI, HScangen and Monitor to be non-null. The settings bag is taken from the
        /// generator only after the generator's embedded object exists, and it gets its own
        /// reference.
        /// </summary>
        protected override void CreateSubComponents(FunctionCallLayer fcl)
        {
            HEI.CreateOrAddRefEmbObject(fcl);
            HScangen.CreateOrAddRefEmbObject(fcl);
            Monitor.CreateOrAddRefEmbObject(fcl);

            _hScangenSettings = HScangen.GetPropertyBag();
            _hScangenSettings.CreateOrAddRefEmbObject(fcl);
            base.CreateSubComponents(fcl);
        }

        #endregion

        #region Prepare & SyncEmbeddedToHost

        /// <summary>
        /// Settings are recomputed from the current property values on every prepare and pushed to
        /// the embedded side before the embedded scan is pointed at them, so changes made between
        /// runs take effect.
        /// </summary>
        public override void OnPrepare(object[] args)
        {
            CalculatePropertyBag(ref _hScangenSettings);
            _hScangenSettings.SyncHostToEmbedded();

            ELinearScan.SetScangen(_hScangen);
            ELinearScan.SetScangenSettings(_hScangenSettings);
            ELinearScan.SetEI(_hei);
            ELinearScan.SetMonitorScangen(Monitor.EObjectBase);
            base.OnPrepare(args);
        }

        /// <summary>
        /// Passes the seven scan settings to the generator's converter; ref lets the converter
        /// replace the bag instance.
        /// </summary>
        internal void CalculatePropertyBag(ref HScangenSettings propertyBag)
        {
            HScangen.GetSettingsConverter().CalculatePropertyBag(ref propertyBag, StartValue, UpperVertex, LowerVertex, InitialDirection, ScanRate, StopOnStartValueOrVertex, NumberOfStopCrossings);
        }

        /// <summary>
        /// Subclass data is read first, then the base sync, and last the reference and open-circuit
        /// potentials the embedded handler actually used.
        /// </summary>
        public override void SyncEmbeddedToHost()
        {
            GetEmbeddedData();
            base.SyncEmbeddedToHost();

            ReferencePotentialUsed = EFunctionHandler.GetValue(EFunctionHandler.Value_index_Get_ReferencePotentialUsed).dblVal;
            OpenCircuitPotentialUsed = EFunctionHandler.GetValue(EFunctionHandler.Value_index_Get_OpenCircuitPotentialUsed).dblVal;
        }

        protected abstract void GetEmbeddedData();
        #endregion Prepare & SyncEmbeddedToHost

        #region Designer Properties

        /// <summary>
        /// The order must match the Add calls in the constructor, because the properties index
        /// CommandParameters13 with these values.
        /// </summary>
        protected enum ParameterIndices
        {
            StartValue = 0,
            UpperVertex,
            LowerVertex,
            NumberOfStopCrossings,
            ScanRate,
            StopCrossCounter,
            Options
        }

        [Description("Start point of CV.")]
        [Category("Configuration")]
        public virtual double StartValue
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.StartValue].ValueAsDouble;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.StartValue].Value = value;
            }
        }

        [Description("Upper vertex of the CV.")]
        [Category("Configuration")]
        public virtual double UpperVertex
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.UpperVertex].ValueAsDouble;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.UpperVertex].Value = value;
            }
        }

        [Description("Lower vertex of the CV.")]
        [Category("Configuration")]
        public virtual double LowerVertex
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.LowerVertex].ValueAsDouble;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.LowerVertex].Value = value;
            }
        }

        [Description("Initial scan direction.")]
        [Category("Configuration")]
        public Scangen.ScangenDirection InitialDirection
        {
            get { return _initialDirection; }
            set { _initialDirection = value; }
        }

        [Description("Scan rate.")]
        [Category("Configuration")]
        public virtual double ScanRate
        {
            get
            {
                return CommandParameters13[(int)ParameterIndices.ScanRate].ValueAsDouble;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.ScanRate].Value = value;
            }
        }

        /// <summary>
        /// Keeps the voltage step per sample constant: the old step is the interval times the old
        /// rate, and the new interval is that step divided by the new rate. For example, an
        /// interval of 0.0024 with a rate going from 0.1 to 0.2 keeps the step at 0.00024 and
        /// halves the interval to 0.0012. The interval is left unchanged unless both the old and
        /// the new values are boxed doubles.
        /// </summary>
        void CVLinearScan_ScanRateValueChanged(object sender, LanvaVan.Utils.ValueChangeEventArgs e)
        {
            if (e != null)
            {
                if (e.OldValue != null && e.OldValue is double)
                {
                    if (e.Value != null && e.Value is double)
                    {
                        double oldScanRate = (double)e.OldValue;
                        double newScanRate = (double)e.Value;

                        double oldStepValue = IntervalTime * oldScanRate;
                        IntervalTime = (oldStepValue / newScanRate);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the scan rate.
        /// </summary>
        /// <returns></returns>
        public double GetScanRate()
        {
            return ScanRate;
        }

        /// <summary>
        /// Gets the interval time.
        /// </summary>
        /// <returns></returns>
        public double GetIntervalTime()
        {
            return IntervalTime;
        }

        /// <summary>
        /// CVLinearScanCommandUpdater counts remaining vertices for LastVertex and remaining zero
        /// crossings for any other mode.
        /// </summary>
        [Description("Stop when start value or vertex count has been reached.")]
        [Category("Configuration")]
        [TypeConverter(typeof(ScangenTerminationModeTypeConverter))]
        public virtual Scangen250.TerminationMode StopOnStartValueOrVertex
        {
            get { return _stopOnStartValueOrVertex; }
            set { _stopOnStartValueOrVertex = value; }
        }

        [Description("Number of crossings (start value or vertex) to stop measurement.")]
        [Category("Configuration")]
        public ushort NumberOfStopCrossings
        {
            get
            {
                // Stored as an int and narrowed to ushort here, so values outside 0..65535 wrap.
                return (ushort)CommandParameters13[(int)ParameterIndices.NumberOfStopCrossings].ValueAsInt;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.NumberOfStopCrossings].Value = (int)value;
            }
        }
        /// <summary>
        /// Written during a run by CVLinearScanCommandUpdater, and reset to 0 by it between loop
        /// runs.
        /// </summary>
        [Description("Number of occurred crossings (start value or vertex).")]
        [Category("Configuration")]
        public ushort StopCrossCounter
        {
            get
            {
                return (ushort)CommandParameters13[(int)ParameterIndices.StopCrossCounter].ValueAsInt;
            }
            set
            {
                CommandParameters13[(int)ParameterIndices.StopCrossCounter].Value = (int)value;
            }
        }

        [Description("How many samples should be taken in relation to the scan rate")]
        [Category("Configuration")]
        public double StepValue
        {
            // Derived, not stored. The setter takes the absolute value, so setting -0.001 at a
            // rate of 0.1 gives an interval of 0.01.
            get { return IntervalTime * ScanRate; }
            set { IntervalTime = Math.Abs(value / ScanRate); }
        }

        [Description("Sample interval time.")]
        [Category("Parameters")]
        public virtual double IntervalTime
        {
            get
            {
                return _intervalTime;
            }
            set
            {
                _intervalTime = value;
            }
        }

        /// <summary>
        /// Class to contain the parameter names
        /// </summary>
        public class ParameterNames
        {
            public const string StartValue = "StartValue";
            public const string UpperVertex = "UpperVertex";
            public const string LowerVertex = "LowerVertex";
            public const string NumberOfStopCrossings = "NumberOfStopCrossings";
            public const string ScanRate = "ScanRate";
            public const string SampleValueStep = "SampleValueStep";
            public const string StopCrossCounter = "StopCrossCounter";
            public const string Options = "Options";
            public const string Index = "Index";            
        }
        #endregion Designer Properties

        public override double GetEstimatedDuration()
        {
            // For example, an interval of 0.0024 and 1000 calculated points give 2.4.
            double result = IntervalTime * CalculatedNrOfPoints;
            return result;
        }
        #region Monitor

        public MonitorBase Monitor
        {
            get { return _monitor; }
            // While connected, the old monitor's reference is released and the new monitor is
            // attached to the embedded scan's call layer, which keeps reference counts balanced
            // when the monitor is swapped mid-connection.
            set 
            {
                if (_monitor != null)
                {
                    if (IsConnected)
                    {
                        _monitor.ReleaseConnection();
                    }
                }
                _monitor = value;
                if (_monitor != null)
                {
                    if (IsConnected)
                    {
                        _monitor.CreateOrAddRefEmbObject(ELinearScan.FunctionCallLayer);
                    }
                }
            }
        }

        #endregion Monitor
        #region AdjustForReferenceElectrode

        public double ReferencePotentialUsed
        {
            get { return _referenceVoltageUsed; }
            private set { _referenceVoltageUsed = value; }
        }

        public double OpenCircuitPotentialUsed
        {
            get { return _openCircuitPotentialUsed; }
            private set { _openCircuitPotentialUsed = value; }
        }

        #endregion AdjustForReferenceElectrode
        #region ISimulatable Members

        SimulatorBase ISimulatable.GetSimulator()
        {
            return new SimFHLinearScan(this);
        }

        #endregion ISimulatable Members

        /// <summary>
        /// Polls with a period of 50. Watching StopCrossCounter is what makes the updater compute
        /// crossings and Reset clear the counter.
        /// </summary>
        protected override CommandUpdater CreateCommandUpdater()
        {
            CVLinearScanCommandUpdater result = new CVLinearScanCommandUpdater(this, 50);
            result.AddParameterToWatch(ParameterNames.StopCrossCounter);
            return result;
        }

        /// <summary>
        /// Checks if the scan is supported.
        /// </summary>
        /// <returns>True if the current FunctionHandler supports scan.</returns>
        public bool IsScanSupported()
        {
            return true;
        }


        #region IPrePostExecute Members

        /// <summary>
        /// This handler is driven through PostStart; Execute always throws.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// Starts Execution of the command immediately after prepare 
        /// </summary>
        public void PostStart()
        {
            // The command state is set to PostProcessing only for the duration of OnPostStart and
            // restored in finally, even if OnPostStart throws.
            CommandState oldState = CommandState;
            try
            {
                CommandState = CommandState.PostProcessing;
                OnPostStart();
            }
            finally
            {
                //reset to the old State
                CommandState = oldState;
            }
        }

        /// <summary>
        /// Index becomes 1..N, where N is the longest list among the non-input signals other than
        /// Index. For example, signals with 5 and 8 rows give Index 1 to 8. With no such signals,
        /// Index is left as it was.
        /// </summary>
        protected virtual void OnPostStart()
        {
            // make index
            var signalParameters = from cp in CommandParameters13.SignalCommandParameters where cp.Name != "Index" && cp.Direction != IParameterDirection.In select cp;
            if (signalParameters.Count() != 0)
            {
                int nrOfRows = signalParameters.Select(signal => signal.Value).OfType<System.Collections.IList>().Select(list => list.Count).Max();
                CommandParameters13["Index"].Value = Enumerable.Range(1, nrOfRows).ToList();
            }
        }

        #endregion IPrePostExecute Members

        #region ISetpointApplier Members

        public bool CanApplyRelativeSetpoints
        {
            get { return true; }
        }

        #endregion
    }
}
