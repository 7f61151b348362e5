using System;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Represents the Renteria ADC750 high speed ADC
    /// </summary>
    /// <remarks>
    /// <para>The Adc750 is an embedded object that may be a standalone device or present in other
    /// Renteria units like PGSTAT30/PGSTAT20. The Adc750 object offers a set of high speed 16bit analog 
    /// conversions with a range of different gain, sample speed, time averaging and
    /// channel settings.
    /// </para>
    /// <para>Instantiation of a <see cref="Adc750"/> object must always be based on
    /// a <see cref="LanvaVan.Renteria.Apk.FunctionCallLayer"/> object that identifies
    /// the Renteria hardware device in use. That is an Renteria HWD driver object like
    /// e.g. an <see cref="LanvaVan.Renteria.Apk.RenteriaType3.Hwd750"/> or an
    /// <see cref="LanvaVan.Renteria.Apk.RenteriaType2"/> object.
    /// </para>
    /// </remarks>
    [DefaultProperty("Adc750")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Adc750 : EmbObjectBase
    {
        private const int ValueId_Initialize = 0;
        private const int ValueId_DeviceNr = 1;
        internal const int ValueId_LowConvFreq = 2;
        internal const int ValueId_HighConvFreq = 3;
        internal const int ValueId_AddsPerPoint = 4;
        internal const int ValueId_GainAdc1 = 5;
        internal const int ValueId_GainAdc2 = 6;
        internal const int ValueId_SoftReg = 9;
        private const int ValueId_DumpReg = 10;
        internal const int ValueId_HighFreq = 11;
        private const int ValueId_ResetOverload = 12;
        private const int ValueId_StartConversions = 13;
        private const int ValueId_CalibrationMode = 14;
        internal const int ValueId_ScangenControl = 15;
        private const int ValueId_OverloadMem1 = 16;
        private const int ValueId_OverloadMem2 = 17;
        private const int ValueId_Overload1 = 18;
        private const int ValueId_Overload2 = 19;
        private const int ValueId_Measuring = 20;
        internal const int ValueId_DataMemoryRead = 21;
        private const int ValueId_OnlineRead = 22;
        private const int ValueId_MemPointsMax = 23;
        private const int ValueId_MemPointsRead = 24;
        private const int ValueId_MemReadBlock = 25;
        private const int ValueId_InitTrimDacs = 26;
        private const int ValueId_EndSegment = 27; // memory size

        private const int ValueId_BufferCount = 28;
        private const int ValueId_StartIndex = 29;
        private const int ValueId_AutoDetectType = 30;
        private const int ValueId_ResetMemoryPointer = 31;
        private const int ValueId_ApplySettings = 32;
        internal const int ValueId_ChannelAdc1 = 33;
        internal const int ValueId_ChannelAdc2 = 34;

        /// <summary>
        /// Specifies the possible conversion resolutions. An Adc750 uses a number of
        /// <see cref="Adc750.AdcAddsPerPoint"/> AD conversions for each dataum that 
        /// is returned by the device.
        /// </summary>
        public enum AdcAddsPerPoint : byte
        {
            /// <summary>1 conversion for each datum</summary>
            Adds_0001 = 0,
            /// <summary>2 conversion for each datum</summary>
            Adds_0002 = 0x01,
            /// <summary>4 conversion for each datum</summary>
            Adds_0004 = 0x02,
            /// <summary>8 conversion for each datum</summary>
            Adds_0008 = 0x03,
            /// <summary>16 conversion for each datum</summary>
            Adds_0016 = 0x04,
            /// <summary>32 conversion for each datum</summary>
            Adds_0032 = 0x05,
            /// <summary>64 conversion for each datum</summary>
            Adds_0064 = 0x06,
            /// <summary>128 conversion for each datum</summary>
            Adds_0128 = 0x07,
            /// <summary>256 conversion for each datum</summary>
            Adds_0256 = 0x08,
            /// <summary>512 conversion for each datum</summary>
            Adds_0512 = 0x09,
            /// <summary>1024 conversion for each datum</summary>
            Adds_1024 = 0x0A,
            /// <summary>2048 conversion for each datum</summary>
            Adds_2048 = 0x0B,
            /// <summary>4096 conversion for each datum</summary>
            Adds_4096 = 0x0C
        }

        /// <summary>
        /// Returns the number of AD conversions for a <see cref="Adc750.AdcAddsPerPoint"/>
        /// constant.
        /// </summary>
        /// <param name="addsPerPoint"></param>
        public static int GetAddsPerPointCount(AdcAddsPerPoint addsPerPoint)
        {
            // Each code n stands for 2^n conversions. For example, Adds_0128 is code 7, which
            // gives 128.
            switch (addsPerPoint)
            {
                case AdcAddsPerPoint.Adds_0001:
                    return 1;
                case AdcAddsPerPoint.Adds_0002:
                    return 2;
                case AdcAddsPerPoint.Adds_0004:
                    return 4;
                case AdcAddsPerPoint.Adds_0008:
                    return 8;
                case AdcAddsPerPoint.Adds_0016:
                    return 16;
                case AdcAddsPerPoint.Adds_0032:
                    return 32;
                case AdcAddsPerPoint.Adds_0064:
                    return 64;
                case AdcAddsPerPoint.Adds_0128:
                    return 128;
                case AdcAddsPerPoint.Adds_0256:
                    return 256;
                case AdcAddsPerPoint.Adds_0512:
                    return 512;
                case AdcAddsPerPoint.Adds_1024:
                    return 1024;
                case AdcAddsPerPoint.Adds_2048:
                    return 2048;
                case AdcAddsPerPoint.Adds_4096:
                    return 4096;
                default:
                    throw new ApkException(string.Format("Unknown AdcAddsPerPoint {0}", addsPerPoint));
            }
        }

        /// <summary>
        /// Upper bound for the point count on all types other than r4; the r4 limits below depend
        /// on the memory size.
        /// </summary>
        public const int MaxPoints_max = 1048576; // maximum allowed number of datapoints
        public const int MaxPoints_r4_4Mb = 131072; // physical max for r4 with 4 Mb
        public const int MaxPoints_r4_1Mb = 32768; // physical max for r4 with 1 Mb

        private Adc750ConvSpeed _adc750ConvSpeed;
        protected bool _isInitialized = false;

        /// <summary>
        /// Initializes a new instance. 
        /// The deviceNr parameter (<see cref="DeviceNr"/> property) 
        /// defaults to 0 which is not valid
        /// for Renteria devices which allow up to 2 different Adc750s to be connected
        /// to the main unit. The Id in the device has to be set to a higher Id
        /// if a second Adc750 object was instantiated.
        /// </summary>
        /// <param name="fcl">An hwd driver object of an Renteria dual processor unit        
        /// </param>
        public Adc750(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
            : this(fcl, 0)
        {
        }

        /// <summary>
        /// The embedded object is created only when no handle exists yet. The group and function
        /// index setup must happen before creation. Any creation failure is replaced by an
        /// ApkException without an inner exception.
        /// </summary>
        public Adc750(LanvaVan.Renteria.Apk.FunctionCallLayer fcl, byte deviceNum)
            : base(fcl)
        {
            this.Type = HighSpeedAdcType.Adc750r5;
            if (_handle == 0)
            {
                int handle = 0;
                InitializeIndices(FGH.HighSpeedAdc.GroupId, FGH.HighSpeedAdc.FunctionId.HighSpeedAdc_SetValue, FGH.HighSpeedAdc.FunctionId.HighSpeedAdc_GetValue);
                try
                {
                    handle = CreateEmbeddedObject(FGH.HighSpeedAdc.FunctionId.HighSpeedAdc_Create);
                }
                catch
                {
                    throw new ApkException("Error in Adc750 (interface not created) ");
                }
                _handle = handle;
            }
            // The device number is written only after the handle is assigned, because the write
            // goes through it.
            DeviceNr = deviceNum;
            // Assigning the speed object subscribes its events. No data is sent here, because the
            // object is not initialized yet.
            ConversionSpeed = new Adc750ConvSpeed();
        }

        /// <summary>
        /// Unsubscribes from the speed object so it no longer calls back into this instance after
        /// release.
        /// </summary>
        protected override void ReleaseEmbeddedObjects()
        {
            ReleaseEmbeddedObject(FGH.HighSpeedAdc.FunctionId.HighSpeedAdc_Release);// memory device handle
            if (_adc750ConvSpeed != null)
            {
                _adc750ConvSpeed.DataChanged -= new EventHandler(_adc750ConvSpeed_DataChanged);
                _adc750ConvSpeed.RequestRetrieveData -= new EventHandler(_adc750ConvSpeed_RequestRetrieveData);
            }
        }

        /// <summary>
        /// Initializes without the trim DACs. A module-status refusal is swallowed here, so the
        /// remaining default settings still apply.
        /// </summary>
        internal virtual void InitializeMinimal()
        {
            try
            {
                Initialize(false);
            }
            catch (ModuleStatusDeniesAccessException)
            {
                // OK, minimal means minimal
            }
        }

        /// <summary>
        /// Full initialization for the high speed AD conversion unit.
        /// The <see cref="Adc750.Type"/> is set to the Type via which the connected hardware is
        /// identified.
        /// </summary>
        public virtual void Initialize()
        {
            Initialize(true);
        }

        /// <summary>
		/// Full initialization for the high speed AD conversion unit.
		/// <para>Remarks: Application of this function depends on the Renteria hardware version:
		/// <code>
		/// Hwype /module configuration                |  Necessity to initialize Trimdacs after power up
		/// -------------------------------------------------------------------------------------------
		/// Type BoardID = FE, U9.3 EPROM = V09.01.    | REQUIRED
		/// Type BoardID > FE, U9.3 EPROM > V09.01     | NOT REQUIRED
		/// 
		/// How to know whether Type BoardID = FE and U9.3 EPROM > V09.01?
		/// A) BoardID can be taken from the module type info.
		/// B) U9.3 EPROM version is shown by DumpEmbRegs.
		/// C) When both 'A' and 'B' are unknown, choose 'True' to initialize Trimdacs always.
		/// 
		/// Known impacts for not initializing Trimdacs (BoardID = FE and U9.3 EPROM = V09.01)
		///    - Scan range: +/-0.6mV with false Trimdacs whereas +/-2.0mV with true Trimdacs
		/// </code>
		/// </para>
		/// </summary>
		/// <param name="initTrimDacs"></param>
        public virtual void Initialize(bool initTrimDacs)
        {
            Initialize(this.Type, initTrimDacs);
        }

        public virtual void Initialize(HighSpeedAdcType type)
        {
            Initialize(type, true);
        }

        /// <summary>
        /// The type is stored locally before anything is sent. The speed, adds, calibration and
        /// point-count checks that follow all branch on Type.
        /// </summary>
        public virtual void Initialize(HighSpeedAdcType type, bool initTrimDacs)
        {
            // Initialize ADC750. Must start with setting the ADC750 type. All the other settings behave undefined if
            // no valid type has been selected. Out of range values are being silently translated to allowed ranges.
            Type = type; 

            // The object is marked initialized before the settings are written. The setters called
            // below may depend on IsInitialized, and the ConversionSpeed setter does.
            _isInitialized = true;
            // first thing to do: transfer AdcType. Try in case of old firmware. 
            ModuleStatusDeniesAccessException masda = null;
            // A refusal from the module on the type transfer is held rather than thrown at once.
            // That way the remaining defaults are still written.
            try
            {
                SetValue(ValueId_Initialize, new EmbValue((byte)Type));
            }
            catch (ModuleStatusDeniesAccessException ex)
            {
                masda = ex;
            }
            // Adds per point goes to one first, so that the speed read-back below cannot clamp it.
            AddsPerPoint = AdcAddsPerPoint.Adds_0001;
            // Written directly rather than through the CalibrationMode property, which throws on
            // r4 types.
            SetValue(ValueId_CalibrationMode, new EmbValue(false)); // not supported for r4
            GainAdcChannel1 = HighSpeedAdcGain.Gain_1;
            GainAdcChannel2 = HighSpeedAdcGain.Gain_1;
            ScanGenControl = false;
            SoftReg = 0;
            // The default point count is the smallest r4 capacity, which the setter accepts for
            // every type.
            NrOfDataPointsRequested = Adc750.MaxPoints_r4_1Mb;

            // Reads the dividers back from the device so that ConversionSpeed matches the hardware
            // state.
            SyncConversionSpeedWithEmbeddedSettings();

            // Channel selections are set after the gains. The gain setters can change the channel
            // register, so this order leaves the selections at these defaults.
            SelectionAdcChannel1 = HighSpeedAdcChannelSelection.ExternalV1;
            SelectionAdcChannel2 = HighSpeedAdcChannelSelection.ExternalV2;

            if (initTrimDacs)
            {
                // Trim DACs are only initialized for the r5 and 10M types. For r4 types the flag
                // is ignored.
                if (type == HighSpeedAdcType.Adc750r5 || type == HighSpeedAdcType.Adc10M)
                {
                    try
                    {
                        CallEmb(ValueId_InitTrimDacs);
                    }
                    catch (Exception ex)
                    {
                        throw new ApkException("Initialization trimdacs failed", ex);
                    }
                }
            }
            // The held refusal from the type transfer is thrown last, after all defaults were
            // applied. This is how InitializeMinimal tolerates it while the full Initialize still
            // surfaces it.
            if (masda != null)
            {
                throw masda; // do not swallow!
            }
        }

        [Obsolete("Function does not work properly, use property", true)]
        private HighSpeedAdcType AutoDetectType()
        {
            return (HighSpeedAdcType)this.GetValue(ValueId_AutoDetectType).byteVal;
        }

        private void SyncConversionSpeedWithEmbeddedSettings()
        {
            GetConvSpeedData();
            ConversionSpeed.ReCalcFrequency();
        }

        /// <summary>
        /// For debug purposes only
        /// </summary>
        public void DumpEmbRegSettings()
        {
            CallEmb(ValueId_DumpReg);
        }

        /// <summary>
        /// Reset EMB overload flags.
        /// </summary>
        public void ResetOverloads()
        {
            CallEmb(ValueId_ResetOverload);
        }

        /// <summary>
        /// See doc V108.
        /// </summary>
        public void ResetMemoryPointer()
        {
            CallEmb(ValueId_ResetMemoryPointer);
        }

        /// <summary>
        /// Sets the flag to start AD conversions.
        /// </summary>
        /// <remarks>When hardware status does not allow data acquisiton to start (e.g. when
        /// an external switch is smitched off) an <see cref="LanvaVan.Renteria.ModuleStatusDeniesAccessException"/>
        /// exception is thrown.
        /// </remarks>
        public void StartMeasurement()
        {
            SetValue(ValueId_StartConversions, new EmbValue(true));
        }

        /// <summary>
        /// Sets the flag to stop AD conversions.
        /// </summary>
        public virtual void InterruptMeasurement()
        {
            SetValue(ValueId_StartConversions, new EmbValue(false));
        }

        public EmbAdcDataPoint GetOnlineData()
        {
            return new EmbAdcDataPoint(this.GetValue(ValueId_OnlineRead).allBytes);
        }

        /// <summary>
        /// Returns 0 without touching the device once the points read reach the points requested.
        /// Otherwise it sets the start index and count, then reads the block into the buffer's
        /// handle. The two set calls must come before the read.
        /// </summary>
        public int MemoryReadBlock(EParameter destBuffer, int startIndex, int count)
        {
            if (this.NrOfDataPointsRead >= this.NrOfDataPointsRequested)
            {
                return 0;
            }
            SetValue(ValueId_StartIndex, new EmbValue(startIndex));
            SetValue(ValueId_BufferCount, new EmbValue(count));
            return this.GetValue(ValueId_MemReadBlock, new EmbValue(destBuffer.Handle)).intVal;
        }

        /// <summary>
        /// Maximum number of addspoint for speed.
        /// </summary>
        /// <param name="addsPerPoint"></param>
        /// <returns></returns>
        public virtual AdcAddsPerPoint GetMaxAddsPerPoint(double frequency, AdcAddsPerPoint addsPerPoint)
        {
            if (frequency > 2e6 && frequency <= 5e6 && (byte)addsPerPoint > (byte)AdcAddsPerPoint.Adds_0128)
            {
                return AdcAddsPerPoint.Adds_0128;
            }
            if (frequency > 5e6 && (byte)addsPerPoint > (byte)AdcAddsPerPoint.Adds_0008)
            {
                return AdcAddsPerPoint.Adds_0008;
            }
            return addsPerPoint;
        }

        /// <summary>
        /// Sets the HighFreq flag, then runs a 1 ms start and stop followed by a memory pointer
        /// reset. The order of these steps is kept as shown. The pointer is left at its reset
        /// position afterwards.
        /// </summary>
        private void UnlockConversionSpeedRegister()
        {
            SetValue(ValueId_HighFreq, new EmbValue(true));
            this.StartMeasurement();
            System.Threading.Thread.Sleep(1);
            this.InterruptMeasurement();
            this.ResetMemoryPointer();
        }

        /// <summary>
        /// Sets all relevant properties for conversion speed.
        /// </summary>
        /// <param name="conversionSpeed"></param>
        /// <param name="adcType"></param>
        private void SetConvSpeedData(Adc750ConvSpeed conversionSpeed, HighSpeedAdcType adcType)
        {
            // The low divider is written first. A failure on the high divider is reported as a
            // locked register, and by then the low divider has already been written.
            SetValue(ValueId_LowConvFreq, new EmbValue(conversionSpeed._lowDiv));
            try
            {
                SetValue(ValueId_HighConvFreq, new EmbValue(conversionSpeed._highDiv));
            }
            catch (ApkException ex)
            {
                throw new ApkException("High frequency register is locked.", ex);
            }
            // The r4 types never receive the HighFreq flag. It is only written for the other
            // types.
            switch (adcType)
            {
                case HighSpeedAdcType.Adc750r4_1Mb:
                case HighSpeedAdcType.Adc750r4_4Mb:
                    break;
                default:
                    SetValue(ValueId_HighFreq, new EmbValue(conversionSpeed._highFreq));
                    break;
            }
            // A higher conversion frequency lowers the allowed number of adds. The current setting
            // is reduced to fit rather than rejected, because the AddsPerPoint setter would throw
            // at the new speed.
            AdcAddsPerPoint addsPerPoint = GetMaxAddsPerPoint(conversionSpeed.Frequency, this.AddsPerPoint);
            if (addsPerPoint != this.AddsPerPoint)
            {
                this.AddsPerPoint = addsPerPoint;
            }
        }

        private void GetConvSpeedData()
        {
            ConversionSpeed._lowDiv = GetValue(ValueId_LowConvFreq).wordVal;
            ConversionSpeed._highDiv = GetValue(ValueId_HighConvFreq).byteVal;
            ConversionSpeed._highFreq = GetValue(ValueId_HighFreq).boolVal;
        }

		/// <summary>
		/// Sends a zero byte to the given value of the
		/// embedded object
		/// </summary>
        private void CallEmb(int valueIndex)
        {
            SetValue(valueIndex, new EmbValue((byte)0));
        }

        #region properties
        /// <summary>
        /// Value 'True' indicates the embedded object allrdy has been initialized
        /// </summary>
        [Browsable(false)]
        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        /// <summary>
        /// A user assigned identifier for a single Adc750 hardware unit. It must be different
        /// for all Adc750 hardware connected to the Renteria unit in use. A lower Id means the Adc750 has an
        /// earlier place in the list of available Adc750 units.
        /// <para>
        /// Allowed values are [0, 1]
        /// </para>
        /// </summary>
        [Category("Identification"), ReadOnly(true),
        Description("Adc750 Device identifier. Used when several Adc750 units are available in Renteria")]
        public byte DeviceNr
        {
            get { return this.GetValue(ValueId_DeviceNr).byteVal; }
            set { this.SetValue(ValueId_DeviceNr, new EmbValue(value)); }
        }

        #region Conversion characteristics
        /// <summary>
        /// Hardware type of the connected Adc750 unit. This information places restrictions
        /// on the <see cref="Adc750.AdcAddsPerPoint" />, <see cref="Adc750.HighSpeedAdcGain"/>, 
        /// <see cref="Adc750.HighSpeedAdcChannelSelection"/> and <see cref="ConversionSpeed"/> 
        /// parameters that can be set.
        /// </summary>
        /// <seealso cref="Adc750.HighSpeedAdcType"/>
        [Category("Identification"),
        Description("ADC750 end segment, indicating the memory size in older Adc750 types.")]
        public HighSpeedAdcType Type { get; set; }

        /// <summary>
        /// <para>Conversion frequency, depends on the connected unit <see cref="Type"/> property.
        /// </para>
        /// <list type="bullet">
        /// <item>150mA unit type: Adc750r4: [91.554 Hz..750 kHz] (typ)</item>
        /// <item>10M unit type: Adc10M: [91.554 Hz..10 MHz] (typ)</item>
        /// <item>750mA unit type: Adc750r5: [91.554 Hz..60 MHz] (typ)</item>
        /// </list>
        /// </summary>
        [Category("AD Conversion"),
        Description("r5/10M:[91.554 Hz..60 MHz], r4:[91.554 Hz..750 kHz]. Typical values r4/r5:[91.554 Hz..750 kHz], Adc10M [91.554 Hz..10 MHz")]
        public Adc750ConvSpeed ConversionSpeed
        {
            get { return _adc750ConvSpeed; }
            // When a new speed object replaces the old one, the old one is unsubscribed first, so
            // a dropped object never drives the device. A null value leaves the instance with no
            // speed object.
            set
            {
                if (_adc750ConvSpeed != null)
                {
                    _adc750ConvSpeed.DataChanged -= new EventHandler(_adc750ConvSpeed_DataChanged);
                    _adc750ConvSpeed.RequestRetrieveData -= new EventHandler(_adc750ConvSpeed_RequestRetrieveData);
                }
                _adc750ConvSpeed = value;
                if (value != null)
                {
                    _adc750ConvSpeed.DataChanged += new EventHandler(_adc750ConvSpeed_DataChanged);
                    _adc750ConvSpeed.RequestRetrieveData += new EventHandler(_adc750ConvSpeed_RequestRetrieveData);
                    // A new speed object is pushed to the device only after initialization. Before
                    // that, Initialize reads the speed back instead.
                    if (this.IsInitialized)
                    {
                        SetConvSpeedData(_adc750ConvSpeed, this.Type);
                    }
                }
            }
        }

        /// <summary>
        /// Number of additions for one digitized data point. This is a multiplication factor for
        /// the information given by the <see cref="ConversionSpeed"/> member.
        /// </summary>
        [Category("AD Conversion"),
        Description("Number of additions per data point [Adds_0001 .. Adds_4096]")]
        public AdcAddsPerPoint AddsPerPoint
        {
            get { return (AdcAddsPerPoint)this.GetValue(ValueId_AddsPerPoint).byteVal; }
            set
            {
                // Rejects a value that the current speed would clamp, instead of silently reducing
                // it. ConversionSpeed must not be null at this point.
                if (GetMaxAddsPerPoint(this.ConversionSpeed.Frequency, value) != value)
                {
                    throw new ApkException(string.Format("Additions per point too high for this speed: {0}", value));
                }
                this.SetValue(ValueId_AddsPerPoint, new EmbValue((byte)value));
            }
        }

        /// <summary>
        /// Amplification setting <see cref="Adc750.HighSpeedAdcGain"/> for first AD converter channel.
        /// </summary>
        [Category("AD Conversion"),
        Description("(Register) Gain setting ADC channel #1."),
        TypeConverter(typeof(HighspeedGainTypeConverter))]
        public int Channel1_Gain
        {
            get { return Convert.ToInt32(this.GetValue(ValueId_GainAdc1).byteVal); }
            set { this.SetValue(ValueId_GainAdc1, Convert.ToByte(value)); }
        }

        /// <summary>
        /// Amplification setting <see cref="Adc750.HighSpeedAdcGain"/> for second AD converter channel.
        /// </summary>
        [Category("AD Conversion"),
        Description("(Register) Gain setting ADC channel #2."),
        TypeConverter(typeof(HighspeedGainTypeConverter))]
        public int Channel2_Gain
        {
            get { return Convert.ToInt32(this.GetValue(ValueId_GainAdc2).byteVal); }
            set { this.SetValue(ValueId_GainAdc2, Convert.ToByte(value)); }
        }

        [Category("AD Conversion internal"),
        Description("(Register) Gain setting ADC channel #1. [Gain_1, Gain_10, Gain_100]"),
        Browsable(false)]
        public Adc750.ADC750Gain GainAdc1
        {
            get { return (ADC750Gain)(byte)Channel1_Gain; }
            set { Channel1_Gain = (byte)value; }
        }

        [Category("AD Conversion internal"),
        Description("(Register) Gain setting ADC channel #2. [Gain_1, Gain_10, Gain_100]"),
        Browsable(false)]
        public Adc750.ADC750Gain GainAdc2
        {
            get { return (ADC750Gain)(byte)Channel2_Gain; }
            set { Channel2_Gain = (byte)value; }
        }

        /// <summary>
        /// Selects setting <see cref="Adc750.HighSpeedAdcChannelSelection"/> for first AD converter channel.
        /// </summary>
        [Category("AD Conversion"),
        Description("Channel setting ADC channel #1."),
        TypeConverter(typeof(HighspeedChannel1TypeConverter))]
        public int Channel1_Selection
        {
            get { return Convert.ToInt32(this.GetValue(ValueId_ChannelAdc1).byteVal); }
            set { this.SetValue(ValueId_ChannelAdc1, Convert.ToByte(value)); }
        }

        [Category("AD Conversion internal"),
        Description("Channel setting ADC channel #1."),
        Browsable(false)]
        public Adc750.ADC750Channel1 ChannelAdc1
        {
            get { return (ADC750Channel1)(byte)Channel1_Selection; }
            set
            {
                Channel1_Selection = (byte)value;
                // Half and quarter inputs only work with register gain 10, so selecting them
                // forces that gain.
                if (value == ADC750Channel1.E_GainHalf || value == ADC750Channel1.E_GainQuarter)
                {
                    GainAdc1 = ADC750Gain.Gain_10;
                }
            }
        }

        /// <summary>
        /// Selects setting <see cref="Adc750.HighSpeedAdcChannelSelection"/> for second AD converter channel.
        /// </summary>
        [Category("AD Conversion"),
        Description("Channel setting ADC channel #2."),
        TypeConverter(typeof(HighspeedChannel2TypeConverter))]
        public int Channel2_Selection
        {
            get { return Convert.ToInt32(this.GetValue(ValueId_ChannelAdc2).byteVal); }
            set { this.SetValue(ValueId_ChannelAdc2, Convert.ToByte(value)); }
        }

        [Category("AD Conversion internal"),
        Description("Channel setting ADC channel #2."),
        Browsable(false)]
        public Adc750.ADC750Channel2 ChannelAdc2
        {
            get { return (ADC750Channel2)(byte)Channel2_Selection; }
            set { Channel2_Selection = (byte)value; }
        }

        /// <summary>
        /// A register on the AD750 board that can hold any value to indicate any state. In Renteria firmware
        /// it has no influence on the system. Any value in the range [0:15] is accepted
        /// </summary>
        [Category("AD Conversion"),
        Description("User definable SoftReg bits. [0..15]")]
        public byte SoftReg
        {
            get { return this.GetValue(ValueId_SoftReg).byteVal; }
            set
            {
                // A byte is never below zero, so only the upper limit of 15 is actually checked.
                if (value < 0 || value > 15)
                {
                    throw new ApkException("Not a valid value for SoftReg. Valid values are [0..15]");
                }
                this.SetValue(ValueId_SoftReg, value);
            }
        }

        /// <summary>
        /// External control of AD converter multiplexer
        /// </summary>
        [Category("AD Conversion"),
        Description("Scangen control enabled")]
        public bool ScanGenControl
        {
            get { return this.GetValue(ValueId_ScangenControl).boolVal; }
            set { this.SetValue(ValueId_ScangenControl, value); }
        }

        /// <summary>
        /// True if data should be read from memory, false if Adc750 is in measurement 
        /// mode (reading online data)
        /// </summary>
        [Category("AD Conversion"),
        Description("If true data can be read from memory, else Adc750 is in measuring mode and online data is read. ")]
        public bool DataMemoryRead
        {
            get { return GetValue(ValueId_DataMemoryRead).boolVal; }
            set { SetValue(ValueId_DataMemoryRead, value); }
        }

        /// <summary>
        /// Specifies wether the converters are in "calibration mode" or in normal operation mode. 
        /// In calibration mode the inputs are ignored and replaced by the internal ground reference.
        /// With this setting it is possible to correct the offset of the converters.
        /// <para>This mode is only available for unit type Adc750r5.</para>
        /// </summary>
        [Category("AD Conversion"),
        Description("Calibration mode. Switch inputs to ground. Not supported in Adc750r4.")]
        public bool CalibrationMode
        {
            get { return GetValue(ValueId_CalibrationMode).boolVal; }
            set
            {
                // Calibration mode can only be set on non-r4 types. Reading it is allowed on every
                // type.
                if (this.Type == HighSpeedAdcType.Adc750r4_1Mb || this.Type == HighSpeedAdcType.Adc750r4_4Mb)
                {
                    throw new NotSupportedException("Not supported for Adc750r4");
                }
                SetValue(ValueId_CalibrationMode, value);
            }
        }

        #endregion Conversion characteristics

        #region Conversion state information
        /// <summary>
        /// Returns whether the <see cref="Adc750"/> was overloaded during the current AD conversion.
        /// <para>This information is not available for unit type Adc750r4.</para>
        /// </summary>
        [Category("Status"),
        Description("Occurred overload AD #1. Not supported in Adc750r4.")]
        public bool IsOverloadMemAd1
        {
            get
            {
                if (this.Type == HighSpeedAdcType.Adc750r4_1Mb || this.Type == HighSpeedAdcType.Adc750r4_4Mb)
                {
                    throw new NotSupportedException("Not supported for Adc750r4");
                }
                return GetValue(ValueId_OverloadMem1).BooleanValue;
            }
        }

        /// <summary>
        /// Returns whether the <see cref="Adc750"/> was overloaded during the current AD conversion.
        /// <para>This information is not available for unit type Adc750r4.</para>
        /// </summary>
        [Category("Status"),
        Description("Occurred overload AD #2. Not supported for Adc750r4.")]
        public bool IsOverloadMemAd2
        {
            get
            {
                if (this.Type == HighSpeedAdcType.Adc750r4_1Mb || this.Type == HighSpeedAdcType.Adc750r4_4Mb)
                {
                    throw new NotSupportedException("Not supported for Adc750r4");
                }
                return GetValue(ValueId_OverloadMem2).BooleanValue;
            }
        }

        /// <summary>
        /// Value 'True' indicates that a momentary overload of the AD converter occurs.
        /// </summary>   
        [Category("Status"),
        Description("Momentarily overload AD #1")]
        public bool IsOverloadAd1
        {
            get { return GetValue(ValueId_Overload1).BooleanValue; }
        }

        /// <summary>
        /// Value 'True' indicates that a momentary overload of the AD converter occurs.
        /// </summary>   
        [Category("Status"),
        Description("Momentarily overload AD #2")]
        public bool IsOverloadAd2
        {
            get { return GetValue(ValueId_Overload2).BooleanValue; }
        }

        /// <summary>
        /// Memory capacity in points for the current Type. Unknown, r5 and 10M types all get the
        /// overall maximum.
        /// </summary>
        public int MaxPointsMemory
        {
            get
            {
                if (this.Type == Adc750.HighSpeedAdcType.Adc750r4_1Mb)
                {
                    return MaxPoints_r4_1Mb;
                }
                if (this.Type == Adc750.HighSpeedAdcType.Adc750r4_4Mb)
                {
                    return MaxPoints_r4_4Mb;
                }
                return Adc750.MaxPoints_max;
            }
        }

        /// <summary>
        /// Sets <see cref="Adc750.HighSpeedAdcType"/> dependent the max number of points.
        /// </summary>
        [Browsable(false)]
        public int NrOfDataPointsRequested
        {
            get { return this.GetValue(ValueId_MemPointsMax).intVal; }
            // Checks the type-specific limit before the overall limit, so that r4 callers receive
            // the memory-size message. The valid range is 1 up to the capacity of the type.
            set
            {
                if (this.Type == HighSpeedAdcType.Adc750r4_1Mb && value > MaxPoints_r4_1Mb)
                {
                    throw new NotSupportedException("Not possible in 1Mb");
                }
                if (this.Type == HighSpeedAdcType.Adc750r4_4Mb && value > MaxPoints_r4_4Mb)
                {
                    throw new NotSupportedException("Not possible in 4Mb");
                }
                if (value > MaxPoints_max)
                {
                    throw new NotSupportedException("Too many datapoints for Adc750");
                }
                if (value < 1)
                {
                    throw new NotSupportedException("Too few datapoints for Adc750");
                }
                this.SetValue(ValueId_MemPointsMax, new EmbValue(value));

            }
        }
        /// <summary>
        /// Returns the actual number of points read.
        /// This value may become smaller than <see cref="NrOfDataPointsRequested"/> due to timeouts etc.
        /// </summary>
        [Browsable(false)]
        public int NrOfDataPointsRead
        {
            get { return GetValue(ValueId_MemPointsRead).intVal; }
        }

        /// <summary>
        /// Returns the busy state of the AD converter as a whole.
        /// </summary>
        [Category("Status"),
        Description("Measuring state")]
        public bool IsMeasuringBusy
        {
            get { return GetValue(ValueId_Measuring).BooleanValue; }
        }

        [Browsable(false)]
        public EmbAdcDataPoint OnlineData
        {
            get { return GetOnlineData(); }
        }

        #endregion Conversion state information


        #region Conversion setting converted to external types

        /// <summary>
        /// Returns the ADC channel #1 setting as a <see cref="HighSpeedAdcGain"/> value (internal: <see cref="Adc750.GainAdc1"/>).
        /// </summary>
        [Category("AD Conversion"),
        Description("Gain setting ADC channel #1."),
        Browsable(false)]
        public virtual HighSpeedAdcGain GainAdcChannel1
        {
            get { return RegisterGainToGainChannel1(this.GainAdc1, this.ChannelAdc1); }
            set
            {
                // The gain mapping can change the channel register as well, for example when a
                // gain of 5 on channel 1 selects E_GainHalf. The mapping is done against the
                // current selection, which is then written back after the gain.
                ADC750Channel1 oldSetting = this.ChannelAdc1;
                this.GainAdc1 = GainToRegisterGainChannel1(value, ref oldSetting);
                this.ChannelAdc1 = oldSetting;
            }
        }

        /// <summary>
        /// Returns the ADC channel #2 setting as a <see cref="HighSpeedAdcGain"/> value (internal: <see cref="Adc750.GainAdc2"/>).
        /// </summary>
        [Category("AD Conversion"),
        Description("Gain setting ADC channel #2."),
        Browsable(false)]
        public virtual HighSpeedAdcGain GainAdcChannel2
        {
            get { return RegisterGainToGainChannel2(this.GainAdc2, this.ChannelAdc2); }
            set
            {
                // On channel 2 a gain of 2.5 is encoded as I_NotConnected together with register
                // gain 10. For that reason the selection is written after the gain.
                ADC750Channel2 oldSetting = this.ChannelAdc2;
                this.GainAdc2 = GainToRegisterGainChannel2(value, ref oldSetting);
                this.ChannelAdc2 = oldSetting;
            }
        }

        /// <summary>
        /// Returns the ADC channel #1 setting as a <see cref="HighSpeedAdcChannelSelection"/>
        /// value (internal: <see cref="Adc750.ChannelAdc1"/>). 
        /// </summary>
        [Category("AD Conversion"),
        Description("Channel setting ADC channel #1."),
        Browsable(false)]
        public virtual HighSpeedAdcChannelSelection SelectionAdcChannel1
        {
            get { return RegisterSelectionToSelection1(this.ChannelAdc1); }
            set { this.ChannelAdc1 = SelectionToRegisterSelection1(value); }
        }

        /// <summary>
        /// Returns the ADC channel #2 setting as a <see cref="HighSpeedAdcChannelSelection"/>
        /// value (internal: <see cref="Adc750.ChannelAdc2"/>). 
        /// </summary>
        [Category("AD Conversion"),
        Description("Channel setting ADC channel #2."),
        Browsable(false)]
        public virtual HighSpeedAdcChannelSelection SelectionAdcChannel2
        {
            get { return RegisterSelectionToSelection2(this.ChannelAdc2); }
            set { this.ChannelAdc2 = SelectionToRegisterSelection2(value); }
        }

        /// <summary>
        /// The possible modes of the Adc750 inputs.
        /// </summary>
        public enum ADC750Channel1 : byte
        {
            /// <summary>
            /// E_Current
            /// </summary>
            E_Internal = 0,
            /// <summary>E_Current half</summary>
            E_GainHalf = 1,
            /// <summary>E_Current quarter</summary>
            E_GainQuarter = 2,
            /// <summary>E_Voltage_External_1</summary>
            V_Ext1 = 3
        };

        public enum ADC750Channel2 : byte
        {
            /// <summary>I_Current</summary>
            I_Internal = 0,
            /// <summary>I_NotConnected</summary>
            I_NotConnected = 1,
            /// <summary>Q_Current</summary>
            Q_Internal = 2,
            /// <summary>Voltage_External_2</summary>
            V_Ext2 = 3
        };

        /// <summary>
        /// Every internal E variant, attenuated or not, reports InternalE. Values outside the enum
        /// also fall back to InternalE.
        /// </summary>
        private static HighSpeedAdcChannelSelection RegisterSelectionToSelection1(ADC750Channel1 setting)
        {
            switch (setting)
            {
                case ADC750Channel1.E_Internal:
                case ADC750Channel1.E_GainHalf:
                case ADC750Channel1.E_GainQuarter:
                    return HighSpeedAdcChannelSelection.InternalE;
                case ADC750Channel1.V_Ext1:
                    return HighSpeedAdcChannelSelection.ExternalV1;
            }
            return HighSpeedAdcChannelSelection.InternalE;
        }

        private static HighSpeedAdcChannelSelection RegisterSelectionToSelection2(ADC750Channel2 setting)
        {
            switch (setting)
            {
                case ADC750Channel2.I_NotConnected:
                case ADC750Channel2.I_Internal:
                    return HighSpeedAdcChannelSelection.InternalI;
                case ADC750Channel2.Q_Internal:
                    return HighSpeedAdcChannelSelection.InternalQ;
                case ADC750Channel2.V_Ext2:
                    return HighSpeedAdcChannelSelection.ExternalV2;
            }
            return HighSpeedAdcChannelSelection.InternalI;
        }

        /// <summary>
        /// Only InternalE and ExternalV1 exist for channel 1. Any other selection throws.
        /// </summary>
        private static ADC750Channel1 SelectionToRegisterSelection1(HighSpeedAdcChannelSelection setting)
        {
            switch (setting)
            {
                case HighSpeedAdcChannelSelection.InternalE:
                    return ADC750Channel1.E_Internal;
                case HighSpeedAdcChannelSelection.ExternalV1:
                    return ADC750Channel1.V_Ext1;
            }
            throw new Exception("Not supported for this channel");
        }

        private static ADC750Channel2 SelectionToRegisterSelection2(HighSpeedAdcChannelSelection setting)
        {
            switch (setting)
            {
                case HighSpeedAdcChannelSelection.InternalI:
                    return ADC750Channel2.I_Internal;
                case HighSpeedAdcChannelSelection.InternalQ:
                    return ADC750Channel2.Q_Internal;
                case HighSpeedAdcChannelSelection.ExternalV2:
                    return ADC750Channel2.V_Ext2;
            }
            throw new Exception("Not supported for this channel");
        }

        /// <summary>
        /// Maps a requested gain to a register gain. Gains of 2.5 and 5 are realised as register
        /// gain 10 with an attenuated internal input, and are refused for the external channel.
        /// Gain_20 has no mapping and throws.
        /// </summary>
        private static ADC750Gain GainToRegisterGainChannel1(Adc750.HighSpeedAdcGain gainChannel1, ref Adc750.ADC750Channel1 selectionChannel1)
        {
            switch (gainChannel1)
            {
                case HighSpeedAdcGain.Gain_1:
                    return ADC750Gain.Gain_1;
                case HighSpeedAdcGain.Gain_10:
                    // A gain of 10 on an internal input clears any half or quarter attenuation
                    // that is still set.
                    if (selectionChannel1 != ADC750Channel1.V_Ext1)
                    {
                        // selected internal
                        selectionChannel1 = ADC750Channel1.E_Internal;
                    }
                    return ADC750Gain.Gain_10;
                case HighSpeedAdcGain.Gain_100:
                    return ADC750Gain.Gain_100;
                case HighSpeedAdcGain.Gain_2andHalf:
                    if (selectionChannel1 == ADC750Channel1.V_Ext1)
                    {
                        throw new Exception("Gain 2.5 is not supported for selected external channel 1");
                    }
                    selectionChannel1 = ADC750Channel1.E_GainQuarter;
                    return ADC750Gain.Gain_10;
                case HighSpeedAdcGain.Gain_5:
                    if (selectionChannel1 == ADC750Channel1.V_Ext1)
                    {
                        throw new Exception("Gain 5 is not supported for selected external channel 1");
                    }
                    selectionChannel1 = ADC750Channel1.E_GainHalf;
                    return ADC750Gain.Gain_10;
                default:
                    throw new Exception("Unknown gain");
            }
        }

        /// <summary>
        /// On channel 2, a gain of 5 is never possible, and a gain of 2.5 is refused on the
        /// external and Q inputs.
        /// </summary>
        private static ADC750Gain GainToRegisterGainChannel2(HighSpeedAdcGain gainChannel2, ref ADC750Channel2 selectionChannel2)
        {
            switch (gainChannel2)
            {
                case HighSpeedAdcGain.Gain_1:
                    return ADC750Gain.Gain_1;
                case HighSpeedAdcGain.Gain_10:
                    if (selectionChannel2 != ADC750Channel2.V_Ext2 && selectionChannel2 != ADC750Channel2.Q_Internal)
                    {
                        // selected internal
                        selectionChannel2 = ADC750Channel2.I_Internal;
                    }
                    return ADC750Gain.Gain_10;
                case HighSpeedAdcGain.Gain_100:
                    return ADC750Gain.Gain_100;
                case HighSpeedAdcGain.Gain_2andHalf:
                    if (selectionChannel2 == ADC750Channel2.V_Ext2)
                    {
                        throw new Exception("Gain 2.5 is not supported for selected external channel 2");
                    }
                    if (selectionChannel2 == ADC750Channel2.Q_Internal)
                    {
                        throw new Exception("Gain 2.5 is not supported for selected Q channel");
                    }
                    selectionChannel2 = ADC750Channel2.I_NotConnected;
                    return ADC750Gain.Gain_10;
                case HighSpeedAdcGain.Gain_5:
                    throw new Exception("Gain 5 is not supported for selected Adc channel");
                default:
                    throw new Exception("Unknown gain");
            }
        }

        /// <summary>
        /// Inverse of the channel 1 mapping. Register gain 10 combined with a half or quarter input
        /// reads back as a gain of 5 or 2.5.
        /// </summary>
        public static HighSpeedAdcGain RegisterGainToGainChannel1(ADC750Gain gainChannel1, ADC750Channel1 selectionChannel1)
        {
            HighSpeedAdcGain gain;
            switch (gainChannel1)
            {
                case ADC750Gain.Gain_1:
                    gain = HighSpeedAdcGain.Gain_1;
                    break;
                case ADC750Gain.Gain_10:
                    if (selectionChannel1 == ADC750Channel1.E_GainQuarter)
                    {
                        gain = HighSpeedAdcGain.Gain_2andHalf;
                    }
                    else if (selectionChannel1 == ADC750Channel1.E_GainHalf)
                    {
                        gain = HighSpeedAdcGain.Gain_5;
                    }
                    else
                    {
                        gain = HighSpeedAdcGain.Gain_10;
                    }
                    break;
                case ADC750Gain.Gain_100:
                    gain = HighSpeedAdcGain.Gain_100;
                    break;
                default:
                    throw new Exception("Unknown gain setting");
            }
            return gain;
        }

        /// <summary>
        /// For channel 2, register gain 10 with I_NotConnected reads back as 2.5 only on r4 types;
        /// on other types it reads back as 10. This method is an instance method because it needs
        /// Type.
        /// </summary>
        public HighSpeedAdcGain RegisterGainToGainChannel2(ADC750Gain gainChannel2, ADC750Channel2 selectionChannel2)
        {
            HighSpeedAdcGain gain;
            switch (gainChannel2)
            {
                case ADC750Gain.Gain_1:
                    gain = HighSpeedAdcGain.Gain_1;
                    break;
                case ADC750Gain.Gain_10:
                    if (selectionChannel2 == ADC750Channel2.I_NotConnected &&
                        (this.Type == Adc750.HighSpeedAdcType.Adc750r4_1Mb ||
                         this.Type == Adc750.HighSpeedAdcType.Adc750r4_4Mb))
                    {
                        gain = HighSpeedAdcGain.Gain_2andHalf;
                    }
                    else
                    {
                        gain = HighSpeedAdcGain.Gain_10;
                    }
                    break;
                case ADC750Gain.Gain_100:
                    gain = HighSpeedAdcGain.Gain_100;
                    break;
                default:
                    throw new Exception("Unknown gain setting");
            }
            return gain;
        }

        /// <summary>
        /// The possible settings of a Adc750 input multiplier.
        /// </summary>

        public enum ADC750Gain : byte
        {
            /// <summary>Gain_1</summary>
            Gain_1 = 0,
            /// <summary>Gain_10</summary>
            Gain_10 = 0x01,
            /// <summary>Gain_100</summary>
            Gain_100 = 0x02
        };

        /// <summary>
        /// The possible settings of a Adc750 input.
        /// </summary>
        public enum HighSpeedAdcGain
        {
            /// <summary>Gain_1</summary>
            Gain_1 = 0,
            /// <summary>Gain_2andHalf (with V-Adc only)</summary>
            Gain_2andHalf, //with V-ADC only
            /// <summary>Gain_5 (with V-Adc only)</summary>
            Gain_5, //with V-ADC only
            /// <summary>Gain_10</summary>
            Gain_10,
            /// <summary>Gain_20</summary>
            Gain_20,
            /// <summary>Gain_100</summary>
            Gain_100
        };

        /// <summary>
        /// The possible settings of a Adc750 input.
        /// </summary>
        public enum HighSpeedAdcChannelSelection
        {
            /// <summary>InternalE</summary>
            InternalE = 0,
            /// <summary>InternalI</summary>
            InternalI,
            /// <summary>InternalQ</summary>
            InternalQ,
            /// <summary>ExternalV1</summary>
            ExternalV1,
            /// <summary>ExternalV2</summary>
            ExternalV2
        };

        /// <summary>
        /// Enumerates the typed used as information in an Adc750.
        /// </summary>
        /// <remarks>
        /// r4 = 150mA, r5 = 750mA
        /// </remarks>
        public enum HighSpeedAdcType : byte
        {
            /// <summary>
            /// Unknown has no type-specific limits: MaxPointsMemory and the range checks treat it
            /// like the r5 and 10M types.
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// 750mA resolution unit type
            /// </summary>
            Adc750r5 = 1,
            /// <summary>
            /// 10M hardware revision (2014+)
            /// </summary>
            Adc10M = 2,
            /// <summary>
            /// 150mA resolution unit type with size 1Mb
            /// </summary>
            Adc750r4_1Mb = 0x3F,
            /// <summary>
            /// 150mA resolution unit type with size 4Mb
            /// </summary>
            Adc750r4_4Mb = 0xFF
        };

        #endregion Conversion setting converted to external types
        #endregion properties


        /// <summary>
        /// Applies soft-SRO settings to ADC750 configuration.
        /// </summary>
        public void ApplySettings(HighSpeedAdcSettings hAdcHsSettings)
        {
            SetValue(ValueId_ApplySettings,
                new EmbValue(hAdcHsSettings.EObjectBase));
        }

        #region store
        /// <summary>
        /// Every read builds a new snapshot of the current device settings. Assigning a value
        /// writes its settings to the device, and a null value throws.
        /// </summary>
        [Browsable(false)]
        public virtual AdcStoreObject DataSource
        {
            get { return new Adc750StoreObject(this); }
            set { value.RestoreSettings(this); }
        }

        /// <summary>
        /// The stream of the writer is closed in finally. Any failure, including creating the file,
        /// is wrapped in an ApkException.
        /// </summary>
        public void Save(string fileName)
        {
            Stream stream = null;
            try
            {
                StreamWriter sw = new StreamWriter(fileName);
                stream = sw.BaseStream;
                Save(stream);
            }
            catch (Exception ex)
            {
                throw new ApkException("Settings cannot be serialized. ", ex);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// The serializer uses the runtime type of DataSource, so subclasses save their own store
        /// type. Load, however, always reads an Adc750StoreObject.
        /// </summary>
        protected virtual void Save(Stream stream)
        {
            object dataSource = DataSource;
            // A new serializer is built on every call.
            XmlSerializer x = new XmlSerializer(dataSource.GetType());
            x.Serialize(stream, dataSource);
        }

        public virtual void Load(string fileName)
        {
            Load(this, fileName);
        }

        public static void Load(Adc750 adc750, string fileName)
        {
            FileStream stream = null;
            try
            {
                stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                Load(adc750, stream);
            }
            catch (Exception ex)
            {
                throw new ApkException("Settings cannot be deserialized. ", ex);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        protected static void Load(Adc750 adc750, Stream stream)
        {
            XmlSerializer x = new XmlSerializer(typeof(Adc750StoreObject));
            // Deserializes and then applies the result right away through the DataSource setter,
            // so loading changes the hardware settings immediately.
            adc750.DataSource = (Adc750StoreObject)x.Deserialize(stream);
        }
        #endregion

        #region Events
        /// <summary>
        /// Runs when the speed object reports a change. It writes the dividers to the device and
        /// then reads them back, so the object holds the values the device actually accepted. The
        /// device may translate out-of-range values to allowed ranges.
        /// </summary>
        private void _adc750ConvSpeed_DataChanged(object sender, EventArgs e)
        {
            // Writing the speed can also lower AddsPerPoint as a side effect (see
            // SetConvSpeedData).
            SetConvSpeedData(_adc750ConvSpeed, this.Type);
            GetConvSpeedData();
        }

        /// <summary>
        /// Refreshes the speed object from the device registers on request, without writing
        /// anything.
        /// </summary>
        private void _adc750ConvSpeed_RequestRetrieveData(object sender, EventArgs e)
        {
            GetConvSpeedData();
        }
        #endregion

        #region EVE support
        public void InitializeMemory()
        {
            InitializeMemory(0);
        }

        public void InitializeMemory(byte softReg)
        {
            InitializeMemory(this.MaxPointsMemory, softReg);
        }

        public AdcStoreObject InitializeMemoryEx(byte softReg)
        {
            return InitializeMemoryEx(this.MaxPointsMemory, softReg);
        }

        public void InitializeMemory(int nrofPoints, byte softReg)
        {
            // Restores the settings that were captured before the fill. Callers of this overload
            // therefore end with their own configuration back in place.
            InitializeMemoryEx(nrofPoints, softReg).RestoreSettings(this);
        }

        /// <summary>
        /// Switches the unit to a fixed acquisition state, runs one full memory fill and returns
        /// the settings that were active beforehand, so the caller can restore them. The settings
        /// are captured before anything is changed, because the capture reads the live registers.
        /// </summary>
        public AdcStoreObject InitializeMemoryEx(int nrofPoints, byte softReg)
        {
            double conversionFrequency = 750e3;
            if (this.Type == Adc750.HighSpeedAdcType.Adc750r4_1Mb ||
                this.Type == Adc750.HighSpeedAdcType.Adc750r4_4Mb)
            {
                // The r4 types use a lower fill frequency than the 750 kHz used for all other
                // types.
                conversionFrequency = 600e3;
            }
            AdcStoreObject savedSettings = this.DataSource;
            this.ChannelAdc1 = ADC750Channel1.E_Internal;
            this.GainAdc1 = ADC750Gain.Gain_1;
            // Adds per point must be back at one before the frequency is raised. Otherwise the
            // speed change could clamp it, or the setter could reject it at the higher rate.
            this.AddsPerPoint = AdcAddsPerPoint.Adds_0001;
            // Setting the frequency triggers DataChanged, which writes the speed to the device at
            // once.
            this.ConversionSpeed.Frequency = conversionFrequency;

            this.ScanGenControl = false;
            this.SoftReg = softReg;
            this.ResetMemoryPointer();
            this.DataMemoryRead = false;
            this.StartMeasurement();
            // The wait covers one fill at the chosen rate. For example, 32768 points at 600 kHz
            // gives 32768 / 600000 * 1000, about 54.6, which rounds to a 55 ms sleep. This assumes
            // one add per point, which is set above.
            System.Threading.Thread.Sleep(
                Convert.ToInt32(nrofPoints / conversionFrequency * 1000.0));
            this.InterruptMeasurement();
            return savedSettings;
        }

        /// <summary>
        /// Gets a <see cref="HighSpeedSettingsConverter"/> with maximum settings of cell AC scan for <see cref="Adc750"/>.
        /// </summary>
        /// <returns></returns>
        public static HighSpeedSettingsConverter GetHighSpeedSettingsConverter()
        {
            // The maximum frequency for the cell AC scan is fixed at 20 kHz for this converter.
            return new Adc750SettingsConverter(20e3);
        }
        #endregion
    }
}
