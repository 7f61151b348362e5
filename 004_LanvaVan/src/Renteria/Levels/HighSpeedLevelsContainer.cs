/*
 * Runs a high-speed measurement level. It reads two ADC channels into the Channel1 and Channel2
 * signal arrays and builds a matching time array. The host properties (sample time, SoftReg, ADC
 * settings) are written into the embedded ADC settings in SyncHostToEmbedded. SyncEmbeddedToHost
 * reads the ADC memory and the current range of the electrochemical interface. ProcessData then
 * turns the raw samples into timestamps and voltages, or into property values. The three small
 * type converters let channel and gain editors find the ADC through a HighspeedLevelsContainer
 * instance.
 */
using System;
using System.Drawing.Design;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;

using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Monitors;

namespace LanvaVan.Renteria.Levels
{
    /// <summary>
    /// Record container whose samples come from a high-speed ADC rather than a sampler. It allows
    /// exactly one repeat and refuses nested record or high-speed containers.
    /// </summary>
    [Serializable]
    public class HighspeedLevelsContainer : RecordLevelsContainer, IHighSpeedMeasurement
    {
        #region Child Classes

        /// <summary>
        /// Keys under which the two channel arrays are stored in CommandParameters13. They are used
        /// when the arrays are created, when their text is set and when ProcessData fills them.
        /// </summary>
        public class ParameterNames
        {            
            public const string Channel1Array = "Channel1";
            public const string Channel2Array = "Channel2";
        }

        #endregion

        #region Fields

        /// <summary>
        /// Created lazily from the ADC in the HighSpeedAdcSettings getter, or replaced whenever
        /// HighSpeedAdc is assigned.
        /// </summary>
        HighSpeedAdcSettings _highSpeedAdcSettings;

        /// <summary>
        /// Held in seconds. The default of 10E-6 is 10 µs; the setter stores what the ADC converter
        /// returns for a requested time.
        /// </summary>
        double _sampleTime = 10E-6;
      
        /// <summary>
        /// Filled in SyncEmbeddedToHost from the interface's current range and passed to
        /// CalculatePropertyValues in ProcessData. It keeps its last value when no interface was
        /// found.
        /// </summary>
        [NonSerialized] 
        CurrentRange _measuredAtCr = CurrentRange.CR16_1nA; // set as CR16_1nA to ensure something is set to avoid divide by 0 errors.

        /// <summary>
        /// Current-range value of the electrochemical interface. It is set in CreateSubComponents,
        /// or null when no interface is found, and cleared in ReleaseSubComponents.
        /// </summary>
        GetSetValue<CurrentRange> _eiGetCurrentRange;

        HAdc750 _highSpeedAdc;

        /// <summary>
        /// Data of a voltammogram.
        /// </summary>
        [NonSerialized]
        HighSpeedMemoryStream _temporaryAdcMemory;
        #endregion
        
        /// <summary>
        /// Uses the high-speed ADC found on the default instance, which may be null. With a null
        /// ADC the settings stay null and the channel texts are left unset.
        /// </summary>
        public HighspeedLevelsContainer()
            : this(TheRenteria.DefaultInstance.FindAdcHs())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HighspeedLevelsContainer" /> class.
        /// </summary>
        /// <param name="highSpeedAdc">The high speed adc.</param>
        public HighspeedLevelsContainer(HAdc750 highSpeedAdc)
        {
            // The ADC must be assigned before CreateAllSignalArrays, because the channel texts are
            // read from the ADC and from the settings its setter creates.
            Name = LocalizedText = "HighspeedLevelsContainer";

            HighSpeedAdc = highSpeedAdc;
            

            // Initialize member variables that force a 16bit data transfer
            SoftReg = 15;
            // Calls the Repeats override with 1, which is the only value its setter accepts.
            CreateAllSignalArrays();
            Repeats = 1;

            // Levels do not use HPropertybuffer
            base.HPropertybuffer = null;
        }
        
        /// <summary>
        /// Hides the µs alias and the ADC reference from the property list, on top of whatever the
        /// base hides.
        /// </summary>
        protected override void GetPropertiesToHide(List<string> propertiesToHide)
        {
            propertiesToHide.Add("SampleTime_µs");
            propertiesToHide.Add("HighSpeedAdc");
            base.GetPropertiesToHide(propertiesToHide);
        }

        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            return new EHighSpeedLevelsContainer(fcl);
        }

        /// <summary>
        /// Gets or sets the high speed adc settings.
        /// </summary>
        /// <value>The high speed adc settings.</value>
        public HighSpeedAdcSettings HighSpeedAdcSettings 
        {
            // Lazily creates settings from the ADC with ScangenControl switched off. It returns
            // null while no ADC is assigned.
            get
            {
                if (_highSpeedAdcSettings == null && HighSpeedAdc != null)
                {
                    _highSpeedAdcSettings = HighSpeedAdc.CreateHighSpeedSettings();
                    _highSpeedAdcSettings.ScangenControl = false;
                }
                return _highSpeedAdcSettings; 
            }
            set
            { 
                _highSpeedAdcSettings = value; 
            }
        }

        /// <summary>
        /// Embedded objects for the settings and the ADC are created first, then handed to the
        /// embedded container. The current-range object is optional: when no interface exists, 0 is
        /// passed so the embedded side has none.
        /// </summary>
        protected override void CreateSubComponents(FunctionCallLayer fcl)
        {
            HighSpeedAdcSettings.CreateOrAddRefEmbObject(fcl);
            HighSpeedAdc.CreateOrAddRefEmbObject(false, fcl);
            EHighSpeedLevelsContainer.SetHighSpeedAdc(HighSpeedAdc);
            EHighSpeedLevelsContainer.SetHighSpeedAdcSettings(HighSpeedAdcSettings);
            // Get the current range object of the electrochemical interface, if one was found
            _eiGetCurrentRange = GetCurrentRangeObject();
            if (_eiGetCurrentRange != null)
            {
                _eiGetCurrentRange.CreateOrAddRefEmbObject(true, fcl);
                EHighSpeedLevelsContainer.SetGetCurrentrange(_eiGetCurrentRange);
            }
            else
            {
                // EI not found.
                EHighSpeedLevelsContainer.SetGetCurrentrange(0);
            }
            base.CreateSubComponents(fcl);
        }

        /// <summary>
        /// Releases the settings, the ADC and the optional current-range object, then drops the
        /// reference so a later connect looks the interface up again.
        /// </summary>
        protected override void ReleaseSubComponents()
        {
            HighSpeedAdcSettings.ReleaseConnection();
            HighSpeedAdc.ReleaseConnection();
            if (_eiGetCurrentRange != null)
            {
                _eiGetCurrentRange.ReleaseConnection();
            }
            _eiGetCurrentRange = null;
            base.ReleaseSubComponents();
        }

        [Browsable(false)]
        public override int Repeats
        {
            get
            {
                return base.Repeats;
            }
            // Any value other than 1 throws ArgumentOutOfRangeException.
            set
            {
                // Only one repeat for a highspeed measurement
                if (value != 1)
                {
                    throw new ArgumentOutOfRangeException("HighSpeed levels container::Repeats must be 1");
                }
                base.Repeats = value;
            }
        }

        [Browsable(false)]
        public override HEISampler Sampler 
        {
            // We don't need a sampler for highspeed measurements
            get
            {
                return base.Sampler;
            }
            set
            {
                base.Sampler = value;
            }
        }

        [Category("Highspeed adc")]
        public HAdc750 HighSpeedAdc
        {
            get { return _highSpeedAdc; }
            // Throws ApkException while connected. Assigning a new ADC replaces the settings with
            // fresh ones from that ADC, so earlier channel and gain choices are discarded;
            // assigning null clears the settings.
            set
            {
                if (IsConnected)
                {
                    throw new ApkException("Cannot set highspeed ADC while connected");
                }
                _highSpeedAdc = value;
                if (_highSpeedAdc != null)
                {
                    HighSpeedAdcSettings = _highSpeedAdc.CreateHighSpeedSettings();
                    HighSpeedAdcSettings.ScangenControl = false;
                }
                else
                {
                    HighSpeedAdcSettings = null;
                }
            }
        }

        /// <summary>
        /// Null when no embedded object exists or it is of another type.
        /// </summary>
        [Browsable(false)]
        public EHighSpeedLevelsContainer EHighSpeedLevelsContainer { get {return EObjectBase as EHighSpeedLevelsContainer;}}
	

        /// <summary>
        /// sample time (s) of item in highspeed measurement
        /// </summary>
        [Category("Highspeed adc"),
        DisplayName("Interval time (s)"),
        Description("Sample time (s) of the highspeed adc.")]
        public double SampleTime
        {
            get
            {
                return _sampleTime;
            }
            // Throws when no ADC is assigned. Otherwise it stores the sample time the converter
            // returns for the request, which may differ from the value passed in.
            set
            {
                if (HighSpeedAdc == null)
                {
                    throw new NullReferenceException("No high speed ADC available. Please enable ADC750 or ADC10M in your hardware setup.");
                }
                double adcTime = HighSpeedAdc.GetSettingsConverter().HighSpeedSampleTimeConverter.CalculateSettingsForSampleTime(value);
                _sampleTime = adcTime;
            }
        }

        [Category("Highspeed adc")]
        [Description("Sample time (µs) of the highspeed adc.")]
        public double SampleTime_µs
        {
            // Example: a SampleTime of 1.23456E-5 s gives 12.3456 µs, rounded to 3 significant
            // digits as 12.3.
            get
            {
                return Round.RoundSignificant((SampleTime * 1E6), 3);
            }
            set
            {
                // Goes through the SampleTime setter, so the same ADC check and conversion apply.
                SampleTime = value / 1E6;
            }
        }

        public override int CalculatedNrOfPoints
        {
            // Example: a Duration of 0.01 s at the default 10E-6 s gives 1000 points. A zero
            // sample time returns int.MaxValue instead of dividing. Convert.ToInt32 rounds to the
            // nearest integer and throws OverflowException when the ratio exceeds the int range.
            get
            {
                double duration = Duration;
                double sampleTime = SampleTime;
                if (sampleTime != 0)
                {
                    return Convert.ToInt32(duration / sampleTime);
                }
                return int.MaxValue;
            }
        }

        /// <summary>
        /// What should be the SoftReg register for the highspeed measurement.
        /// </summary>
        /// <value>The SoftReg register.</value>
        public byte SoftReg
        {
            // Set to 15 in the constructor. It is copied into the ADC settings in
            // SyncHostToEmbedded and passed to ProcessDataArrays when the data is decoded.
            get; set;
        }

        #region LevelScanLevelBase overrides (HPropertybuffer)
        
        public override HPropertyBufferContainer HPropertybuffer
        {
            get
            {
                return base.HPropertybuffer;
            }
            // Always throws. The constructor therefore clears the buffer through
            // base.HPropertybuffer directly.
            set
            {
                throw new NotSupportedException("Propertybuffer for highspeed levels is always null");
            }
        }

        #endregion
        

        /// <summary>
        /// Returns the text of a current signal parameter.
        /// </summary>
        /// <param name="conv">type converter for channel.</param>
        /// <param name="channelSelection">output selection byte.</param>
        /// <param name="cpChannel">the calc property for the channel, or null.</param>
        /// <returns>The parameter text.</returns>
        private string CommandParameterTextChannel(HighspeedChannelTypeConverter conv, int channelSelection, HCalcProperty cpChannel)
        {
            // Prefers the display name of the channel's calc property. Without one, it falls back
            // to the converter's name for the raw channel selection.
            if (cpChannel != null)
            {
                return ResourceText.GetDisplayName(cpChannel);
            }
            return conv.GetDisplayName(HighSpeedAdc, channelSelection);
        }

        /// <summary>
        /// Not used.
        /// </summary>
        /// <param name="sampler">The sampler.</param>
        public override void SetSampler(HEISampler sampler)
        {
            // Ignores the given sampler and rebuilds the signal arrays with no sampler and no
            // buffer.
            SetSamplerAndBuffer(null, null);
        }
        
        #region Create CommandParameters

        /// <summary>
        /// Creates the three arrays or reuses existing ones with the same names. It then sets their
        /// units to s for time, V for channel 1 and A for channel 2, and refreshes their display
        /// text.
        /// </summary>
        private void CreateAllSignalArrays()
        {
            string tString = "Calc" + SystemSignal.Time;
            string c1String = ParameterNames.Channel1Array;
            string c2String = ParameterNames.Channel2Array;

            HighSpeedAdcCommandHelper.GetOrCreateSignalArray(this, CommandParameters13, new string[] {tString, c1String, c2String});

            CommandParameters13[tString].Unit = "s";
            CommandParameters13[c1String].Unit = "V";
            CommandParameters13[c2String].Unit = "A";

            SetTextForSignalArrays();
        }
        
        /// <summary>
        /// The time text is always set. The channel texts need an ADC and its settings, and take
        /// entries 0 and 1 of the calc property array for channels 1 and 2.
        /// </summary>
        private void SetTextForSignalArrays()
        {
            string tString = "Calc" + SystemSignal.Time;
            CommandParameters13[tString].Text = Resource.Time;
            if (HighSpeedAdc == null)
            {
                return; // nothing to do.
            }

            HCalcProperty[] calcProps = HighSpeedAdc.FindCalcProperties(FindElectrochemicalInterface(), HighSpeedAdcSettings, null);
            string text;
            text = CommandParameterTextChannel(
                new HighspeedSettingsChannel1TypeConverter(),
                HighSpeedAdcSettings.Channel1Selection,
                calcProps[0]);
            CommandParameters13[ParameterNames.Channel1Array].Text = text;
            
            text = CommandParameterTextChannel(
                new HighspeedSettingsChannel2TypeConverter(),
                HighSpeedAdcSettings.Channel2Selection,
                calcProps[1]);
            CommandParameters13[ParameterNames.Channel2Array].Text = text;
        }
        
        /// <summary>
        /// Override to take care of refreshing label text when ItemChanged.
        /// </summary>
        /// <param name="arg"></param>
        public override void OnInternalDataChanged(object arg)
        {
            // Refreshes the labels first so a changed channel selection is shown before the base
            // handles the change.
            SetTextForSignalArrays();
            base.OnInternalDataChanged(arg);
        }

        #endregion

        #region HighSpeedLevels specific code.

        /// <summary>
        /// Rebuilds the signal arrays before the base assigns the sampler and buffer.
        /// </summary>
        internal override void SetSamplerAndBuffer(HEISampler sampler, HPropertyBufferContainer propertyBuffer)
        {
            CreateAllSignalArrays();
            base.SetSamplerAndBuffer(sampler, propertyBuffer);
        }

        public override void OnPrepare(object[] args)
        {
            // Initializes the ADC memory with 0 before the base prepares the run.
            HighSpeedAdc.HighSpeedAdc.InitializeMemoryEx(0);
            base.OnPrepare(args);
        }

        public override void SyncHostToEmbedded()
        {
            // CalculateSettingsForSampleTime must run first. Its return value is ignored here, but
            // it sets the AdcConversionSpeed and AddsPerPoint that are read next.
            HighSpeedSettingsConverter converter = HighSpeedAdc.GetSettingsConverter();
            converter.HighSpeedSampleTimeConverter.CalculateSettingsForSampleTime(SampleTime);
            HighSpeedAdcSettings.Adc750ConvSpeed = converter.HighSpeedSampleTimeConverter.AdcConversionSpeed;
            HighSpeedAdcSettings.AddsPerPoint = converter.HighSpeedSampleTimeConverter.AddsPerPoint;
            HighSpeedAdcSettings.SoftReg = SoftReg;
            // Holding only the Control key at this point opens a modal QuickWatch on the settings
            // before they are sent.
            if (Control.ModifierKeys == (Keys.Control))
            {
                QuickWatch q = new QuickWatch(HighSpeedAdcSettings);
                q.ShowDialog();
            }
            // The settings are synced before the base, and the child containers are flagged after
            // it.
            HighSpeedAdcSettings.SyncHostToEmbedded();
            base.SyncHostToEmbedded();
            SetChildContainers(this);

        }

        /// <summary>
        /// Call before starting the measurement: Set the container(s) to record the level times.
        /// </summary>
        /// <param name="level">The current level</param>
        private static void SetChildContainers(LevelBase level)
        {
            // Recursive walk: each LevelsContainer in the tree gets RecordLevelTimes set, and any
            // other level ends that branch.
            LevelsContainer container = level as LevelsContainer;

            // No LevelsContainer.
            if (container == null) return;
            container.ELevelsContainer.RecordLevelTimes = true;
            foreach (LevelBase childLevel in container.Levels)
            {
                SetChildContainers(childLevel);
            }
        }
        /// <summary>
        /// There are no parameters to get from the embedded object.
        /// This method will calculate the actual data arrays from the buffer.
        /// </summary>
        public override void SyncEmbeddedToHost()
        {
            // Reads MaxPointsMemory points starting at 0 into the buffer that ProcessData
            // consumes.
            _temporaryAdcMemory = HighSpeedAdc.ReadAdcMemoryData(HighSpeedAdc.MaxPointsMemory, 0);

            // Captures the current range now so ProcessData scales the data with the range it was
            // measured at.
            if (_eiGetCurrentRange != null)
            {
                _measuredAtCr = _eiGetCurrentRange.ValueT;
            }
            base.SyncEmbeddedToHost();
        }

        /// <summary>
        /// Gets the current range at which the data was measured.
        /// </summary>
        public CurrentRange MeasuredAtCurrentRange
        {
            get { return _measuredAtCr; }
        }

        /// <summary>
        /// Process data that was read back.
        /// </summary>
        protected override void ProcessData()
        {
            // Needs the buffer filled by SyncEmbeddedToHost. It is decoded using SoftReg before
            // any conversion.
            _temporaryAdcMemory.ProcessDataArrays(SoftReg);

            // The converter works in seconds but CreateTimestamps takes µs. For example, 10E-6 s
            // becomes 10.
            double adcSampleTime = HighSpeedAdc.GetSettingsConverter().HighSpeedSampleTimeConverter.CalculateSettingsForSampleTime(SampleTime);
            adcSampleTime = adcSampleTime * 1E6; // convert to microseconds.
            List<double> times = _temporaryAdcMemory.CreateTimestamps(TimeStampEmbedded, adcSampleTime);

            ParameterObject<List<double>> rawTimeParameterObject = new ParameterObject<List<double>>(times);
            // RawTime is added once and only updated on later runs. Its type is then set to None.
            if (CommandParameters13.Contains("RawTime"))
            {
                CommandParameters13["RawTime"].Value = times;
            }
            else
            {
                CreateAndAddCommandParameter("RawTime", rawTimeParameterObject);
            }
            CommandParameters13["RawTime"].ParameterType = ParameterType.None;
            
            CommandParameters13["Calc" + SystemSignal.Time].Parameter.Value = HCalcPropertyTime.ToDoubles(times);

            /// Get channel selection and apply gain on the values
            HighSpeedSettingsConverter highSpeedConv = HighSpeedAdc.GetSettingsConverter();

            // Each channel gets its own voltage converter, built from that channel's gain and
            // selection. X feeds channel 1 and Y feeds channel 2.
            HighSpeedVoltageConverter ch1Converter = highSpeedConv.HighSpeedVoltageConverter_Channel1(
                    HighSpeedAdcSettings.Channel1Gain,
                    HighSpeedAdcSettings.Channel1Selection);
            HighSpeedVoltageConverter ch2Converter = highSpeedConv.HighSpeedVoltageConverter_Channel2(
                HighSpeedAdcSettings.Channel2Gain,
                HighSpeedAdcSettings.Channel2Selection);

            List<double> myChannel1 = ch1Converter.ToVoltage(_temporaryAdcMemory.X);
            List<double> myChannel2 = ch2Converter.ToVoltage(_temporaryAdcMemory.Y);
            // With the special key combination, the voltages and raw ushort samples are also
            // published as extra parameters.
            if (EcoEnvironment.IsSpecialKeyCombination())
            {
                // show raw data as parameters
                CreateAndAddCommandParameter("Channel1", new ParameterObject<List<double>>(myChannel1));
                CreateAndAddCommandParameter("Channel2", new ParameterObject<List<double>>(myChannel2));
                CreateAndAddCommandParameter("Raw_Channel1", new ParameterObject<List<ushort>>(_temporaryAdcMemory.X));
                CreateAndAddCommandParameter("Raw_Channel2", new ParameterObject<List<ushort>>(_temporaryAdcMemory.Y));

            }
            // Check if primary and secondary CalcProps are TimeDependent properties. If so, get the values of these via the property.
            // this is used with transferfunctions
            HCalcProperty[] calcProps = HighSpeedAdc.FindCalcProperties(FindElectrochemicalInterface(), HighSpeedAdcSettings, null);

            // CalculatePropertyValues returns null when the channel has no property to compute.
            // The plain voltages are stored in that case.
            List<double> values = _temporaryAdcMemory.CalculatePropertyValues(myChannel1, calcProps[0], _measuredAtCr);
            if (values != null)
            {
                CommandParameters13[ParameterNames.Channel1Array].Parameter.Value = values;
            }
            else
            {
                CommandParameters13[ParameterNames.Channel1Array].Parameter.Value = myChannel1;
            }

            values = _temporaryAdcMemory.CalculatePropertyValues(myChannel2, calcProps[1], _measuredAtCr);
            if (values != null)
            {
                CommandParameters13[ParameterNames.Channel2Array].Parameter.Value = values;
            }
            else
            {
                CommandParameters13[ParameterNames.Channel2Array].Parameter.Value = myChannel2;
            }
            // Drops the buffer so the next run must read the ADC memory again.
            _temporaryAdcMemory = null;

            base.ProcessData();
        }
        
        /// <summary>
        /// Adds an output signal data array owned by this container.
        /// </summary>
        private void CreateAndAddCommandParameter(string name, IParameter parameter)
        {
            CommandParameter cp = new CommandParameterDataArray(name, parameter, IParameterDirection.Out, ParameterType.Signal);
            cp.Parent = this;
            CommandParameters13.Add(cp);
        }
        #endregion

        #region Overrides and implementations specific for HighSpeedLevels
        
        /// <summary>
        /// The base check runs first. Level items are accepted, and containers only when they are
        /// neither high-speed nor record containers. Any other level type is refused.
        /// </summary>
        internal override bool CanAddLevel(LevelBase item)
        {
            if (!base.CanAddLevel(item))
            {
                return false;
            }
            
            // Some checks based on type.
            if (item is LevelItem)
            {
                return true;
            }
            else if (item is LevelsContainer)
            {
                if (item is HighspeedLevelsContainer)
                {
                    return false;
                }
                if (item is RecordLevelsContainer)
                {
                    return false;
                }
                return true;    // normal level container
            }
            return false;
        }
        
        protected override void OnLevelItemAdded (LevelItem item)
        {
            // Any item added here has its monitor type set to none, which through LevelItem clears
            // its monitor, so items do not sample on their own.
            if (item != null)
            {
                item.LevelMonitorType = MonitorBase.LevelMonitorType.none;
            }
        }

        #endregion


        /// <summary>
        /// Returns the electrochemical interface or null if not found.
        /// </summary>
        /// <returns></returns>
        private HEI FindElectrochemicalInterface()
        {
            // Returns null when no instance owns the ADC; otherwise it returns that instance's
            // main interface.
            TheRenteria instance = TheRenteria.FindInstance(HighSpeedAdc);
            if (instance == null)
            {
                return null;
            }
            return instance.GetMainElectrochemicalInterface();
        }

        /// <summary>
        /// Returns the CurrentRange GetSetValue of the Electrochemical interface. 
        /// </summary>
        /// <returns>GetSetValue</returns>
        private GetSetValue<CurrentRange> GetCurrentRangeObject()
        {
            // Returns null when there is no interface, or when the "CurrentRange" entry is not a
            // GetSetValue<CurrentRange>.
            HEI ei = FindElectrochemicalInterface();
            if (ei == null)
            {
                return null;
            }
            return ei.GetGetSetValueDescriptor().GetSetValues()["CurrentRange"] as GetSetValue<CurrentRange>;

        }

        public override void OnDeserialization (object sender)
        {
            // Without a stored ADC, the instrument's module with the HighSpeedAdc role is looked
            // up; the setter then creates fresh settings for it.
            if (_highSpeedAdc == null)
            {
                HighSpeedAdc = TheRenteria.DefaultInstance.GetInstrument().FindModuleWithRole(ModuleRole.HighSpeedAdc) as HAdc750;
            }

            // The stored settings are copied onto the current ADC so they match the hardware now
            // present.
            if (HighSpeedAdc != null && HighSpeedAdcSettings != null)
            {
                HighSpeedAdcSettings = HighSpeedAdcSettings.CopyHighSpeedSettings(HighSpeedAdc, HighSpeedAdcSettings);
            }
            
            // When called from ICommandParameter.ItemChanged parent is empty
            foreach (ICommandParameter cp in CommandParameters13)
            {
                // Restores the parent link on every parameter that has none.
                if (cp.Parent == null)
                    cp.Parent = this;
            }
            SetTextForSignalArrays();
            base.OnDeserialization (sender);
        }
    }

    /// <summary>
    /// Typeconverter for Gain for fast highspeed acdqulisitions. Depends on property HighSpeedAdc to be available on instance.
    /// </summary>
    class HighSpeedLevelsGainTypeConverter : HighspeedGainTypeConverter
    {
        /// <summary>
        /// Accepts HighspeedLevelsContainer instances and leaves other types to the base.
        /// </summary>
        protected override bool SupportContextInstance(object instance)
        {
            if (instance is HighspeedLevelsContainer)
            {
                return true;
            }
            return base.SupportContextInstance(instance);
        }

        protected override object GetHighSpeedAdc(object instance)
        {
            // Reads the ADC from a HighspeedLevelsContainer so the gain choices come from that
            // ADC.
            if (instance is HighspeedLevelsContainer)
            {
                return ((HighspeedLevelsContainer)instance).HighSpeedAdc;
            }
            return base.GetHighSpeedAdc(instance);
        }
    }

    class HighspeedSettingsChannel1TypeConverter: HighspeedChannel1TypeConverter
    {
        protected override bool SupportContextInstance(object instance)
        {
            // Also accepts CVLinearScanAdcHs, so the same channel 1 converter serves both owners.
            if (instance is HighspeedLevelsContainer)
            {
                return true;
            }
            else if (instance is CVLinearScanAdcHs)
            {
                return true;
            }
            return base.SupportContextInstance(instance);
        }
        protected override object GetHighSpeedAdc(object instance)
        {
            // Takes the ADC from whichever of the two owner types is given, otherwise defers to
            // the base.
            if (instance is HighspeedLevelsContainer)
            {
                return ((HighspeedLevelsContainer)instance).HighSpeedAdc;
            }
            else if (instance is CVLinearScanAdcHs)
            {
                return ((CVLinearScanAdcHs)instance).HighSpeedAdc;
            }

            return base.GetHighSpeedAdc(instance);
        }
    }

    class HighspeedSettingsChannel2TypeConverter : HighspeedChannel2TypeConverter
    {
        protected override bool SupportContextInstance(object instance)
        {
            // Channel 2 counterpart, accepting the same two owner types.
            if (instance is HighspeedLevelsContainer)
            {
                return true;
            }
            else if (instance is CVLinearScanAdcHs)
            {
                return true;
            }

            return base.SupportContextInstance(instance);
        }
        protected override object GetHighSpeedAdc(object instance)
        {
            // Returns the HighSpeedAdc of the given owner so the channel 2 choices match that ADC.
            if (instance is HighspeedLevelsContainer)
            {
                return ((HighspeedLevelsContainer)instance).HighSpeedAdc;
            }
            else if (instance is CVLinearScanAdcHs)
            {
                return ((CVLinearScanAdcHs)instance).HighSpeedAdc;
            }
            return base.GetHighSpeedAdc(instance);
        }
    }
}
