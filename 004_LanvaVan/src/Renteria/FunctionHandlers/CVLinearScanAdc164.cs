using System;
using System.ComponentModel;
using System.Linq;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Renteria.Options;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Monitors;
using System.Runtime.Serialization;

namespace LanvaVan.Renteria.FunctionHandlers
{
    [DefaultProperty("StartValue")]
    [Serializable()]
    public class CVLinearScanAdc164 : CVLinearScan, IOptionSupport, IPropertyBufferSupport, IGlobalSamplerSupport, ILocalSamplerSupport, ISetElectroChemicalInterface
    {
        public const int MaxBufferSize = 30000;


        /// <summary>
        /// Initializes a new instance of the CVLinearScanAdc164 class.
        /// </summary>
        public CVLinearScanAdc164()
            : this(TheRenteria.DefaultInstance.GetInstrument())
        {
        }
        private bool _isGlobalOption = true;

        /// <summary>
        /// Initializes a new instance of the CVLinearScanAdc164 class.
        /// </summary>
        public CVLinearScanAdc164(Instrument instrument)
        {
            Name = LocalizedText = "CVLinearScanAdc164";
            ViewDataID = "CVLinearScanAdc164";
            MonitorAdc164 = new MonitorAdc164();
            MonitorBufferStore = new MonitorBufferStore();
            PropertyBufferContainer = new HPropertyBufferContainer(this);
                        
            StepValue = .00244; //fastest step possible

            SetElectroChemicalInterface(instrument);
            UseDynamicHostBuffers = true;
        }

        #region implementation FunctionHandler
        /// <summary>
        /// Creates Command Updater for the CommandExecutionTime
        /// </summary>
        protected override CommandUpdater CreateCommandUpdater()
        {
            // The instrument is polled every 50 ms during the run.
            CVLinearScanAdc164CommandUpdater cu = new CVLinearScanAdc164CommandUpdater(this, 50d); // polling time = 50ms
            cu.AddParameterToWatch("StopCrossCounter"); // when this parameter is read, a dialog may appear.
            return cu;
        }
        #endregion

        #region implementation EmbeddedObjectOwner

        /// <summary>
        /// Creates the embedded object.
        /// </summary>
        /// <param name="fcl">The FunctionCallLayer for the embedded object.</param>
        /// <returns>An instance of a class derived from the EmbeddedObject class.</returns>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            return new ELinearScanAdc164(fcl);
        }

        #endregion

        /// <summary>
        /// Gets the embedded object of type ELinearScanAdc164
        /// </summary>
        [Browsable(false)]
        internal ELinearScanAdc164 ELinearScanAdc164 { get { return EObjectBase as ELinearScanAdc164; } }

        #region Set ADC164 Sample Intervals

        /// <summary>
        /// Sets the sample intervals to the value set in Data.SampleInterval in micro seconds (µs).
        /// </summary>
        [Description("Sample time (µs) of the ADC164.")]
        public double IntervalTime_µs
        {
            // Converts seconds to microseconds and keeps three significant digits, so 0.0001234 s
            // reads as 123 µs. The setter stores seconds, so values read and written here can
            // differ by that rounding.
            get { return Round.RoundSignificant(IntervalTime * 1.0e6, 3); }
            set { IntervalTime = value / 1.0e6; }
        }

        /// <summary>
        /// Every change of the interval is pushed on to the sampler's AD mean times, so the sampler
        /// and the ADC timing stay in step.
        /// </summary>
        public override double IntervalTime
        {
            get
            {
                return base.IntervalTime;
            }
            set
            {
                base.IntervalTime = value;
                ReflectToNewSamplerTimes();
            }
        }


        /// <summary>
        /// Returns the calculated number of of points.
        /// </summary>
        [Description("Estimated number of datapoints to measure.")]
        [Category("Parameters")]
        public override int CalculatedNrOfPoints
        {
            get
            {
                return System.Convert.ToInt32(
                    GetEstimatedPointsCount(
                        StartValue,
                        UpperVertex,
                        LowerVertex,
                        StepValue,
                        InitialDirection,
                        StopOnStartValueOrVertex,
                        NumberOfStopCrossings)
                    );
            }
        }

        /// <summary>
        /// Get or sets the calculated number of of points in the databuffer.
        /// Calculated by CalculatedNrOfPoints
        /// </summary>
        internal int CalculatedNrOfPointsInDatabuffer
        {
            get
            {
                // Adds a 25% margin over the estimate, for example 300 estimated points give a
                // buffer of 375. Convert.ToInt32 rounds halves to the even number.
                return System.Convert.ToInt32(CalculatedNrOfPoints * 1.25);
            }
        }

        #endregion

        #region Get Parameter NrOfDataPoints

        private uint _nrOfDataPoints;
        [NonSerialized]
        private ValueChangeEventHandler<uint> _nrOfDataPointsChanged;

        /// <summary>
        /// Gets the number of valid datapoints after the measurement is ended.
        /// </summary>
        [Description("Measured number of points (r/o).")]
        [Category("Data/values")]
        public uint NrOfDataPoints
        {
            get
            {
                // Only a connected store is asked for the count. Otherwise the last known value is
                // returned unchanged.
                if (MonitorBufferStore.IsConnected)
                {
                    uint storedPoints = MonitorBufferStore.NumberOfStoredPoints;
                    if (storedPoints != _nrOfDataPoints)
                    {
                        // The event carries the old and the new count, so it is raised before the
                        // field is overwritten. It fires only when the count has actually changed.
                        OnNrOfDataPointsChanged(
                            new ValueChangeEventArgs<uint>(_nrOfDataPoints, storedPoints));

                        _nrOfDataPoints = storedPoints;
                    }
                }
                return _nrOfDataPoints;
            }
        }
        public event ValueChangeEventHandler<uint> NrOfDataPointsChanged
        {
            add { _nrOfDataPointsChanged += value; }
            remove { _nrOfDataPointsChanged -= value; }
        }

        /// <summary>
        /// Called when the property NrOfDataPoints is changed and raises the NrOfDataPointsChanged event.
        /// </summary>
        /// <param name="e">The EventArgs.</param>
        protected virtual void OnNrOfDataPointsChanged(ValueChangeEventArgs<uint> e)
        {
            if (_nrOfDataPointsChanged != null)
                _nrOfDataPointsChanged(this, e);
        }

        /// <summary>
        /// Gets the estimated points count.
        /// </summary>
        /// <param name="startValue">The start value.</param>
        /// <param name="upperVertex">The upper vertex.</param>
        /// <param name="lowerVertex">The lower vertex.</param>
        /// <param name="sampleStep">The sample step.</param>
        /// <param name="initialDirection">The initial direction.</param>
        /// <param name="stopOnStartValueOrVertex">The stop mode; stop at start value or vertex.</param>
        /// <param name="nrOfStopCrossings">The number (as a double) of stop crossings.</param>
        private long GetEstimatedPointsCount(double startValue, double upperVertex, double lowerVertex, double sampleStep, Scangen.ScangenDirection initialDirection, Scangen250.TerminationMode stopOnStartValueOrVertex, ushort nrOfStopCrossings)
        {
            // Guards the divisions below. A zero step would give an infinite quotient, and
            // Convert.ToInt64 throws OverflowException on infinity.
            if (sampleStep == 0)
            {
                return 0;
            }

            long nrOfPoints;
            // The points on one leg are the distance divided by the step, rounded to the nearest
            // whole number. A start value above the upper vertex or below the lower vertex makes a
            // leg negative.
            long nrOfPointsUpEstimated = Convert.ToInt64((upperVertex - startValue) / sampleStep);
            long nrOfPointsDownEstimated = Convert.ToInt64((startValue - lowerVertex) / sampleStep);

            // Worked example: start 0, upper 1, lower -1, step 0.01 gives 100 points up and 100
            // down. With LastVertex, direction Up and 2 crossings this is 2*100 + 1*100 = 300.
            if (stopOnStartValueOrVertex == Scangen250.TerminationMode.LastVertex)
            {
                if (initialDirection == Scangen.ScangenDirection.Up)
                {
                    // One leg fewer is taken in the direction opposite to the first one, because
                    // the scan ends on a vertex after the last crossing.
                    nrOfPoints = nrOfStopCrossings * nrOfPointsUpEstimated + (nrOfStopCrossings - 1) * nrOfPointsDownEstimated;
                }
                else
                {
                    nrOfPoints = nrOfStopCrossings * nrOfPointsDownEstimated + (nrOfStopCrossings - 1) * nrOfPointsUpEstimated;
                }
            }
            else
            {
                // With the same numbers and direction Up, 2 crossings give 2*100 + 2*100 = 400,
                // and 3 crossings give 4*100 + 2*100 = 600. An odd count adds a leg in the first
                // direction and drops one in the other.
                bool isEvenNumberOfStopCrossings = ((nrOfStopCrossings % 2) == 0);
                if (initialDirection == Scangen.ScangenDirection.Up)
                {
                    if (isEvenNumberOfStopCrossings)
                    {
                        nrOfPoints = nrOfStopCrossings * nrOfPointsUpEstimated + nrOfStopCrossings * nrOfPointsDownEstimated;
                    }
                    else
                    {
                        nrOfPoints = (nrOfStopCrossings + 1) * nrOfPointsUpEstimated + (nrOfStopCrossings - 1) * nrOfPointsDownEstimated;
                    }
                }
                else
                {
                    if (isEvenNumberOfStopCrossings)
                    {
                        nrOfPoints = nrOfStopCrossings * nrOfPointsDownEstimated + nrOfStopCrossings * nrOfPointsUpEstimated;
                    }
                    else
                    {
                        nrOfPoints = (nrOfStopCrossings + 1) * nrOfPointsDownEstimated + (nrOfStopCrossings - 1) * nrOfPointsUpEstimated;
                    }
                }
            }


            // Negative legs, or zero crossings (which make the crossings - 1 factor negative), can
            // give a negative total, so the estimate is held at zero.
            if (nrOfPoints < 0)
                nrOfPoints = 0;

            return nrOfPoints;
        }
        #endregion

        #region implementation IGetEmbeddedData

        protected override void GetEmbeddedData()
        {
            // not needed for this FH
        }
        #endregion

        #region implementation ICreateEmbeddedObjectPromilleController

        private MonitorAdc164 _monitorAdc164;
        /// <summary>
        /// A timer class
        /// </summary>
        public MonitorAdc164 MonitorAdc164
        {
            get { return _monitorAdc164; }
            set
            {
                // The old monitor gives up its embedded connection before it is replaced, and the
                // new one is attached only while the handler is connected, so the embedded
                // reference counts stay balanced.
                if (_monitorAdc164 != null && IsConnected)
                {
                    _monitorAdc164.ReleaseConnection();
                }
                _monitorAdc164 = value;
                if (_monitorAdc164 != null && IsConnected)
                {
                    _monitorAdc164.CreateOrAddRefEmbObject(this.ELinearScanAdc164.FunctionCallLayer);
                }
            }
        }

        private MonitorBufferStore _monitorBufferStore;
        /// <summary>
        /// The monitor that makes sure the data is retreived and stored in the correct buffers
        /// </summary>
        public MonitorBufferStore MonitorBufferStore
        {
            get { return _monitorBufferStore; }
            set
            {
                // Same rule as for MonitorAdc164: the old store is released first, and the new one
                // is attached only while connected.
                if (_monitorBufferStore != null && IsConnected)
                {
                    _monitorBufferStore.ReleaseConnection();
                }
                _monitorBufferStore = value;
                if (_monitorBufferStore != null && IsConnected)
                {
                    _monitorBufferStore.CreateOrAddRefEmbObject(this.ELinearScanAdc164.FunctionCallLayer);
                }
            }
        }

        #endregion

        #region implementation ISetElectroChemicalInterface

        /// <summary>
        /// Sets the ElectroChemicalInterface for this FunctionHandler.
        /// </summary>
        /// <param name="instrument">The instrument that is connected to this FunctionHandler.</param>
        public virtual void SetElectroChemicalInterface(Instrument instrument)
        {
            if (instrument != null)
            {
                HEI = instrument.ElectrochemicalInterface;
                
                // A new multi-segment sampler replaces any earlier one whenever the instrument is
                // set.
                Sampler = HEISampler.CreateMultiSegmentSampler(instrument, true, true, true);

                int nrOfPoints = CalculatedNrOfPointsInDatabuffer;
                // The buffer is sized from the estimate with its margin, but it is never larger
                // than MaxBufferSize points.
                if (nrOfPoints > MaxBufferSize) nrOfPoints = MaxBufferSize;

                PropertyBufferContainer.BufferProperties(Sampler, nrOfPoints);
                MonitorAdc164.Sampler = Sampler;
                MonitorBufferStore.HPropertyBuffer = PropertyBufferContainer;
            }
            else
            {
                HEI = null;
                Sampler = null;
            }
        }

        #endregion

        #region Monitor create & destroy related

        #region IDisposable Members

        /// <summary>
        /// The sub-components are released before the base class does its own release, which is the
        /// reverse of the order in which CreateSubComponents attaches them.
        /// </summary>
        protected override void ReleaseSubComponents()
        {
            //release connections first
            Sampler.ReleaseConnection();
            if (Options != null)
            {
                Options.ReleaseConnection();
            }
            PropertyBufferContainer.ReleaseConnection();
            MonitorAdc164.ReleaseConnection();
            MonitorBufferStore.ReleaseConnection();
            base.ReleaseSubComponents();
        }

        #endregion

        #region implementation IEmbeddedObjectOwner

        public override void SyncEmbeddedToHost()
        {
            // The stored count is read first so that only points 0 up to that count are copied to
            // the host. Reading it may also raise NrOfDataPointsChanged.
            int nrOfPoints = Convert.ToInt32(NrOfDataPoints);
            EcoTrace.TraceError("Sync NrDataPoints={0}", nrOfPoints, "SyncEmbeddedToHost");

            PropertyBufferContainer.SyncEmbeddedToHost(0, nrOfPoints);
            if (Options != null)
            {
                Options.SyncEmbeddedToHost();
            }
            base.SyncEmbeddedToHost();
        }

        #region implementation EmbeddedObjectOwner

        /// <summary>
        /// Creates the Sub optional components. overloaded in derived classes
        /// </summary>
        protected override void CreateSubComponents(FunctionCallLayer fcl)
        {
            // The sampler, options, monitors and buffers must all exist on the embedded side
            // before the base class creates its own parts.
            Sampler.CreateOrAddRefEmbObject(fcl);
            if (Options != null)
            {
                if (Options.CreateOrAddRefEmbObject(fcl) == 1) //1 means object is created, so add child to embedded command
                {
                    Options.PostCreation13();
                }
            }
            MonitorAdc164.CreateOrAddRefEmbObject(fcl);
            MonitorBufferStore.CreateOrAddRefEmbObject(fcl);

            PropertyBufferContainer.CreateOrAddRefEmbObject(fcl);

            base.CreateSubComponents(fcl);
        }
        #endregion
        #endregion
        #endregion

        public override void OnPrepare(object[] args)
        {
            base.OnPrepare(args);
            // The ADC monitor is given no property buffer. The buffer store assigned in
            // SetElectroChemicalInterface and SetSampler fills the buffers.
            MonitorAdc164.HPropertyBuffer = null;

            ELinearScanAdc164.SetMonitorAdc164(MonitorAdc164);
            ELinearScanAdc164.SetMonitorBufferStore(MonitorBufferStore);
            // The embedded side takes the interval as whole microseconds, so any fraction is
            // rounded away here.
            ELinearScanAdc164.SetIntervalTime(System.Convert.ToInt32(this.IntervalTime_µs));
            MonitorAdc164.HOptionList = (HOptionList)this.Options;

            // Marks the command as created once the monitors and the interval have been handed to
            // the embedded object.
            CommandState = CommandState.Created;
        }

        #region implementation for IOptionSupport

        #region IOptionSupport Members

        private HEISampler _hEISampler;
        private HOption _hOptions;

        /// <summary>
        /// The User specified sampler.
        /// </summary>
        [Description("User specified sampler.")]
        [Category("Parameters - optional")]
        public HEISampler Sampler
        {
            set
            {
                _hEISampler = value;
                if (value != null)
                {
                    value.Parent = this;
                }
            }
            get
            {
                return _hEISampler;
            }
        }

        /// <summary>
        /// Gets or sets the Option settings.
        /// </summary>
        /// <value>The Option settings for this measurement.</value>
        [Description("User specified options.")]
        [Category("Parameters - optional")]
        public HOption Options
        {
            get { return _hOptions; }
            set { _hOptions = value; }
        }

        /// <summary>
        /// Sets the global option.
        /// </summary>
        /// <param name="option">The new option.</param>
        public virtual void SetOption(HOption option)
        {
            // A new option can change the sampling setup, so the AD mean times are set again
            // afterwards.
            HOption.SetOption(option, this);
            ReflectToNewSamplerTimes();
        }

        /// <summary>
        /// Returns true when the current option can be used during the Global part of a Scan.
        /// This property should be overridden by inherited classes that support other options than the default HDAC200, HSTAT or HCOUL option.
        /// </summary>
        /// <value>Returns true when the current option can be used during the Global part of a Scan.</value>
        public bool IsGlobalOption
        {
            get { return _isGlobalOption; }
            set { _isGlobalOption = value; }
        }
        #endregion


        #region implementation for IOptionSupportWithPrePostOption

        /// <summary>
        /// The Option to be executed before the Scan is executed.
        /// </summary>
        /// <value>The Option to be executed before the Scan is executed.</value>
        /// <exception cref="ApkException">The method or operation is not implemented.</exception>
        public HOption PreScanOptions
        {
            get { throw new ApkException("The method or operation is not implemented."); }
            set { throw new ApkException("The method or operation is not implemented."); }
        }

        /// <summary>
        /// The Option to be executed after the Scan has ended.
        /// </summary>
        /// <value>The Option to be executed after the Scan has ended.</value>
        /// <exception cref="ApkException">The method or operation is not implemented.</exception>
        public HOption PostScanOptions
        {
            get { throw new ApkException("The method or operation is not implemented."); }
            set { throw new ApkException("The method or operation is not implemented."); }
        }

        /// <summary>
        /// Property that returns true when the current Pre Scan option can be used during the Global part of a Scan.
        /// </summary>
        /// <value>Returns true when the current Pre Scan option can be used.</value>
        public bool IsPreScanOptionSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Property that returns true when the current Post Scan option can be used during the Global part of a Scan.
        /// </summary>
        /// <value>Returns true when the current Post Scan option can be used.</value>
        public bool IsPostScanOptionSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Sets the Pre Scan option.
        /// </summary>
        /// <param name="option">The new option.</param>
        /// <exception cref="ApkException">The method or operation is not implemented.</exception>
        public void SetPreScanOption(HOption option)
        {
            throw new ApkException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Sets the Post Scan option.
        /// </summary>
        /// <param name="option">The new option.</param>
        /// <exception cref="ApkException">The method or operation is not implemented.</exception>
        public void SetPostScanOption(HOption option)
        {
            throw new ApkException("The method or operation is not implemented.");
        }
        #endregion
        #endregion

        #region implementation for IPropertyBufferSupport
        private HPropertyBufferContainer _propertyBufferContainer;
        /// <summary>
        /// The PropertyBuffer that is used to mix datapoints.
        /// </summary>
        [Description("Property Buffer that stores the required properties.")]
        [Category("Parameters - optional")]
        public HPropertyBufferContainer PropertyBufferContainer
        {
            get { return _propertyBufferContainer; }
            set
            {
                _propertyBufferContainer = value;
                // A replaced buffer container also triggers a refresh of the sampler times. This
                // does nothing while no sampler is set.
                ReflectToNewSamplerTimes();
            }
        }

        #endregion

        #region ISetSampler Members
        public void SetSampler(HEISampler sampler)
        {
            if (sampler == null)
            {
                // Without a sampler there is nothing to record, so all buffered properties are
                // dropped as well.
                Sampler = null;
                PropertyBufferContainer.HPropertyBufferCollection.Clear();
            }
            else // This should always be a multi-segment sampler
            {
                // The sampler is cloned, so the segment durations written below never change the
                // caller's instance.
                HEISampler newSampler = sampler.Clone();

                foreach (SampleSegmentAdc164 seg in newSampler.SampleSegments.OptimizedSampleSegmentsAdc164)
                {
                    // Every optimized segment takes the interval as its duration. The cast to int
                    // drops the fraction, so 99.9 µs becomes 99.
                    seg.Duration = (int)IntervalTime_µs;
                }

                bool foundPotential = false;

                foreach (SampleSegmentAdc164 seg in newSampler.SampleSegments.SampleSegmentsAdc164)
                {
                    foreach (ISampleSegmentItem item in seg.Adc164SegmentItems)
                    {
                        item.Property.GetDisplayName();
                        // The ScanNumber output parameter is kept only while the raw potential of
                        // WE(1) is sampled. Scans are numbered from that potential once the run
                        // has ended.
                        if (item.Property.GetDisplayName() == "WE(1)." + Resource.RawPotential)
                        {
                            foundPotential = true;
                        }
                    }
                }

                if (foundPotential == false)
                {
                    if (CommandParameters13.Contains(SystemSignal.ScanNumber.ToString()))
                    {
                        for (int i = 0; i < CommandParameters13.Count; i++)
                        {
                            if (CommandParameters13[i].Name == SystemSignal.ScanNumber.ToString())
                            {
                                // Only the first parameter with the ScanNumber name is removed.
                                CommandParameters13.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    if (!CommandParameters13.Contains(SystemSignal.ScanNumber.ToString()))
                    {
                        var param = new CommandParameterDataArray(SystemSignal.ScanNumber.ToString(), new ParameterObject<System.Collections.Generic.List<Int32>>(new System.Collections.Generic.List<Int32>()), IParameterDirection.Out, "", ParameterType.Signal);
                        param.Text = Resource.ScanNumber;
                        CommandParameters13.Add(param);
                    }
                }

                Sampler = newSampler;

                // this is the start of the connection of the sampler (created here) with the properties, so
                //    the wbfl (which contains the properties) can be connected to the HDAC hardware (and the
                //    properties can be updated).

                ulong nrOfPoints = Convert.ToUInt64(CalculatedNrOfPointsInDatabuffer);
                // As in SetElectroChemicalInterface, the buffer is capped at MaxBufferSize points.
                if (nrOfPoints > MaxBufferSize)
                    nrOfPoints = MaxBufferSize;

                PropertyBufferContainer.BufferProperties(newSampler, Convert.ToInt32(nrOfPoints));
                MonitorAdc164.Sampler = newSampler;
                MonitorBufferStore.HPropertyBuffer = PropertyBufferContainer;

                //Update the time of the sampler and ADC times.
                ReflectToNewSamplerTimes();

                // A sampler set here belongs to this handler and not to the global setup.
                IsGlobalSampler = false;
            }
        }

        /// <summary>
        /// Updates the time of the sampler and ADC times.
        /// </summary>
        private void ReflectToNewSamplerTimes()
        {
            if (Sampler == null)
            {
                return;
            }
            ConfigureADMeanTimes();
        }

        public void ConfigureADMeanTimes()
        {
            // With an interval of 100 µs the mean times become 25, 50 and 100 µs. Each is rounded
            // to a whole number by Convert.ToInt32.
            int adMean10 = System.Convert.ToInt32(IntervalTime_µs / 4);
            int adMean5 = System.Convert.ToInt32(IntervalTime_µs / 2);
            Sampler.ConfigureAdmeanTimes(adMean10, adMean5, System.Convert.ToInt32(IntervalTime_µs), 0);
        }

        #endregion

        #region implementation for IGlobalSamplerSupport
        private bool _isGlobalSampler;

        public bool IsGlobalSampler
        {
            get { return _isGlobalSampler; }
            set { _isGlobalSampler = value; }
        }
        #endregion

        #region implementation for IMultipleProperyBufferSupport

        public override bool PreStart()
        {
            // Unless an override is set, the global size follows the estimate with its margin, and
            // it is rewritten on every start.
            if (GlobalBufferSizeOverride == false)
            {
                GlobalBufferSize = CalculatedNrOfPointsInDatabuffer;
            }

            int minSize = GlobalBufferSize;
                        
            // The smaller of the requested size and the largest size the processor allows is
            // applied to every container.
            int maxAllowedSize = PropertyBufferContainer.CalculateMaxNrOfElements(2,ProcessorType.USB_IF030);

            if (minSize > maxAllowedSize)
            {
                minSize = maxAllowedSize;
            }
            
            foreach (var container in PropertyBufferContainers)
            {
                container.GlobalBufferSize = minSize;
                // Host buffers are emptied at each start, so no points from an earlier run are
                // mixed into this one.
                container.ResetAllHostBuffers();
            }

            if (UseDynamicHostBuffers == true)
            {
                foreach (CalculatedHostBuffer buffer in PropertyBufferContainers.SelectMany(container => container.CalculatedHostBuffers))
                {
                    // Each calculated host buffer is watched by name, so the command updater can
                    // read it live while the scan runs.
                    CommandUpdater.AddParameterToWatch(buffer.GetNameForCommandParameter());
                }
            }

            return true;
        }

        protected override void OnPostStart()
        {
            if (UseDynamicHostBuffers == true)
            {
                foreach (var container in PropertyBufferContainers)
                {
                    foreach (CalculatedHostBuffer buffer in container.CalculatedHostBuffers)
                    {                        
                        // A buffer that already holds at least all the available elements is only
                        // trimmed. A shorter one is calculated from the data.
                        if(buffer.ValueAsArray.Count >= buffer.ElementsAvailable)
                        {
                            buffer.TrimBuffer();
                        }
                        else
                        {
                            buffer.Calculate();
                        }
                    }
                }
            }
            else
            {
                foreach (var container in PropertyBufferContainers)
                {
                    container.CalculateAllHostBuffers();
                }
            }
            if (IsScanSupported())
            {
                if (CommandParameters13.Contains(SystemSignal.ScanNumber.ToString()))
                {
                    CommandParameterDataArray param = CommandParameters13[SystemSignal.ScanNumber.ToString()] as CommandParameterDataArray;
                    if (param != null)
                    {
                        // Scan numbers are only filled in when the ScanNumber parameter exists,
                        // which is the case only while the WE(1) raw potential is sampled.
                        var scans = ScanExtractor.ExtractScans(this);
                        if (scans != null)
                        {
                            param.Value = new System.Collections.Generic.List<Int32>(scans);
                        }
                    }
                }
            }
            base.OnPostStart();
        }

        public System.Collections.Generic.IList<HPropertyBufferContainer> PropertyBufferContainers
        {
            // A new one-item list is built on every call, so adding to or removing from it has no
            // effect on the handler.
            get { return new System.Collections.Generic.List<HPropertyBufferContainer>() { PropertyBufferContainer }; }
        }

        [Description("Size of all the property buffers.")]
        [Category("Parameters - optional")]
        public int GlobalBufferSize { get; set; }

        [Description("Whether the GlobalBufferSize property overrides the size of all property buffers.")]
        [Category("Parameters - optional")]
        public bool GlobalBufferSizeOverride { get; set; }

        [Description("Whether or not to dynamically buffer all datapoints.")]
        public bool UseDynamicHostBuffers { get; set; }
        #endregion

        #region Initialization on deserialization of objects

        [OnDeserializing]
        void OnDeserializing(StreamingContext contexct)
        {
            // The constructor does not run during deserialization, so dynamic host buffers are
            // switched on here before the stored fields are read in.
            UseDynamicHostBuffers = true;
        }


        [OnDeserialized]
        void InitializeMonitorBufferStore(StreamingContext context)
        {
            // A deserialized object without a buffer store gets a new one linked to its property
            // buffers.
            if (MonitorBufferStore == null)
            {
                MonitorBufferStore = new MonitorBufferStore() 
                { 
                    HPropertyBuffer = PropertyBufferContainer 
                };
            }
        }

        #endregion
    }




    internal class CVLinearScanAdc164CommandUpdater : CVLinearScanCommandUpdater
    {
        public CVLinearScanAdc164CommandUpdater(FunctionHandler fh, double polltime)
            : base(fh, polltime)
        {
        }

        private CVLinearScanAdc164 CVLinearScanAdc164
        {
            get { return _functionHandler as CVLinearScanAdc164; }
        }

        public override void OnStart()
        {
            //try to subscribe to the dynamic parameters
            IPropertyBufferSupport fhPropBufferSupport = _functionHandler as IPropertyBufferSupport;
            if (fhPropBufferSupport != null)
            {
                // Each subscribed data-array parameter is bound to at most one calculated host
                // buffer, and it is skipped when that buffer is already being read.
                foreach (CommandParameterDataArray parameter in _subscribedParameters.CommandParameters<CommandParameterDataArray>())
                {
                    foreach (var container in fhPropBufferSupport.PropertyBufferContainers)
                    {    
                        CalculatedHostBuffer buffer = container.FindCalculatedHostBuffer(parameter);
                        if (buffer != null)
                        {
                            if (ContainsCalculatedHostBuffer(buffer))
                                break;

                            OnLineReadHostBuffers.Add(new OnLineReadCalculatedHostBuffer(buffer, parameter));
                            break;
                        }
                    }
                }
            }

            base.OnStart();
        }

        protected override void OnUpdate()
        {
            // Reading NrOfDataPoints refreshes the stored count, which may raise
            // NrOfDataPointsChanged, and the live read is limited to that many points.
            OnLineReadCalculatedHostBuffers(System.Convert.ToInt32(CVLinearScanAdc164.NrOfDataPoints));
            base.OnUpdate();
        }

    }
}
