/*
 * Runs a linear potential scan whose data is captured by a high-speed ADC module, then turns the
 * captured memory into time, channel 1 and channel 2 arrays and labels each point with a scan
 * number. The handler finds the ADC module by role, registers the ADC and its settings with the
 * embedded scan object in CreateSubComponents, and derives sample-time and gain settings in
 * OnPrepare. GetEmbeddedData reads the whole ADC memory and the current range, and OnPostStart
 * converts them through ProcessData before ScanExtractor assigns scan numbers. While the scan
 * runs, a command updater polls single online points into the same channel lists. The ELinearScan
 * family forwards object handles to the embedded side through numbered value ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows;
using System.Xml.Serialization;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FunctionHandlers.CommandUpdaters;
using LanvaVan.Renteria.Monitors;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Maths;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// Serializable handler. The ADC reference and its settings are stored fields, while the raw
    /// stream, the measured current range and the event subscribers are not; the deserialization
    /// callback at the end of the class finds the module again and rebuilds the settings.
    /// </summary>
    [Serializable]
    [DefaultProperty("StartValue")]
    public class CVLinearScanAdcHs : CVLinearScan, IDeserializationCallback, IHighSpeedMeasurement
    {
        /// <summary>
        /// Created lazily from the ADC by the HighSpeedAdcSettings getter when it is still null, so
        /// reads through the property can return a fresh settings object.
        /// </summary>
        private HighSpeedAdcSettings _highSpeedAdcSettings;
        /// <summary>
        /// Found by module role in the constructor and again after deserialization if it is null;
        /// when no such module exists it stays null and the guarded setters skip their ADC-specific
        /// adjustments.
        /// </summary>
        private HAdc750 _highSpeedAdc;

        /// <summary>
        /// Holds the raw ADC memory only from GetEmbeddedData until ProcessData, which sets it back
        /// to null after use.
        /// </summary>
        [NonSerialized]
        private HighSpeedMemoryStream _rawDataStream;

        /// <summary>
        /// Keys of the two channel signal arrays; the command updater looks them up with the
        /// literal strings "Channel1" and "Channel2", so any renaming here must be made there as
        /// well.
        /// </summary>
        public class ParameterNames2
        {
            public const string Channel1Array = "Channel1";
            public const string Channel2Array = "Channel2";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CVLinearScanAdcHs"/> class.
        /// </summary>
        public CVLinearScanAdcHs()
        {
            Name = LocalizedText = "CVLinearScanAdcHs";
            ViewDataID = "CVLinearScanAdcHs";
            // The explicit cast passes null through when no module has the role, but throws if the
            // found module is not an HAdc750.
            HighSpeedAdc = (HAdc750)TheRenteria.DefaultInstance.GetInstrument().FindModuleWithRole(ModuleRole.HighSpeedAdc);
            // Copied into the ADC settings in OnPrepare and passed to ProcessDataArrays after the
            // run, so acquisition and decoding use the same value.
            SoftReg = 15;

            // Default scan rate for new instances; it can be changed afterwards through the
            // inherited property.
            ScanRate = 100.0;

            // Create the signal arrays.
            CreateAllSignalArrays();
        }

        /// <summary>
        /// Creates the time array and the two channel arrays, then sets their units and captions;
        /// the constructor calls it once, so every later lookup by these keys relies on the entries
        /// it creates.
        /// </summary>
        private void CreateAllSignalArrays()
        {
            // Create the signal arrays.
            string timeParameterName = "Calc" + SystemSignal.Time;
            string channel1ParameterName = ParameterNames2.Channel1Array;
            string channel2ParameterName = ParameterNames2.Channel2Array;
            // The unit and text assignments that follow index CommandParameters13 by these three
            // names, so they depend on the helper having added all three entries.
            HighSpeedAdcCommandHelper.GetOrCreateSignalArray(this, CommandParameters13,
                new[] { timeParameterName, channel1ParameterName, channel2ParameterName });
            CommandParameters13[timeParameterName].Unit = "s";
            CommandParameters13[channel1ParameterName].Unit = "V";
            CommandParameters13[channel2ParameterName].Unit = "A";
            SetTextForSignalArrays();
        }

        /// <summary>
        /// Sets the captions for the signal arrays; it runs at construction and again from
        /// OnInternalDataChanged, so the channel captions follow changes to the channel selections.
        /// </summary>
        private void SetTextForSignalArrays()
        {
            string timeParameterName = "Calc" + SystemSignal.Time;
            CommandParameters13[timeParameterName].Text = Resource.Time;

            // Set the captions
            if (HighSpeedAdc != null)
            {
                // Element 0 labels channel 1 and element 1 labels channel 2, the same pairing
                // ProcessData uses for the values, so each caption matches its data. A null
                // element falls back to the converter's name for the selection number.
                var calcProps = HighSpeedAdc.FindCalcProperties(HEI, HighSpeedAdcSettings, null);
                string chan1Name = CommandParameterTextChannel(new HighspeedSettingsChannel1TypeConverter(),
                    HighSpeedAdcSettings.Channel1Selection, calcProps[0]);
                CommandParameters13[ParameterNames2.Channel1Array].Text = chan1Name;
                chan1Name = CommandParameterTextChannel(new HighspeedSettingsChannel2TypeConverter(),
                    HighSpeedAdcSettings.Channel2Selection, calcProps[1]);
                CommandParameters13[ParameterNames2.Channel2Array].Text = chan1Name;
            }
        }

        /// <summary>
        /// The embedded object made here is the one the ELinearScanAdcHs property casts back to
        /// when handles are passed in CreateSubComponents.
        /// </summary>
        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            return new ELinearScanAdcHs(fcl);
        }

        [Browsable(false)]
        internal ELinearScanAdcHs ELinearScanAdcHs
        {
            // The 'as' cast yields null before the embedded object exists or if it has another
            // type.
            get { return EObjectBase as ELinearScanAdcHs; }
        }

        /// <summary>
        /// Gets or sets the high speed ADC.
        /// </summary>
        /// <value>
        /// The high speed ADC.
        /// </value>
        [Browsable(false)]
        public HAdc750 HighSpeedAdc
        {
            get
            {
                return _highSpeedAdc;
            }
            set
            {
                _highSpeedAdc = value;
            }
        }

        /// <summary>
        /// Gets or sets the high speed ADC settings.
        /// </summary>
        /// <value>
        /// The high speed ADC settings.
        /// </value>
        [Editor(
            typeof(HighSpeedAdcEditorDataSourceTypeEditorChannel2Only),
            typeof(UITypeEditor))]
        public HighSpeedAdcSettings HighSpeedAdcSettings
        {
            get
            {
                // Creates settings on first read only when an ADC is present; without one the
                // getter keeps returning null.
                if (_highSpeedAdcSettings == null && HighSpeedAdc != null)
                {
                    _highSpeedAdcSettings = HighSpeedAdc.CreateHighSpeedSettings();
                }
                return _highSpeedAdcSettings;
            }
            set
            {
                _highSpeedAdcSettings = value;
            }
        }

        /// <summary>
        /// Gets or sets the lower vertex.
        /// </summary>
        /// <value></value>
        public override double LowerVertex
        {
            get
            {
                return base.LowerVertex;
            }
            set
            {
                // The base value is stored first, so the gain calculation below reads the new
                // lower vertex together with the current upper vertex. Setting either vertex
                // recomputes the channel 1 gain from the pair.
                base.LowerVertex = value;
                if (HighSpeedAdc != null)
                {
                    HighSpeedSettingsConverter highSpeedSettingsConverter = HighSpeedAdc.GetSettingsConverter();
                    // Calculate and set the gain range setting for auto ranging.
                    HighSpeedAdcSettings.SetGainChannel1Selector(highSpeedSettingsConverter.CalculateGainChannel1(UpperVertex, LowerVertex, GainChannelSelector.Channel1SelectUser.Internal));
                }
            }
        }

        /// <summary>
        /// Gets or sets the upper vertex.
        /// </summary>
        /// <value></value>
        public override double UpperVertex
        {
            get
            {
                return base.UpperVertex;
            }
            set
            {
                // Same recalculation as for the lower vertex, so the gain always reflects the
                // last-set pair of vertices.
                base.UpperVertex = value;
                if (HighSpeedAdc != null)
                {
                    HighSpeedSettingsConverter highSpeedSettingsConverter = HighSpeedAdc.GetSettingsConverter();
                    // Calculate and set the gain range setting for auto ranging.
                    HighSpeedAdcSettings.SetGainChannel1Selector(highSpeedSettingsConverter.CalculateGainChannel1(UpperVertex, LowerVertex, GainChannelSelector.Channel1SelectUser.Internal));
                }
            }
        }

        /// <summary>
        /// Gets or sets the interval time.
        /// </summary>
        /// <value></value>
        [Description("Sample time (s) of the highspeed adc.")]
        [Category("Highspeed ADC")]
        public override double IntervalTime
        {
            get
            {
                return base.IntervalTime;
            }
            set
            {
                // With an ADC present, the stored interval is whatever the sample-time converter
                // returns for the requested value, not the requested value itself; without an ADC
                // the value is stored unchanged.
                double holdOffCalcValue = value;
                if (HighSpeedAdc != null)
                {
                    holdOffCalcValue = HighSpeedAdc.GetSettingsConverter().HighSpeedSampleTimeConverter.CalculateSettingsForSampleTime(value);
                }
                base.IntervalTime = holdOffCalcValue;
            }
        }

        /// <summary>
        /// Gets or sets the interval time in microseconds.
        /// </summary>
        /// <value>Holdoff time in microseconds.</value>
        [Description("Sample time (µs) of the highspeed ADC.")]
        [Category("Highspeed ADC")]
        public double IntervalTime_µs
        {
            get
            {
                // Converts seconds to microseconds and rounds to three significant digits; for
                // example, 0.0001234 s becomes 123.4 µs, which is shown as 123.
                return Round.RoundSignificant(IntervalTime * 1e6, 3);
            }
            set
            {
                // Goes through the IntervalTime setter, so the converter adjustment applies here
                // too; for example, 50 µs is passed on as 5e-5 s.
                IntervalTime = (value / 1e6);
            }
        }

        /// <summary>
        /// Gets the calculated number of points.
        /// </summary>
        /// <value>The calculated number of points.</value>
        [Description("Estimated number of datapoints to measure.")]
        [Category("Parameters")]
        public override int CalculatedNrOfPoints
        {
            // Narrows the long estimate with Convert.ToInt32, which throws OverflowException when
            // the estimate exceeds the int range.
            get
            {
                // Estimate the number of points.
                return Convert.ToInt32(GetEstimatedPointsCount(StartValue, UpperVertex, LowerVertex,
                                                               StepValue, InitialDirection,
                                                               StopOnStartValueOrVertex,
                                                               NumberOfStopCrossings));
            }
        }

        /// <summary>
        /// Estimates the point count from the number of steps on each side of the start value. For
        /// example, start 0, upper 1, lower -0.5 and step 0.01 give highSize 100 and lowSize 50.
        /// With LastVertex, direction Up and 2 crossings, the count is 2*100 + 1*50 = 250. A zero
        /// step makes the division infinite, and Convert.ToInt64 then throws OverflowException.
        /// </summary>
        private long GetEstimatedPointsCount(double startValue, double upperVertex, double lowerVertex,
            double sampleStep, Scangen.ScangenDirection initialDirection,
            Scangen250.TerminationMode stopOnStartValueOrVertex, ushort nrOfStopCrossings)
        {
            long estimatedSize;
            // Convert.ToInt64 rounds to the nearest integer (ties go to the even number), so 99.5
            // steps count as 100.
            long highSize = Convert.ToInt64((upperVertex - startValue) / sampleStep);
            long lowSize = Convert.ToInt64((startValue - lowerVertex) / sampleStep);

            // Ends at the last vertex: the first leg is counted nrOfStopCrossings times and the
            // other leg one time fewer. With 0 crossings the result is negative and is clamped to
            // zero below.
            if (stopOnStartValueOrVertex == Scangen250.TerminationMode.LastVertex) //terminate at last passed vertex
            {
                if (initialDirection == Scangen.ScangenDirection.Up)
                {
                    estimatedSize = (nrOfStopCrossings * highSize) + ((nrOfStopCrossings - 1) * lowSize);
                }
                else
                {
                    estimatedSize = (nrOfStopCrossings * lowSize) + ((nrOfStopCrossings - 1) * highSize);
                }
            }
            else //terminate at starting point
            {
                // Checks the parity of the crossing count, not of the start value. With 100 and 50
                // as above and direction Up, 2 crossings give 2*100 + 2*50 = 300, and 3 crossings
                // give 4*100 + 2*50 = 500.
                bool startIsEven = (nrOfStopCrossings % 2 == 0);
                if (initialDirection == Scangen.ScangenDirection.Up)
                {
                    if (startIsEven)
                        estimatedSize = (nrOfStopCrossings * highSize) + (nrOfStopCrossings * lowSize);
                    else
                        estimatedSize = ((nrOfStopCrossings + 1) * highSize) + ((nrOfStopCrossings - 1) * lowSize);
                }
                else if (startIsEven)
                    estimatedSize = (nrOfStopCrossings * lowSize) + (nrOfStopCrossings * highSize);
                else
                    estimatedSize = ((nrOfStopCrossings + 1) * lowSize) + ((nrOfStopCrossings - 1) * highSize);

            }

            // A negative estimate, from a negative step or a start value outside the vertices, is
            // reported as zero points.
            if (estimatedSize < 0)
            {
                estimatedSize = 0;
            }

            return estimatedSize;
        }

        /// <summary>
        /// Reads the module's maximum point count from ADC memory into the raw stream, then reads
        /// the current range recorded during the run. ProcessData dereferences the stream and uses
        /// the range, so it depends on this having run first.
        /// </summary>
        protected override void GetEmbeddedData()
        {
            // Get the complete memory stream
            _rawDataStream = HighSpeedAdc.ReadAdcMemoryData(HighSpeedAdc.MaxPointsMemory, 0);

            // Get measured at current range
            _measuredAtCr = GetTheGetSetValue<CurrentRange>(HEI, "CurrentRange").ValueT;
        }

        /// <summary>
        /// Gets the used current range of a possible post measurement E-SCAN.
        /// </summary>
        /// <value>The measured at current range.</value>
        public CurrentRange MeasuredAtCurrentRange
        {
            get { return _measuredAtCr; }
        }

        /// <summary>
        /// Used by ProcessData to convert channel values; GetEmbeddedData overwrites it after each
        /// run. As a non-serialized field it is not restored from a stream.
        /// </summary>
        [NonSerialized]
        private CurrentRange _measuredAtCr = CurrentRange.CR16_1nA;

        public byte SoftReg { get; set; }

        /// <summary>
        /// Releases the settings, then the ADC, then the base components, the reverse of the order
        /// CreateSubComponents builds them in.
        /// </summary>
        protected override void ReleaseSubComponents()
        {
            HighSpeedAdcSettings.ReleaseConnection();
            HighSpeedAdc.ReleaseConnection();
            base.ReleaseSubComponents();
        }

        /// <summary>
        /// The ADC and settings embedded objects must exist before their EObjectBase handles are
        /// passed to the scan object. Registering "CurrentRange" as a pre-sample get value on HEI
        /// provides the value that GetEmbeddedData reads by the same name.
        /// </summary>
        protected override void CreateSubComponents(FunctionCallLayer fcl)
        {
            HighSpeedAdc.CreateOrAddRefEmbObject(fcl);
            HighSpeedAdcSettings.CreateOrAddRefEmbObject(false, fcl);
            ELinearScanAdcHs.SetAdcHs(HighSpeedAdc);
            ELinearScanAdcHs.SetAdcHsSettings(HighSpeedAdcSettings);
            AddPreSampleGetSetValues(HEI, "CurrentRange");
            base.CreateSubComponents(fcl);
        }

        /// <summary>
        /// Pushes the ADC settings to the embedded side before the base handler synchronizes its
        /// own values.
        /// </summary>
        public override void SyncHostToEmbedded()
        {
            Console.WriteLine(HighSpeedAdcSettings.Count());
            HighSpeedAdcSettings.SyncHostToEmbedded();
            Console.WriteLine(HighSpeedAdcSettings.Count());
            base.SyncHostToEmbedded();
        }

        public override void OnPrepare(object[] args)
        {
            // Initializes the ADC memory before the scan settings are derived and the base
            // preparation starts.
            HighSpeedAdc.HighSpeedAdc.InitializeMemoryEx(0);
            HighSpeedSettingsConverter highSpeedSettingsConverter = HighSpeedAdc.GetSettingsConverter();
            // Called for its effect on the converter; the conversion speed and adds-per-point read
            // on the next two lines come from this calculation, so it must come first.
            highSpeedSettingsConverter.HighSpeedSampleTimeConverter.CalculateSettingsForSampleTime(IntervalTime);
            HighSpeedAdcSettings.Adc750ConvSpeed = highSpeedSettingsConverter.HighSpeedSampleTimeConverter.AdcConversionSpeed;
            HighSpeedAdcSettings.AddsPerPoint = highSpeedSettingsConverter.HighSpeedSampleTimeConverter.AddsPerPoint;
            // Calculate and set the gain range setting for auto ranging.
            HighSpeedAdcSettings.SetGainChannel1Selector(highSpeedSettingsConverter.CalculateGainChannel1(UpperVertex, LowerVertex, GainChannelSelector.Channel1SelectUser.Internal));
            // Update the scangen settings.
            HighSpeedAdcSettings.ScangenControl = true;
            // Uses the same SoftReg value that ProcessData later passes to ProcessDataArrays.
            HighSpeedAdcSettings.SoftReg = SoftReg;
            base.OnPrepare(args);
        }

        /// <summary>
        /// Prefers the display name of the calculated property when one applies, and otherwise asks
        /// the channel converter to turn the selection number into a name for this ADC.
        /// </summary>
        private string CommandParameterTextChannel(HighspeedChannelTypeConverter conv, int channelSelection, HCalcProperty cpChannel)
        {
            // Property used, this one has the text
            if (cpChannel != null)
            {
                return ResourceText.GetDisplayName(cpChannel);
            }
            // Use code, convert number into text
            return conv.GetDisplayName(HighSpeedAdc, channelSelection);
        }

        /// <summary>
        /// Refreshes the channel captions before the base handler reacts to the change.
        /// </summary>
        public override void OnInternalDataChanged(object arg)
        {
            SetTextForSignalArrays();
            base.OnInternalDataChanged(arg);
        }

        /// <summary>
        /// Turns the raw stream into the three signal arrays: timestamps, channel 1 from X and
        /// channel 2 from Y, each converted to volts with the current gain and selection. Where a
        /// calculated property applies, its values replace the voltages. The stream is then set to
        /// null, so each call needs a fresh GetEmbeddedData.
        /// </summary>
        private void ProcessData()
        {
            _rawDataStream.ProcessDataArrays(SoftReg);
            // Timestamps are built from the embedded timestamp and the interval in microseconds;
            // the resulting list replaces the time array's value.
            List<double> timeStampsInMicrosec = HCalcPropertyTime.ToDoubles(_rawDataStream.CreateTimestamps(TimeStampEmbedded, IntervalTime_µs));
            // Place calculated time values into the signal array
            CommandParameters13["Calc" + SystemSignal.Time].Parameter.Value = timeStampsInMicrosec;
            HighSpeedSettingsConverter highSpeedSettingsConverter = HighSpeedAdc.GetSettingsConverter();
            HighSpeedVoltageConverter hvc65 = highSpeedSettingsConverter.HighSpeedVoltageConverter_Channel1(HighSpeedAdcSettings.Channel1Gain, HighSpeedAdcSettings.Channel1Selection);
            HighSpeedVoltageConverter hvc750 = highSpeedSettingsConverter.HighSpeedVoltageConverter_Channel2(HighSpeedAdcSettings.Channel2Gain, HighSpeedAdcSettings.Channel2Selection);
            List<double> xvalues = hvc65.ToVoltage(_rawDataStream.X);
            List<double> yvalues = hvc750.ToVoltage(_rawDataStream.Y);
            // Index 0 belongs to channel 1 (X) and index 1 to channel 2 (Y), the same pairing
            // SetTextForSignalArrays uses for the captions.
            HCalcProperty[] cpChannels = HighSpeedAdc.FindCalcProperties(HEI, HighSpeedAdcSettings, null);

            // A null result means no calculated property applies to this channel, so the plain
            // voltages are stored instead.
            List<double> calcSignal1 = _rawDataStream.CalculatePropertyValues(xvalues, cpChannels[0], MeasuredAtCurrentRange);
            if (calcSignal1 != null)
            {
                // Assigning a new list replaces the list object the command updater captured
                // earlier, which is why its Reset fetches the lists again.
                CommandParameters13[ParameterNames2.Channel1Array].Parameter.Value = calcSignal1;
            }
            else
            {
                CommandParameters13[ParameterNames2.Channel1Array].Parameter.Value = xvalues;
            }
            List<double> calcSignal2 = _rawDataStream.CalculatePropertyValues(yvalues, cpChannels[1], MeasuredAtCurrentRange);
            if (calcSignal2 != null)
            {
                CommandParameters13[ParameterNames2.Channel2Array].Parameter.Value = calcSignal2;
            }
            else
            {
                CommandParameters13[ParameterNames2.Channel2Array].Parameter.Value = yvalues;
            }

            // Drops the reference to the raw memory once all arrays are filled.
            _rawDataStream = null;
        }

        protected override CommandUpdater CreateCommandUpdater()
        {
            // The updater polls the online ADC point with 50.0 passed as its poll time and also
            // watches StopCrossCounter.
            var commandUpdater = new CVLinearScanHsCommandUpdater(this, 50.0);
            commandUpdater.AddParameterToWatch("StopCrossCounter");
            return commandUpdater;
        }

        /// <summary>
        /// Not serialized, so subscribers are not written out with the handler.
        /// </summary>
        [NonSerialized]
        private ValueChangeEventHandler<double> _newOnlineData;
        public event ValueChangeEventHandler<double> NewOnlineData
        {
            add { _newOnlineData += value; }
            remove { _newOnlineData -= value; }
        }

        public void OnNewOnlineData(ValueChangeEventArgs<double> e)
        {
            if (_newOnlineData != null)
            {
                _newOnlineData(this, e);
            }
        }

        /// <summary>
        /// Reports ready without calling the base PreStart.
        /// </summary>
        public override bool PreStart()
        {
            return true;
        }

        protected override void OnPostStart()
        {
            // Fills Channel1 before scan extraction, because ExtractScans reads the potentials
            // from that array.
            ProcessData();
            if (IsScanSupported())
            {
                // Scan numbers are written only when scans are supported and a ScanNumber entry
                // exists as a CommandParameterDataArray; otherwise the channel data is kept
                // without scan labels.
                if (CommandParameters13.Contains(SystemSignal.ScanNumber.ToString()))
                {
                    LanvaVan.Utils.Sequencer.CommandParameterDataArray scanNumberArray =
                        CommandParameters13[SystemSignal.ScanNumber.ToString()] as
                        LanvaVan.Utils.Sequencer.CommandParameterDataArray;
                    if (scanNumberArray != null)
                    {
                        // Returns one scan number per Channel1 point, or an empty array when there
                        // are fewer than two points.
                        int[] scans = ScanExtractor.ExtractScans(this);
                        if (scans != null)
                        {
                            scanNumberArray.Value = new List<int>(scans);
                        }
                    }
                }
            }
            base.OnPostStart();
        }

        void IDeserializationCallback.OnDeserialization(object sender)
        {
            // Finds the module by role again when none was restored from the stream.
            if (_highSpeedAdc == null)
            {
                HighSpeedAdc = (HAdc750)TheRenteria.DefaultInstance.GetInstrument().FindModuleWithRole(ModuleRole.HighSpeedAdc);
            }
            // The getter may create default settings from the ADC when none were restored, so this
            // branch can run even then. CopyHighSpeedSettings builds settings that belong to the
            // current ADC from the stored ones.
            if (HighSpeedAdc != null && HighSpeedAdcSettings != null)
            {
                HighSpeedAdcSettings = LanvaVan.Renteria.HighSpeedAdcSettings.CopyHighSpeedSettings(HighSpeedAdc, HighSpeedAdcSettings);
            }
            OnDeserialization(sender);
        }
    }

    /// <summary>
    /// Appends each polled online ADC point, converted to channel values, to the same lists that
    /// the Channel1 and Channel2 parameters hold, so data appears while the scan is still running.
    /// </summary>
    internal class CVLinearScanHsCommandUpdater : CVLinearScanCommandUpdater
    {
        private List<double> _channel1;
        private List<double> _channel2;

        public CVLinearScanHsCommandUpdater(CVLinearScanAdcHs fh, double polltime) : base(fh, polltime)
        {
            // Keeps references to the current list objects; the Add calls in OnUpdate need these
            // to be List<double> instances.
            _channel1 = fh.CommandParameters13["Channel1"].Parameter.Value as List<double>;
            _channel2 = fh.CommandParameters13["Channel2"].Parameter.Value as List<double>;
        }

        private CVLinearScanAdcHs CVLinearScanAdcHs => _functionHandler as CVLinearScanAdcHs;

        public override void Reset()
        {
            // Fetched again because ProcessData stores new lists in these parameters, which would
            // leave the references captured in the constructor pointing at old lists.
            _channel1 = _functionHandler.CommandParameters13["Channel1"].Parameter.Value as List<double>;
            _channel2 = _functionHandler.CommandParameters13["Channel2"].Parameter.Value as List<double>;
            // Clearing the shared lists also empties the parameter values, since they are the same
            // objects.
            _channel1.Clear();
            _channel2.Clear();
            base.Reset();
        }

        protected override void OnUpdate()
        {
            // Uses the ADC's embedded object; updates are skipped while it does not exist.
            Adc750 adc = (Adc750)this.CVLinearScanAdcHs.HighSpeedAdc.EObjectBase;
            if (ReferenceEquals(adc, null))
            {
                return;
            }
            EmbAdcDataPoint point = adc.OnlineData;
            var xval = CalculateXValue(point.adc1Val);
            var yval = CalculateYValue(point.adc2Val);
            // Appends to both lists or to neither, so the two channels keep the same length; a NaN
            // channel 2 value, from a missing current property, drops the whole point.
            if (!double.IsNaN(xval) && !double.IsNaN(yval))
            {
                _channel1.Add(xval);
                _channel2.Add(yval);
            }
            base.OnUpdate();
        }

        /// <summary>
        /// Converts the raw channel 1 value to volts with the current gain and selection and
        /// returns it negated; for example, 0.25 V is stored as -0.25.
        /// </summary>
        private double CalculateXValue(ushort rawValue)
        {
            var converter = CVLinearScanAdcHs.HighSpeedAdc.GetSettingsConverter();
            var volt = converter.HighSpeedVoltageConverter_Channel1(CVLinearScanAdcHs.HighSpeedAdcSettings.Channel1Gain,
                CVLinearScanAdcHs.HighSpeedAdcSettings.Channel1Selection).ToVoltage(rawValue);
            return -volt;
        }

        /// <summary>
        /// Converts the raw value to volts, then applies the first HCalcCurrentProperty found using
        /// HEI.CurrentRange; if there is none, it returns NaN, which makes OnUpdate skip the point.
        /// </summary>
        private double CalculateYValue(ushort rawValue)
        {
            var converter = CVLinearScanAdcHs.HighSpeedAdc.GetSettingsConverter();
            var volt = converter.HighSpeedVoltageConverter_Channel2(CVLinearScanAdcHs.HighSpeedAdcSettings.Channel2Gain,
                CVLinearScanAdcHs.HighSpeedAdcSettings.Channel2Selection).ToVoltage(rawValue);
            var hcalc = CVLinearScanAdcHs.HighSpeedAdc.FindCalcProperties(CVLinearScanAdcHs.HEI, CVLinearScanAdcHs.HighSpeedAdcSettings, null);
            foreach (var item in hcalc)
            {
                if (item is HCalcCurrentProperty)
                {
                    return ((HCalcCurrentProperty)item).GetValue2(volt, CVLinearScanAdcHs.HEI.CurrentRange);
                }
            }
            return double.NaN;
        }
    }

    /// <summary>
    /// Assigns a scan number to each data point of the cyclic voltammetry and linear scan handlers.
    /// </summary>
    public class ScanExtractor
    {
        /// <summary>
        /// Walks the calculated setpoints, counts how often the potential reaches the stop value,
        /// and maps those crossing counts to scan numbers starting at 1.
        /// </summary>
        public static List<int> ExtractScans(FHCyclicVoltammetry2 cv)
        {
            List<int> scans = new List<int>();
            IList<double> calculatedPotentialArray = cv.CalculatedSetpointBuffer.ValueAsArray;
            var startSetpoint =
                ((CommandHParameter)cv.CommandParameters13["Start value"])
                    .HParameter as HSetpointParameter;
            double customStart = startSetpoint.ValueAsDouble;
            // Relative setpoints become absolute by adding the reference potential or the open
            // circuit potential, then they are snapped to a discrete value as the stop value is
            // below.
            if (cv.CanApplyRelativeSetpoints)
            {
                customStart += startSetpoint.RelativeTo == SetpointReference.ReferencePotential
                                   ? cv.ReferencePotentialUsed
                                   : cv.OpenCircuitPotentialUsed;
            }
            customStart = cv.GetDiscreteValue(customStart);
            var stopSetpoint =
                ((CommandHParameter)cv.CommandParameters13["Stop value"]).HParameter
                    as HSetpointParameter;
            double customStop = stopSetpoint.ValueAsDouble;
            if (cv.CanApplyRelativeSetpoints)
            {
                customStop += stopSetpoint.RelativeTo == SetpointReference.ReferencePotential
                                  ? cv.ReferencePotentialUsed
                                  : cv.OpenCircuitPotentialUsed;
            }
            customStop = cv.GetDiscreteValue(customStop);
            double dStep = cv.GetDiscreteValue(Math.Abs(cv.Step));
            int nStepSign = Math.Sign(cv.Step);
            // && binds tighter than ||, so the count is 3 when the step sign moves from start
            // toward stop, and 2 otherwise.
            int nCount = (nStepSign > 0) && (customStart < customStop) || (nStepSign < 0) && (customStart > customStop)
                             ? 3
                             : 2;
            // With fewer than two points the direction stays 0; no crossing is then detected, and
            // every point gets scan 1.
            int dir = calculatedPotentialArray.Count > 1 ? Math.Sign(calculatedPotentialArray[1] - calculatedPotentialArray[0]) : 0;
            // Reverses the direction when the first point already lies at least one step past the
            // stop value on its side; for example, stop 0.5, step 0.01 and a first point of 0.6
            // rising turns the direction to -1.
            if (dir > 0 && calculatedPotentialArray[0] >= customStop + dStep)
                dir = -1;
            else if (dir < 0 && calculatedPotentialArray[0] <= customStop - dStep)
                dir = 1;
            int crossing = 0;
            foreach (double potential in calculatedPotentialArray)
            {
                // Each point gets the crossing count reached before it, so the point that reaches
                // the stop value still belongs to the earlier count.
                scans.Add(crossing);
                if (dir > 0 && potential >= customStop || dir < 0 && potential <= customStop)
                {
                    dir = -dir;
                    crossing++;
                }
            }

            if (cv.CalculatedSetpointBuffer.HWordBufferParameter.IsCircular)
            {
                // With a circular buffer, earlier points may be gone, so a positive difference to
                // StopCrossCounter is added to every count.
                int correction = cv.StopCrossCounter - crossing;
                if (correction > 0)
                {
                    scans = scans.Select(crossing1 => crossing1 + correction).ToList();
                }
            }
            // With count 2, crossings 0 and 1 give scan 1 and crossings 2 and 3 give scan 2; with
            // count 3, crossings 0, 1 and 2 give scan 1 and crossings 3 and 4 give scan 2.
            if (nCount == 2)
            {
                scans = scans.Select(scan => (scan / 2) + 1).ToList();
            }
            else
            {
                scans = scans.Select(scan => Math.Max(0, scan - 1) / 2 + 1).ToList();
            }
            return scans;
        }

        /// <summary>
        /// Makes start, upper and lower absolute by adding the reference or open circuit potential,
        /// with no CanApplyRelativeSetpoints check, and turns them into step counts; for example,
        /// start 0, upper 1, lower -1 and step 0.01 give 100 and 100.
        /// </summary>
        public static int[] ExtractScans(CVLinearScanAdcHs ls)
        {
            var lsStart =
                ((CommandHParameter)ls.CommandParameters13["StartValue"])
                    .HParameter as HSetpointParameter;
            double start = lsStart.ValueAsDouble;
            start += lsStart.RelativeTo == SetpointReference.ReferencePotential
                         ? ls.ReferencePotentialUsed
                         : ls.OpenCircuitPotentialUsed;

            var lsUpper =
                ((CommandHParameter)ls.CommandParameters13["UpperVertex"])
                    .HParameter as HSetpointParameter;
            double upper = lsUpper.ValueAsDouble;
            upper += lsUpper.RelativeTo == SetpointReference.ReferencePotential
                         ? ls.ReferencePotentialUsed
                         : ls.OpenCircuitPotentialUsed;

            var lsLower =
                ((CommandHParameter)ls.CommandParameters13["LowerVertex"])
                    .HParameter as HSetpointParameter;
            double lower = lsLower.ValueAsDouble;
            lower += lsLower.RelativeTo == SetpointReference.ReferencePotential
                         ? ls.ReferencePotentialUsed
                         : ls.OpenCircuitPotentialUsed;

            int upperSize = Convert.ToInt32((upper - start) / ls.StepValue);
            int lowerSize = Convert.ToInt32((start - lower) / ls.StepValue);
            // Channel1 holds the list ProcessData stored, either the calculated values or the
            // plain voltages.
            var potentialList = ls.CommandParameters13["Channel1"].Value as List<double>;
            return ExtractScansLinearScan(potentialList, start, lowerSize, upperSize, ls.InitialDirection);
        }

        public static int[] ExtractScans(CVLinearScanAdc164 ls)
        {
            var lsStart =
               ((CommandHParameter)ls.CommandParameters13["StartValue"])
                   .HParameter as HSetpointParameter;
            double start = lsStart.ValueAsDouble;
            start += lsStart.RelativeTo == SetpointReference.ReferencePotential
                         ? ls.ReferencePotentialUsed
                         : ls.OpenCircuitPotentialUsed;

            var lsUpper =
                ((CommandHParameter)ls.CommandParameters13["UpperVertex"])
                    .HParameter as HSetpointParameter;
            double upper = lsUpper.ValueAsDouble;
            upper += lsUpper.RelativeTo == SetpointReference.ReferencePotential
                         ? ls.ReferencePotentialUsed
                         : ls.OpenCircuitPotentialUsed;

            var lsLower =
                ((CommandHParameter)ls.CommandParameters13["LowerVertex"])
                    .HParameter as HSetpointParameter;
            double lower = lsLower.ValueAsDouble;
            lower += lsLower.RelativeTo == SetpointReference.ReferencePotential
                         ? ls.ReferencePotentialUsed
                         : ls.OpenCircuitPotentialUsed;

            int upperSize = Convert.ToInt32((upper - start) / ls.StepValue);
            int lowerSize = Convert.ToInt32((start - lower) / ls.StepValue);
            // Reads the calculated potential array and returns null when it is missing or is not a
            // List<double>.
            var potentialList = ls.CommandParameters13["EI_0.CalcPotential"].Value as List<double>;
            if (potentialList == null)
                return null;
            return ExtractScansLinearScan(potentialList, start, lowerSize, upperSize, ls.InitialDirection);
        }

        /// <summary>
        /// Extracts the scans from the well known Linear Scan.
        /// Creates an int[] (same length as the given list) which assigns each data point to its scan number
        /// </summary>
        /// <param name="array">The measured potentials.</param>
        /// <param name="startValue">The start value.</param>
        /// <param name="calculatedSizeLow">The calculated number of points between start value and lower vertex.</param>
        /// <param name="calculatedSizeHigh">The calculated number of points between start value and upper vertex.</param>
        /// <param name="direction">The initial scan direction.</param>
        /// <returns></returns>
        private static int[] ExtractScansLinearScan(IList<double> array, double startValue, int calculatedSizeLow, int calculatedSizeHigh, Scangen.ScangenDirection direction)
        {
            // With fewer than two points there is nothing to split, and an empty array is
            // returned.
            int maxMeasuredIndex = array.Count - 1;
            int i = 0;

            if (i >= maxMeasuredIndex) return new int[0];

            // The slope of the potentials, used below to prefer points where the scan moves in the
            // initial direction.
            List<double> abl = Differentiation.Differentiate(array, 1, array.Count);
            int[] scannumbers = new int[array.Count];
            int range = 1;
            int start = i;
            // The first boundary is searched around one full calculated cycle after the start; for
            // example, 100 low and 100 high steps put the first search center at index 400.
            int hold = i = 2 * (calculatedSizeLow + calculatedSizeHigh);
            while (i <= maxMeasuredIndex)
            {
                // The search window reaches half the larger side on each side of the center,
                // clamped to the array; with 100 and 100 it spans indexes 350 to 450.
                int rangeLow = Math.Max(i - (Math.Max(calculatedSizeLow, calculatedSizeHigh) / 2), 0);
                int rangeHigh = Math.Min(i + (Math.Max(calculatedSizeLow, calculatedSizeHigh) / 2), maxMeasuredIndex);
                bool restartSavedBecauseFound = false;
                double restartValueSaved = double.MaxValue;

                double restartNew = Math.Abs(array[i] - startValue);

                // Within the window, the point closest to the start value becomes the boundary.
                // Once a point whose slope matches the initial direction is found, only such
                // points can move the boundary further.
                for (int j = rangeLow; j <= rangeHigh; j++)
                {
                    //prevents further down jumps even with hysterisis from having an effect
                    if (!restartSavedBecauseFound && Math.Abs(array[j] - startValue) < restartNew)
                    {
                        i = j;
                        restartNew = Math.Abs(array[j] - startValue);
                    }
                    //default down with sensitivity
                    if (Math.Abs(array[j] - startValue) < restartValueSaved)
                    {
                        if (abl[j].CompareTo(0) <= 0 && direction == Scangen.ScangenDirection.Down)
                        {
                            i = j;
                            restartValueSaved = Math.Abs(array[j] - startValue);
                            restartSavedBecauseFound = true;
                        }
                    }
                    //default up but with sensitivity
                    if (Math.Abs(array[j] - startValue) < restartValueSaved)
                    {
                        if (abl[j].CompareTo(0) >= 0 && direction == Scangen.ScangenDirection.Up)
                        {
                            i = j;
                            restartValueSaved = Math.Abs(array[j] - startValue);
                            restartSavedBecauseFound = true;
                        }
                    }
                }
                if (!restartSavedBecauseFound)
                {
                    restartValueSaved = restartNew;
                }
                // Fills from the current segment start to the end; later iterations overwrite the
                // tail, so each point keeps the number of the last segment that starts at or
                // before it.
                for (int j = start; j <= maxMeasuredIndex; j++)
                {
                    scannumbers[j] = range;
                }
                // After the first segment, the measured length of the previous segment replaces
                // the calculated cycle length. For example, boundaries at 398 and then 797 give a
                // next hold of 797 - 399 = 398, so the next search center becomes 798 + 398 =
                // 1196.
                hold = 2 * (calculatedSizeLow + calculatedSizeHigh);
                if (range > 1 && start < i)
                {
                    hold = Math.Max(1, i - start);
                }
                range++;
                start = i + 1;
                i = start + hold;
            }


            // Points after the last boundary get the final scan number; if the data is shorter
            // than one cycle, the loop never runs and every point gets scan 1.
            for (int j = start; j <= maxMeasuredIndex; j++)
            {
                scannumbers[j] = range;
            }

            return scannumbers;
        }
    }

    /// <summary>
    /// Base class for linear scan methods
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class ELinearScan : EFunctionHandler
    {
        /// <summary>
        /// Function domain shared by the embedded linear scan objects; the subclasses choose their
        /// create index within it.
        /// </summary>
        protected const short FunctionDomain_LinearScan = 12;

        private const int Index_Get_PointerToGetValue = 200;
        private const int Index_Get_PointerToSetValue = 201;
        private const int Index_Get_Release = 202;

        private const int ValueId_Scangen = 1;
        private const int ValueId_ScangenProperties = 2;
        private const int ValueId_HEI = 3;
        private const int ValueId_HEISetpoint = 4;
        private const int ValueId_MonitorScangen = 6;

        /// <summary>
        /// The embedded object handle is created by the subclass constructors, not here.
        /// </summary>
        public ELinearScan(FunctionCallLayer fcl) : base(0, fcl)
        {
        }

        /// <summary>
        /// Releases the embedded objects through the get index reserved for release.
        /// </summary>
        protected override void ReleaseEmbeddedObjects()
        {
            GetValue(Index_Get_Release);
        }

        /// <summary>
        /// The embedded object reports the addresses of its set and get methods as integer values.
        /// </summary>
        public override int PointerToMySetValueMethod
        {
            get { return GetValue(Index_Get_PointerToSetValue).intVal; }
        }

        public override int PointerToMyGetValueMethod
        {
            get { return GetValue(Index_Get_PointerToGetValue).intVal; }
        }

        public void SetScangen(HScangen hScangen)
        {
            SetValue(ValueId_Scangen, new EmbValue(hScangen.EObjectBase));
        }
        public void SetScangenSettings(HScangenSettings hScangenSettings)
        {
            SetValue(ValueId_ScangenProperties, new EmbValue(hScangenSettings.EObjectBase));
        }
        /// <summary>
        /// Passing the HEI also passes its default setpoint, so the embedded object always gets
        /// both together.
        /// </summary>
        public void SetEI(HEI hei)
        {
            SetValue(ValueId_HEI, new EmbValue(hei.EObjectBase));
            SetEISetpoint(hei.GetDefaultHEISetpoint());
        }
        private void SetEISetpoint(HEISetpoint heiSetpoint)
        {
            SetValue(ValueId_HEISetpoint, new EmbValue(heiSetpoint.EObjectBase));
        }
        public void SetMonitorScangen(EObjectBase monitorScangenBase)
        {
            SetValue(ValueId_MonitorScangen, new EmbValue(monitorScangenBase));
        }
    }

    /// <summary>
    /// Embedded linear scan variant created with index 4, which sets the interval time and the ADC
    /// and buffer-store monitors through its own value ids.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ELinearScanAdc164 : ELinearScan
    {
        private const int FunctionIndex_Create = 4;

        private const int ValueId_MonitorBufferStore = 17;
        private const int ValueId_Interval = 18;
        private const int ValueId_MonitorAdc164 = 19;

        public ELinearScanAdc164(FunctionCallLayer fcl) : base(fcl)
        {
            _handle = CreateEmbeddedObject(FunctionDomain_LinearScan, FunctionIndex_Create);

        }
        /// <summary>
        /// Sent to the embedded object as an integer through the interval value id.
        /// </summary>
        public void SetIntervalTime(int intervalTime)
        {
            SetValue(ValueId_Interval, new EmbValue(intervalTime));
        }

        public void SetMonitorAdc164(MonitorBase hMonitor)
        {
            SetValue(ValueId_MonitorAdc164, new EmbValue(hMonitor.EObjectBase));
        }
        public void SetMonitorBufferStore(MonitorBase hMonitor)
        {
            SetValue(ValueId_MonitorBufferStore, new EmbValue(hMonitor.EObjectBase));
        }
    }

    /// <summary>
    /// Embedded linear scan variant created with index 5; the ADC and settings handles must exist
    /// before these setters run, which CreateSubComponents ensures by creating them first.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ELinearScanAdcHs : ELinearScan
    {
        private const int FunctionIndex_Create = 5;

        private const int ValueId_AdcHs = 11;
        private const int ValueId_AdcHsProperties = 12;
        private const int ValueId_MonitorAdcHs = 13;
        public ELinearScanAdcHs(FunctionCallLayer fcl) : base (fcl){
            _handle = CreateEmbeddedObject(FunctionDomain_LinearScan, FunctionIndex_Create);
        }

        public void SetAdcHs(HAdc750 hAdcHs)
        {
            SetValue(ValueId_AdcHs, new EmbValue(hAdcHs.EObjectBase));
        }
        public void SetAdcHsSettings(HighSpeedAdcSettings hAdcHsSettings)
        {
            SetValue(ValueId_AdcHsProperties, new EmbValue(hAdcHsSettings.EObjectBase));
        }
    }
}
