/*
 * Wraps a connection to a Renteria instrument and exposes its hardware modules, signals and
 * samplers. Connect opens the connection if needed, then Register builds the instrument model from
 * a hardware setup file, registers it with a TheRenteria instance, initializes it and a simulator,
 * and reports collected failures as one AggregateException. The module properties (Dio, Mux, Adc,
 * Dac, Ei, BAModule) build their wrappers from RenteriaInstrument on first read, so they need a
 * prior Connect. Disconnect undoes the registration and closes the connection. Samplers are built
 * from signal display names, either one ADC segment per signal or one shared segment.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using LanvaVan.Renteria;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Shared;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// AutoDual gives COM clients a dual interface generated from this class's public members.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Instrument : IDisposable, IInstrument
    {
        /// <summary>
        /// Holds RenteriaConnection.EmbeddedObjectCount as read in Register, just before the
        /// embedded instrument is created or add-ref'd.
        /// </summary>
        private int _startCount;
        /// <summary>
        /// Holds RenteriaConnection.EmbeddedObjectCount as read in Disconnect, just before the
        /// connection is closed.
        /// </summary>
        private int _endCount;
        /// <summary>
        /// Set by the first Dispose call of either kind, so a later Dispose(true) does not call
        /// Disconnect again.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Wrapper caches filled on first read of the matching property; only the Ei cache is
        /// cleared, by Disconnect.
        /// </summary>
        private DIO _dio_sdk;
        private MUX _mux_sdk;
        private ADC _adc_sdk;
        private DAC _dac_sdk;
        private FraManualControlCommand _fra_sdk;
        private EI _ei_sdk;
        private BAModule _ba_sdk;

        /// <summary>
        /// Created on first read when no connection was passed to the constructor, so the
        /// parameterless constructor still yields a usable connection.
        /// </summary>
        private RenteriaConnection _renteriaConnection_sdk;
        public RenteriaConnection RenteriaConnection
        {
            get
            {
                if (this._renteriaConnection_sdk == null)
                {
                    this._renteriaConnection_sdk = new RenteriaConnection();
                }
                return this._renteriaConnection_sdk;
            }
            private set
            {
                this._renteriaConnection_sdk = value;
            }
        }

        /// <summary>
        /// Null until Register creates it; Disconnect sets it back to null only when the connection
        /// was still open.
        /// </summary>
        private LanvaVan.Renteria.Instrument _renteriaInstrument;
        internal LanvaVan.Renteria.Instrument RenteriaInstrument
        {
            get { return _renteriaInstrument; }
            set
            {
                _renteriaInstrument = value;
            }
        }

        /// <summary>
        /// Left empty, it is filled by Register from the automatic configuration and then kept for
        /// later Register calls.
        /// </summary>
        private string _hardwareSetupFile;
        public String HardwareSetupFile
        {
            get { return _hardwareSetupFile; }
            set
            {
                _hardwareSetupFile = value;
            }
        }

        public Instrument()
        {
        }

        public Instrument(RenteriaConnection renteriaConnection)
            : this()
        {
            this.RenteriaConnection = renteriaConnection;
        }

        ~Instrument()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disconnects this instsance.
        /// </summary>
        /// <param name="disposing">when true the instrument is disconnected</param>
        protected virtual void Dispose(bool disposing)
        {
            // From the finalizer (disposing false) nothing is disconnected, since other managed
            // objects may already have been finalized; the instance is only marked disposed.
            if (disposing && !_disposed)
            {
                Disconnect();
            }

            _disposed = true;
        }

        /// <summary>
        /// dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer has nothing left to do, so it is skipped.
            GC.SuppressFinalize(this);
        }

		/// <summary>
		/// Connects to Renteria instrument.
		/// </summary>
        public void Connect()
        {
            // Runs the overload chain with an empty serial and showNoCalibration true.
            this.Connect(string.Empty);
        }

        public void Connect(string serial)
        {
            Connect(serial, true);
        }

        public void Connect(string serial, bool showNoCalibration)
        {
            // An already open connection, such as one passed to the constructor, is reused;
            // Register runs on every call either way.
            if (!this.RenteriaConnection.IsConnected)
                this.RenteriaConnection.ConnectRenteria(serial);

            this.Register(showNoCalibration);

            // Must follow Register, which is where RenteriaInstrument is created.
            TheRenteria.DefaultInstance = TheRenteria.FindInstance(RenteriaInstrument);

        }

        /// <summary>
        /// Key of the TheRenteria instance that Disconnect unregisters from; reading it needs the
        /// connection info.
        /// </summary>
        private string SerialNr
        {
            get
            {
                return this.RenteriaConnection.RenteriaConnection_sdk.RenteriaConnectionInfo.InstrumentId.SerialUsedInUI;
            }
        }

        private TheRenteria GetTheRenteria()
        {
            return TheRenteria.GetInstance(SerialNr);
        }

        /// <summary>
        /// Registers this instsance.
        /// </summary>
        public void Register(bool showNoCalibration)
        {

            // Paired with PopPollTime near the end of this method, which runs before the collected
            // exceptions are thrown.
            RenteriaConnection.RenteriaConnection_sdk.Ast.PushPollTime(1);
            // The TheRenteria instance is keyed by the instrument id, the same id Disconnect later
            // passes to RemoveInstance.
            var renteria = TheRenteria.CreateInstance(RenteriaConnection.RenteriaConnection_sdk
                .RenteriaConnectionInfo.InstrumentId);

            renteria.Connection = RenteriaConnection.RenteriaConnection_sdk;
            renteria.InstrumentType = RenteriaConnection.RenteriaConnection_sdk.RenteriaConnectionInfo.Instrument;
            renteria.InitializeMinimal(RenteriaConnection.RenteriaConnection_sdk);

            // Without a setup file of its own, the instrument's setup file is written once by the
            // automatic configuration and used from then on.
            if (string.IsNullOrEmpty(HardwareSetupFile))
            {
                var config = new LanvaVan.Renteria.RenteriaHardware.AutoConfigHardware(
                    LanvaVan.Renteria.RenteriaHardware.RenteriaModules.LoadFromEmbeddedResource(),
                    RenteriaConnection.RenteriaConnection_sdk.RenteriaConnectionInfo.InstrumentId);
                config.AutoConfigIfNeeded();
                HardwareSetupFile = config.Filename;
            }

            // The instrument model comes from the setup file, whether given or just produced by
            // auto-configuration.
            RenteriaInstrument = RenteriaFactory.CreateInstrument(HardwareSetupFile);
            renteria.RegisterInstrument(RenteriaInstrument);

            // Taken before CreateOrAddRefEmbeddedInstrument, so the count excludes what that call
            // adds.
            _startCount = RenteriaConnection.EmbeddedObjectCount;
            RenteriaInstrument.CreateOrAddRefEmbeddedInstrument(RenteriaConnection.RenteriaConnection_sdk);

            // Initialize returns its failures as a list instead of throwing; simulator failures
            // are appended to it below.
            var exceptions = RenteriaInstrument.Initialize();

            try
            {
                renteria.Simulator = new InstrumentSimulator(RenteriaInstrument, false);
                renteria.Simulator.SyncAllValues();
            }
            catch (Exception e)
            {
                exceptions.Add(e);
            }

            // The read is for its side effect: it builds the EI wrapper and its sampler and, with
            // the connection open, creates the sampler's embedded object and takes one sample.
            var ei = Ei;

            // Uses the same setup file as above; with no FRA module, or one that is not
            // FraModuleProperties, the result is null and no message is shown.
            var fraModuleProperties = RenteriaFactory.LoadDefaultRenteriaModuleData(_hardwareSetupFile)
                     .FindAvailableModuleByItemRoleUri(ModuleRole.Fra) 
                    as LanvaVan.Renteria.RenteriaHardware.FraModuleProperties;

            // The modal message box blocks until closed; callers that cannot show UI pass
            // showNoCalibration false.
            if (fraModuleProperties != null
                && fraModuleProperties.FraCalibration == null 
                && showNoCalibration)
                MessageBox.Show("Fra Calibration file not found");

            RenteriaConnection.RenteriaConnection_sdk.Ast.PopPollTime();

            // Reached only after the poll time is restored, so all failures from Initialize and
            // the simulator are thrown together.
            if (exceptions.Count > 0)
                throw new AggregateException("Instrument initialization failed.", exceptions);
        }

        /// <summary>
        /// Disconnects this instsance.
        /// </summary>
        public void Disconnect()
        {
            // Unregistering goes through SerialNr and must come before RemoveInstance drops the
            // TheRenteria instance.
            GetTheRenteria().UnregisterInstrument(RenteriaInstrument);
            // Assigning null releases the current sampler; the next read of Ei builds a new one
            // from whatever RenteriaInstrument is then.
            Ei = null;

            // The instance is removed even when the connection is already closed; in that case
            // RenteriaInstrument and the connection are left as they are.
            TheRenteria.RemoveInstance(RenteriaConnection.RenteriaConnection_sdk.RenteriaConnectionInfo.InstrumentId);
            if (this.RenteriaConnection.IsConnected == false)
                return;

            if (RenteriaInstrument != null)
                RenteriaInstrument.ReleaseConnection();
            RenteriaInstrument = null;

            _endCount = this.RenteriaConnection.EmbeddedObjectCount;

            this.RenteriaConnection.Disconnect();
        }

        #region Interfaces

        /// <summary>
        /// Built on first read from RenteriaInstrument and then kept; Disconnect does not reset this
        /// cache, only Ei. Reading it before Connect throws NullReferenceException.
        /// </summary>
        public DIO Dio
        {
            get
            {
                if (_dio_sdk == null)
                {
                    _dio_sdk = new DIO(RenteriaInstrument.FindDio());
                }
                return _dio_sdk;
            }
        }

        public MUX Mux
        {
            get
            {
                if (_mux_sdk == null)
                {
                    // The as-cast yields null when the Mux module is missing or not an HMux, and
                    // that null is what MUX receives.
                    _mux_sdk = new MUX(RenteriaInstrument.FindModuleWithRole(ModuleRole.Mux) as HMux);
                }
                return _mux_sdk;
            }
        }

        public ADC Adc
        {
            get
            {
                if (_adc_sdk == null)
                {
                    _adc_sdk = new ADC(RenteriaInstrument.FindAdc164());
                }
                return _adc_sdk;
            }
        }

        public DAC Dac
        {
            get
            {
                if (_dac_sdk == null)
                {
                    _dac_sdk = new DAC(RenteriaInstrument.FindDac164());
                }
                return _dac_sdk;
            }
        }

        public FraManualControlCommand Fra
        {
            get
            {
                if (_fra_sdk == null)
                {
                    // The measurement is serialized into a copy, and the copy is bound to the
                    // function call layer of the current connection; the cached wrapper stays tied
                    // to that layer.
                    var frm = new FIAMeasurement();

                    frm = LanvaVan.Utils.SerializeHelper.Clone(frm);
                    frm.SetFcl(RenteriaConnection.RenteriaConnection_sdk.Ast.Communication.FunctionCallLayer);

                    // One add per point, one cycle and 4096 points in the averaged data.
                    frm.Smpl_AddsPerPoint = 1;
                    frm.Smpl_CyclesInAveragedData = 1;
                    frm.Smpl_PointsInAveragedData = 4096;

                    this._fra_sdk = new FraManualControlCommand(frm);
                }
                return _fra_sdk;
            }
        }

        public EI Ei
        {
            // Releases the old sampler before replacing it; each non-null EI stored here gets a
            // sampler, so the Release call on the next assignment has one to release.
            private set
            {
                if (_ei_sdk != null) _ei_sdk.Sampler.Release();
                _ei_sdk = value;
                if (_ei_sdk != null)
                {
                    // The multi-segment sampler is built from RenteriaInstrument as it is at
                    // assignment time.
                    _ei_sdk.Sampler = new Sampler(
                        HEISampler.CreateMultiSegmentSampler(
                            RenteriaInstrument, true, true, true), this);

                    // With the connection closed, the sampler is created but has no embedded
                    // object and takes no sample.
                    if (RenteriaConnection.IsConnected)
                    {
                        _ei_sdk.Sampler.EcoObject.CreateOrAddRefEmbObject(
                            RenteriaConnection.RenteriaConnection_sdk.Ast.Communication.FunctionCallLayer);
                        _ei_sdk.Sampler.Sample();
                    }
                }
            }
            get
            {
                // Goes through the private setter so the sampler setup above runs on first read.
                if (_ei_sdk == null)
                {
                    Ei = new EI(RenteriaInstrument.ElectrochemicalInterface);
                }
                return _ei_sdk;
            }
        }

        public IProcedure LoadProcedure(string fileName)
        {
            // The converter throws, so a procedure file that needs conversion fails to load with
            // ApplicationException; the procedure shares this instrument's connection.
            return new Procedure(ProcedureDescription.Load(fileName, true,
                delegate(object o) { throw new ApplicationException("No converter available"); }), RenteriaConnection);
        }

        #endregion

        #region Signals - Sample Optimizer Related Methods

        /// <summary>
        /// Display names of calc properties that are not in the excluded list and reach at least
        /// one raw ADC property through their sources, in CalcProperties order.
        /// </summary>
        public string[] GetSignals
        {
            get
            {
                if (RenteriaInstrument == null)
                    throw new ApplicationException("Cannot retrieve signals when not connected to instrument.");

                List<string> signalNames = new List<string>();
                List<string> excludedVisible = Signals.ExcludedVisibleList();
                foreach (HProperty calcProperty in RenteriaInstrument.Signals.CalcProperties)
                {
                    if (excludedVisible.Contains(calcProperty.Name)) continue;

                    // only calc properties that contain raw data should be included
                    if (CollectTheRawProperties(calcProperty).Count <= 0) continue;

                    signalNames.Add(calcProperty.GetDisplayName());
                }

                return signalNames.ToArray();
            }
        }

        /// <summary>
        /// returns a signal based on the display name
        /// </summary>
        /// <param name="displayName"></param>
        /// <returns></returns>
        public Signal GetSignal(string displayName)
        {
            if (RenteriaInstrument == null)
                throw new ApplicationException("Cannot retrieve signals when not connected to instrument.");

            List<string> excludedVisible = Signals.ExcludedVisibleList();
            foreach (HProperty calcProperty in RenteriaInstrument.Signals.CalcProperties)
            {
                if (excludedVisible.Contains(calcProperty.Name)) continue;

                if (!calcProperty.GetDisplayName().Equals(displayName)) continue;

                // only calc properties that contain raw data should be included
                if (CollectTheRawProperties(calcProperty).Count <= 0) continue;

                return new Signal(calcProperty);
            }
            return null;
        }

        /// <summary>
        /// creates a sampler based on the list of displaynames
        /// </summary>
        /// <param name="signals"></param>
        /// <param name="optimizedTime"></param>
        /// <param name="optimized"></param>
        /// <returns></returns>
        public Sampler CreateSampler(string[] signals, double optimizedTime, bool optimized)
        {
            List<Signal> list = new List<Signal>();

            if (RenteriaInstrument == null)
                throw new ApplicationException("Cannot retrieve signals when not connected to instrument.");

            // Order of the names is kept, so the segments of an optimized sampler follow it.
            foreach (string displayName in signals)
            {
                list.Add(GetSignal(displayName));
            }

            return CreateSampler(list, optimizedTime, optimized);
        }

        /// <summary>
        /// creates a sampler based on the list of signal objects
        /// </summary>
        /// <param name="signals">list of signal objects to sample</param>
        /// <param name="optimizedTime">time to sample. If optimized option is false this  time will be used to see wether signals require
        /// non momentum sampling</param>
        /// <param name="optimized">if true each signal gets its own sample segment</param>
        /// <returns></returns>
        public Sampler CreateSampler(List<Signal> signals, double optimizedTime, bool optimized)
        {
            if (RenteriaInstrument == null)
                throw new ApplicationException("Cannot retrieve signals when not connected to instrument.");

            Sampler sampler;
            // Optimized gives each signal its own segment; otherwise every signal's raw properties
            // share one segment.
            if (optimized)
                sampler = CreateOptimizedSampler(signals, optimizedTime);
            else
                sampler = CreateNonOptimizedSampler(signals, optimizedTime);

            // Without a connection the sampler is returned with no embedded object.
            if (this.RenteriaConnection.IsConnected)
            {
                sampler.EcoObject.CreateOrAddRefEmbObject(
                    RenteriaConnection.RenteriaConnection_sdk.Ast.Communication.FunctionCallLayer);
            }

            return sampler;
        }

        private Sampler CreateNonOptimizedSampler(List<Signal> signals, double optimizedTime)
        {

            var eiSampler = new HEISampler();

            // The time is scaled by one million and rounded by Convert.ToInt32: 0.5 gives 500000;
            // values above about 2147.48 throw OverflowException.
            var segment = new SampleSegmentAdc164(Convert.ToInt32(optimizedTime * 1000 * 1000), true);

            foreach (var sig in signals)
            {
                // Raw properties reached from two signals are added once per signal, since nothing
                // removes repeats.
                foreach (var item in CollectTheRawProperties(sig.EcoObject))
                {
                    segment.Adc164SegmentItems.Add(item);
                }

            }

            eiSampler.SampleSegments.Add(segment);

            return new Sampler(eiSampler, this);
        }

        /// <summary>
        /// Depth-first walk that gathers the property itself if raw, then every raw property
        /// reachable through SourceProperties; a calc from R1 and a calc built on R2 gives R1, R2.
        /// </summary>
        private List<HRawPropertyAdc164> CollectTheRawProperties(HProperty signal)
        {
            var rawProperties = new List<HRawPropertyAdc164>();

            if (signal is HRawPropertyAdc164)
                rawProperties.Add(signal as HRawPropertyAdc164);

            foreach (var src in signal.SourceProperties)
            {
                rawProperties.AddRange(CollectTheRawProperties(src));
            }

            return rawProperties;

        }

        private Sampler CreateOptimizedSampler(List<Signal> signals, double optimizedTime)
        {
            var eiSampler = new HEISampler();

            foreach (var signal in signals)
            {
                eiSampler.SampleSegments.Add(
                    CreateSampleSegmentAdc164(signal, optimizedTime));
            }

            return new Sampler(eiSampler, this);
        }

        private SampleSegmentAdc164 CreateSampleSegmentAdc164(Signal signal, double optimizedTime)
        {
            return CreateSampleSegmentAdc164(signal.EcoObject, optimizedTime);
        }

        /// <summary>
        /// Depth-first search that returns a segment holding only the first raw property found; for
        /// a signal built from R1 and R2 only R1 is sampled, and null comes back when there is
        /// none.
        /// </summary>
        private SampleSegmentAdc164 CreateSampleSegmentAdc164(HProperty signal, double optimizedTime)
        {
            if (signal is HRawPropertyAdc164)
            {
                var segment = new SampleSegmentAdc164(Convert.ToInt32(optimizedTime * 1000 * 1000), true);

                segment.Adc164SegmentItems.Add((HRawPropertyAdc164)signal);

                return segment;
            }

            foreach (var src in signal.SourceProperties)
            {
                var segment = CreateSampleSegmentAdc164(src, optimizedTime);
                if (segment != null)
                    return segment;
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Gets the BA module object
        /// </summary>
        public BAModule BAModule
        {
            get
            {
                if (_ba_sdk == null)
                {
                    // Index 0 selects the first BipotArray module; the as-cast gives null when it
                    // is missing or not an HBAModule.
                    _ba_sdk = new BAModule(RenteriaInstrument.FindModuleWithRole(ModuleRole.BipotArray, 0) as HBAModule);
                }
                return _ba_sdk;
            }
        }
    }
}
