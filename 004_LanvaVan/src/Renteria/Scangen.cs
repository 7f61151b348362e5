using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.IO;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Class that implements RENTERIA Scangen.
    /// Interface to CCRead, CCSet, CFRead, CFCall.
    /// </summary>
    [DefaultProperty("Scangen")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Scangen : EmbObjectBase
    {
        #region private/protected members

        /// <summary>
        /// indicates if the scangen has been initialized or not
        /// </summary>
        bool _initialized = false;

        /// <summary>
        /// for embedded objects, see specification
        /// </summary>
        const byte ModuleTypeScangen = 0;
        /// <summary>
        /// for embedded objects, see specification
        /// </summary>
        protected const byte ModuleTypeScangen250 = 1;

        /// <summary>
        /// index of member in object _buffIndices and _buffValues (high part)
        /// </summary>
        const int ValueId_Initialize = 0;
        /// <summary>
        /// index of member in object _buffIndices and _buffValues (high part)
        /// </summary>
        const int ValueId_DumpReg = 1;

        internal const int ValueId_UpperLimit = 2;
        internal const int ValueId_LowerLimit = 3;
        internal const int ValueId_SlopeDown = 4;
        internal const int ValueId_SlopeUp = 5;

        const int ValueId_ScanDirectionForced = 6;
        const int ValueId_ScanDirectionStatus = 7;

        const int ValueId_Ready = 8;
        const int ValueId_Ended = 9;

        const int ValueId_HoldModeStatus = 10;
        const int ValueId_HoldModeForced = 11;

        internal const int ValueId_ScanRange = 12;
        const int ValueId_Run = 13;
        const int ValueId_OutputEnable = 14;

        internal const int ValueId_ProgramVertices = 15;

        const int ValueId_OccurredVertices = 16;

        const int ValueId_StatusLoadingVertices = 17;
        const int ValueId_StatusOutputVertices = 18;

        internal const int ValueId_InitialScanDirection = 19;

        const int ValueId_ApplySettings = 20;

        protected ushort _minLimitDifference = 64;

        #endregion // private/protected members

        #region constructors/destructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public Scangen(FunctionCallLayer fcl)
            : base(fcl)
        {

            // The handle is created only once. If it is already set, the indices and the embedded
            // object are reused.
            if (_handle == 0)
            {
                // The sizes are passed straight to the base class. Value ids go up to 20 here and
                // up to 60 in Scangen250.
                InitializeIndices(FGH.Scangen.GroupId, FGH.Scangen.FunctionId.SetValue, FGH.Scangen.FunctionId.GetValue);
                try
                {
                    _handle = CreateEmbeddedObject(FGH.Scangen.FunctionId.Create);
                }
                catch (Exception e)
                {
                    // Any creation failure is wrapped so that callers only see ApkException.
                    throw new ApkException("Error in Scangen (interface not created) ", e);
                }
            }
        }

        /// <summary>
        /// Release the Apk interface.
        /// Communication with the interface is not possible after calling Release.
        /// </summary>
        protected override void ReleaseEmbeddedObjects()
        {
            // Releases module type 1 even for the base scangen, which was created with module type
            // 0.
            ReleaseEmbeddedObject(ModuleTypeScangen250);
        }

        #endregion // constructors/destructors

        #region public properties

        /// <summary>
        /// Sets/gets the object to load/save the settings from/to.
        /// Typeconverters cannot handle Byte arrays.
        /// 
        /// So too much stuf to get the expandable event editor to parse.
        /// </summary>
        [Browsable(false)]
        public virtual ScangenBaseStoreObject DataSource
        {
            get
            {
                // A new snapshot of the hardware registers is built on every get, so reading this
                // property queries the device.
                return new ScangenStoreObject(this);
            }

            set
            {
                ((ScangenStoreObject)value).RestoreSettings(this);
            }
        }

        #endregion // public properties

        #region persistance methods

        /// <summary>
        /// Write out member variables so they can be restored later on.
        /// </summary>
        public void Save(string fileName)
        {
                // Open a file for writing.
                Stream myWriter = null;
                try
                {
                    // StreamWriter overwrites an existing file. Only the BaseStream is used, so
                    // the writer itself is never flushed or disposed.
                    myWriter = new StreamWriter(fileName).BaseStream;
                    Save(myWriter);
                }
                catch (Exception e)
                {
                    // Both open and serialization failures surface as ApkException.
                    throw new ApkException("Settings cannot be serialized. ", e);
                }
                finally
                {
                    // Close the file.
                    if (myWriter != null)
                    {
                        myWriter.Close();
                    }
                }
        }

        /// <summary>
        /// XmlSerializer can deal with overriding values.
        /// </summary>
        /// <param name="stream"></param>
        protected virtual void Save(Stream stream)
        {
            // XmlSerializer can deal with overriding values.
            object scangenStore = DataSource;
            // Serializing by runtime type lets a subclass store object write its extra fields.
            XmlSerializer streamWriter = new XmlSerializer(scangenStore.GetType());
            streamWriter.Serialize(stream, scangenStore);
        }

        /// <summary>
        /// Read in member variables of a previous save.
        /// </summary>
        public virtual void Load(string fileName)
        {
            Load(this, fileName);
        }

        /// <summary>
        /// Read in member variables of a previous save.
        /// </summary>
        public static void Load(Scangen scangen, string fileName)
        {
            FileStream myFileStream = null;
            try
            {
                // The file must already exist. FileMode.Open throws when it is missing, and that
                // exception is wrapped below.
                myFileStream = new FileStream(fileName, FileMode.Open,FileAccess.Read);

                // This dispatches virtually, so a Scangen250 reads a Scangen250StoreObject.
                scangen.Load(myFileStream);
                
            }
            catch (Exception e)
            {
                throw new ApkException("Settings cannot be deserialized. ", e);
            }
            finally
            {
                if (myFileStream != null)
                {
                    myFileStream.Close();
                }
            }
        }

        protected virtual void Load(Stream stream)
        {
            XmlSerializer myStreamReader = new XmlSerializer(typeof(ScangenStoreObject));
            // Assigning DataSource writes every restored value to the hardware.
            DataSource = (ScangenStoreObject)myStreamReader.Deserialize(stream);
        }

        #endregion // persistance methods

        #region EmbObjectBase methods

        /// <summary>
        /// Initializes the Scangen hardware part to default state.
        /// </summary>
        /// <exception cref="ApkException">
        /// Ws::Interface::ApkException
        /// </exception>
        public virtual void Initialize()
        {
            // The hardware is reset first, and the defaults below then overwrite its registers.
            CallFunction(ValueId_Initialize);

            // The upper limit is set before the lower limit. If the old lower limit lies within
            // _minLimitDifference of 65520, the setter throws and initialization stops.
            UpperLimit = 65520;
            LowerLimit = 0;
            // Setting a rate also selects the scan range, for the faster of both rates. Here
            // 9997.6 V/s selects the 10 kV/s range.
            UpScanRate = 9997.6;
            DownScanRate = 9997.6;
            // This is reached only if none of the setters above threw.
            _initialized = true;
        }

        public void DumpEmbRegSettings()
        {
            CallFunction(ValueId_DumpReg);
        }

        #endregion // EmbObjectBase methods

        #region public methods

        /// <summary>
        /// Set scan range fixed corresponding with the scanrate
        /// </summary>
        public virtual double SetScanRange(double scanRate)
        {
            // The range is written to hardware first because the slope register is scaled against
            // it.
            ScanRange = DetermineScanRange(scanRate);
            return ScanRangeToValue(ScanRange);
        }

        /// <summary>
        /// Renteria scangens automatically pick the highest allowed scanrange for a given scanrate
        /// But it does not hurt to explicitly set the desired scange, so we keep it.
        /// If users would be able to set their own customer scanranges things would become a
        /// lot more complicated.
        /// </summary>
        /// <param name="scanRate"></param>
        public static ScangenRange DetermineScanRange(double scanRate)
        { 
            ScangenRange scanRange;
            // Each range covers rates from its own value up to ten times that value. For example,
            // 50 V/s selects the 100 V/s range. Rates below 0.1, including zero and negatives,
            // fall through to the 100 mV/s range.
            if (scanRate >= 1000)
            {
                scanRange = ScangenRange.SR05_10kVps;
            }
            else if ((scanRate < 1000) && (scanRate >= 100))
            {
                scanRange = ScangenRange.SR04_1kVps;
            }
            else if ((scanRate < 100) && (scanRate >= 10))
            {
                scanRange = ScangenRange.SR03_100Vps;
            }
            else if ((scanRate < 10) && (scanRate >= 1))
            {
                scanRange = ScangenRange.SR02_10Vps;
            }
            else if ((scanRate < 1) && (scanRate >= 0.1))
            {
                scanRange = ScangenRange.SR01_1Vps;
            }
            else
            {
                scanRange = ScangenRange.SR00_100mVps;
            }
            return scanRange;
        }

        /// <summary>
        /// Scan can only be terminated on specific points:
        /// - CrossingZero, sign of the Up and Down vertice should be different     
        /// - Vertice, sign of the Up and Down vertice should be the same
        /// See also <see cref="Scangen250.ScanTerminationMode"/>
        /// 
        /// Scangen never terminates on a zero crossing
        /// This is only true for Scangen250s
        /// </summary>
        /// <returns></returns>
        public virtual bool IsTerminationPossible()
        {
            // The base model ends only on vertices, so termination is always possible here.
            return true;
        }

        /// <param name="direction"></param>
        public void SetForcedDirection(ScangenDirectionForced direction)
        {
            SetValue(ValueId_ScanDirectionForced, new EmbValue((byte)direction));
        }

        /// <param name="hScangenSettings"></param>
        public void ApplySettings(HScangenSettings hScangenSettings)
        {
            SetValue(ValueId_ApplySettings, new EmbValue(hScangenSettings.EObjectBase));
        }

        #endregion // public methods

        #region Values has/set/get

        /// <summary>
        ///  indicates if the scangen has been initialized or not
        /// </summary>
        [Browsable(false)]
        public bool IsInitialized
        {
            get
            {
                return _initialized;
            }
        }


        /// <summary>
        /// 
        /// == Read ==
        /// Force scan direction. [Down, Up].
        /// 
        /// </summary>
        [Category("Status")]
		[Description("Force scan direction. [Down, Up]")]
        public ScangenDirection Direction
        {
            get
            {
                // The status bit reads true for Up and false for Down.
                if (GetValue(ValueId_ScanDirectionStatus).boolVal)
                {
                    return ScangenDirection.Up;
                }
                else
                {
                    return ScangenDirection.Down;
                }
            }
        }

        /// <summary>
        /// 
        /// == Read ==
        /// Hold mode. [True, False].
        /// </summary>
        [Category("Status")]
		[Description("Hold mode. [True, False]")]
        public bool HoldMode 
        { 
            get
            {
                return GetValue(ValueId_HoldModeStatus).boolVal;
            }
        }
        /// <summary>
        /// 
        /// == Read ==
        /// Indicates if scanning sequence can be started. [True, False].
        /// </summary>
        [Category("Status")]
        [Description("Indicates if scanning sequence can be started. [True, False]")]
        public bool ReadyToStartScan 
        { 
            get
            {
                return GetValue(ValueId_Ready).boolVal;
            }
        }

        /// <summary>
        /// 
        /// 
        /// == Read ==
        /// Indicates if Scan is ended. [True, False].
        /// </summary>
        [Category("Status")]
        [Description("Indicates if scan has ended successfully. [True, False]")]
        public bool ScanFinished
        {
            get
            {
                return GetValue(ValueId_Ended).boolVal;
            }

        }        

        /// <summary>
        /// 
        /// == Read/Write ==
        /// Initial scan direction. [Down, Up]
        /// </summary>
        [Category("Control")]
		[Description("Initial scan direction. [Down, Up]")]
        public ScangenDirection InitialDirection
        {
            get
            {
                if (GetValue(ValueId_InitialScanDirection).boolVal)
                {
                    return ScangenDirection.Up;
                }
                else
                {
                    return ScangenDirection.Down;
                }
            }
            set
            {
                // Only Up is stored as true, so any other enum value is written as Down.
                SetValue(ValueId_InitialScanDirection, new EmbValue(value == ScangenDirection.Up));
            }
        }

        /// <summary>
        /// 
        /// == Read/Write ==
        /// Force Hold mode. [True, False].
        /// </summary>
        [Category("Control A")]
		[Description("Force Hold mode. [True, False]")]
        public bool HoldModeForced
        {
            get
            {
                return GetValue(ValueId_HoldModeForced).boolVal;
            }
            set
            {
                SetValue(ValueId_HoldModeForced, new EmbValue(value));
            }
        }

        /// <summary>
        /// 
        /// == Read/Write ==
        /// StartScan. [True, False].
        /// </summary>
        [Category("Control A")]
		[Description("StartScan. [True, False]")]
        public bool StartScan
        {
            get
            {
                return GetValue(ValueId_Run).boolVal;
            }
            set
            {
                SetValue(ValueId_Run, new EmbValue(value));
            }
        }

        /// <summary>
        /// 
        /// == Read/Write ==
        /// OutputSignal. [True, False].
        /// </summary>
        [Category("Control A")]
		[Description("OutputSignal. [True, False]")]
        public bool OutputSignal
        {
            get
            {
                return GetValue(ValueId_OutputEnable).boolVal;
            }
            set
            {
                SetValue(ValueId_OutputEnable, new EmbValue(value));
            }
        }

        /// <summary> 
        /// 
        /// == Read/Write ==
        /// ScanRange. [100 mV/s .. 10 kV/s].
        /// </summary>
        [Category("Control A")]
        [Description("ScanRange. [100 mV/s .. 10 kV/s]")]
        public ScangenRange ScanRange
        {
            get
            {
                // Casting to the base enum can yield a value outside it on a Scangen250.
                // ScanRangeToValue then throws.
                return (ScangenRange)GetValue(ValueId_ScanRange).byteVal;
            }

            set
            {
                SetValue(ValueId_ScanRange, new EmbValue((byte)value));
            }
        }
        /// <summary>
        /// 
        /// == Read/Write ==
        /// Nr of vertices to program counter with. [0 .. 65535].
        /// </summary>
        [Category("Counters")]
		[Description("Number of vertices to program counter with. [0 .. 65535]")]
        public ushort NrVerticesLoad 
        { 
            get
            {
                return GetValue(ValueId_ProgramVertices).wordVal;
            }
            set
            {
                SetValue(ValueId_ProgramVertices, new EmbValue(value));
            }
        }

        /// <summary>
        /// 
        /// == Read ==
        /// Nr of vertices remaining for current scan. [0 .. 65535].
        /// </summary>
        [Category("Counters")]
		[Description("Number of vertices remaining for current scan. [0 .. 65535]")]
        public ushort NrVerticesRemaining
        {
            get
            {
                return GetValue(ValueId_OccurredVertices).wordVal;
            }
        }

        /// <summary>
        /// 
        /// == Read ==
        /// Is the number of vertices busy loading and remaining number not ready for
        /// counting/reading.
        /// </summary>
        [Category("Counter status")]
        [Description("Is the number of vertices busy loading and remaining number not ready for counting/reading.")]
        public bool StatusLoadingNrVertices
        {
            get
            {
                return GetValue(ValueId_StatusLoadingVertices).boolVal;
            }
        }

        /// <summary>
        /// 
        /// == Read ==
        /// Counting vertices has stopped.
        /// </summary>
        [Category("Counter status")]
		[Description("Counting vertices has stopped.")]
        public bool StatusOutputNrVertices
        {
            get
            {
                return GetValue(ValueId_StatusOutputVertices).boolVal;
            }
        }

        /// <summary>
        /// 
        /// == Read/Write ==
        /// Slope DAC up Register Value. [0 .. 65535].
        /// </summary>
        [Category("Slope")]
		[Description("Slope DAC Up register value. [0 .. 65535]")]
        public ushort UpSlope
        {
            get
            {
                return GetValue(ValueId_SlopeUp).wordVal;
            }
            set
            {
                SetValue(ValueId_SlopeUp, new EmbValue(value));
            }
        }

        /// <summary>
        /// 
        /// == Read/Write ==
        /// Slope DAC down Register Value. [0 .. 65535].
        /// </summary>
        [Category("Slope")]
		[Description("Slope DAC Down register value. [0 .. 65535]")]
        public ushort DownSlope
        {
            get
            {
                return GetValue(ValueId_SlopeDown).wordVal;
            }
            set
            {
                SetValue(ValueId_SlopeDown, new EmbValue(value));
            }
        }

        /// <summary>
        /// Scan Rate Up 
        /// In V/s
        /// 
        /// == Read/Write ==
        /// Scan Rate Up. [0 .. 99.998 kV/s](Exact range depends on type)
        /// </summary>
        [Category("Slope")]
 		[Description("Scan Rate Up in V/s [0 .. 999985](Exact range depends on type). Sets also the optimal scan range.")]
        public double UpScanRate
        {
            get
            {
                return CalcScanRateFromSlope(UpSlope, ScanRangeToValue());
            }
            // Both slopes are scaled against the one range, so the range is chosen from the faster
            // of both rates and the down slope is scaled again against it.
            set
            {
                // Set the optimal range first
                double downScanRate = DownScanRate;
                double scanRange = SetScanRange(Math.Max(value, downScanRate));

                // The slope is computed against the newly chosen range. For example, 50 V/s in the
                // 100 V/s range gives slope 32768.
                UpSlope = CalcSlopeFromScanRate(value, scanRange);
                DownSlope = CalcSlopeFromScanRate(downScanRate, scanRange);
                }
        }

        /// <summary>
        /// 
        /// == Read/Write ==
        /// Scan rate down. [0 .. 999.98 V/s](Exact range depends on type)
        /// </summary>
        [Category("Slope")]
		[Description("Scan Rate Down in V/s [0 .. 999980](Exact range depends on type). Sets also the optimal scan range. ")]
        public double DownScanRate
        {
            get
            {
                return CalcScanRateFromSlope(DownSlope, ScanRangeToValue());
            }
            set
            {
                // Set the optimal range first
                double upScanRate = UpScanRate;
                double scanRange = SetScanRange(Math.Max(value, upScanRate));
                // The same range choice as in UpScanRate applies, so the up slope is scaled again.
                DownSlope = CalcSlopeFromScanRate(value, scanRange);
                UpSlope = CalcSlopeFromScanRate(upScanRate, scanRange);
            }
        }

        /// <summary>
        /// Scan Rate Up in string format with SI units
        /// InverseExpWordScaling
        /// </summary>
        [Category("Slope")]
		[Description("Scan Rate Up. [0 .. 99.998 kV/s](Exact range depends on type)")]
        public string UpScanRateString
        {
            get
            {
                return String.Format(new LanvaVan.Utils.SIFormat(), "{0:#5$V/s}", UpScanRate);
            }
        }
        /// <summary>
        /// Scan Rate Down in string format with SI units
        /// InverseExpWordScaling
        /// </summary>
        [Category("Slope")]
		[Description("Scan rate down. [0 .. 999.98 kV/s](Exact range depends on type)")]
        public string DownScanRateString
        {
            get
            {
                return String.Format(new LanvaVan.Utils.SIFormat(), "{0:#5$V/s}", DownScanRate);
            }
        }
 

        /// <summary>
        /// 
        /// == Read/Write ==
        /// Upper Limit DAC. [0 .. 65535].
        /// </summary>
        [Category("Limit")]
        [Description("Upper Limit DAC. [0 .. 65535].")]
        public ushort UpperLimit
        {
            get
            {
                return GetValue(ValueId_UpperLimit).wordVal;
            }
            set
            {
                // Both limits must stay at least _minLimitDifference counts apart (64 here, 132 on
                // Scangen250), and the lower limit must not exceed the upper limit. Each check
                // reads the other limit from the hardware first.
                if(Math.Abs(value - LowerLimit) < _minLimitDifference)
                {
                    throw new ArgumentException("Illegal limit value. Limits are too close to eachother");
                }
                else if (LowerLimit > value)
                {
                    throw new ArgumentException("Illegal limit value. Lower limit should be larger than upper limit.");
                }
 
                // The hardware register is written only after both checks pass.
                SetValue(ValueId_UpperLimit,new EmbValue(value));
            }
        }

        /// <summary>
        /// 
        /// == Read/Write ==
        /// Lower Limit DAC. [0 .. 65535].
        /// </summary>
        [Category("Limit")]
        [Description("Lower Limit DAC. [0 .. 65535].")]
        public ushort LowerLimit
        {
            get
            {
                return GetValue(ValueId_LowerLimit).wordVal;
            }
            set
            {
                // This is the mirror of the UpperLimit checks, against the current upper limit
                // read from the hardware.
                if (Math.Abs(UpperLimit - value) < _minLimitDifference)
                {
                    throw new ArgumentException("Illegal limit value. Limits are too close to eachother");
                }
                else if (value > UpperLimit)
                {
                    throw new ArgumentException("Illegal limit value. Lower limit should be larger than upper limit.");
                }
 
                SetValue(ValueId_LowerLimit, new EmbValue(value));
            }
        }

        /// <param name="upper"></param>
        /// <param name="lower"></param>
        private void SetLimits(ushort upper, ushort lower)
        {
            // Validates the new pair against each other rather than against hardware state. This
            // allows both limits to move past their old values.
            if (Math.Abs(upper - lower) < _minLimitDifference)
            {
                throw new ArgumentException("Illegal limit values. Limits are too close to eachother");
            }
            else if (lower > upper)
            {
                throw new ArgumentException("Illegal limit values. Lower limit should be larger than upper limit.");
            }

            // The lower limit is written first. Nothing between the two writes rechecks the
            // limits.
            SetValue(ValueId_LowerLimit, new EmbValue(lower));
            SetValue(ValueId_UpperLimit, new EmbValue(upper));
        }

        /// <summary>
        /// 
        /// == Read/Write ==
        /// Lower Limit DAC value in Volts. [-5.00000 .. +4.99985].
        /// </summary>
        [Category("Limit")]
        [Description("Lower Limit DAC value in Volts. [-5.00000 .. +4.99985]")]
        public double UpperVoltage
        {
            get
            {
                return ScangenSettingsConv.CalcVoltageFromLimit(UpperLimit);
            }
            set
            {
                // The voltage is converted with CalcLimitFromVoltage. For example, 2.5 V gives
                // 49152.
                UpperLimit = ScangenSettingsConv.CalcLimitFromVoltage(value);
            }
        }

        /// <summary>
        /// 
        /// == Read/Write ==
        /// Lower Limit DAC value in Volts. [-5.00000 .. +4.99985].
        /// </summary>
        [Category("Limit")]
        [Description("Lower Limit DAC value in Volts. [-5.00000 .. +4.99985]")]
        public double LowerVoltage
        {
            get
            {
                return ScangenSettingsConv.CalcVoltageFromLimit(LowerLimit);
            }
            set
            {
                LowerLimit = ScangenSettingsConv.CalcLimitFromVoltage(value);
            }
        }

        /// <param name="upperVoltage"></param>
        /// <param name="lowerVoltage"></param>
        public void SetVoltages(double upperVoltage, double lowerVoltage)
        {
            // Sets both limits together, so moving a window past the old limits does not trip the
            // per-limit checks.
            SetLimits(ScangenSettingsConv.CalcLimitFromVoltage(upperVoltage), ScangenSettingsConv.CalcLimitFromVoltage(lowerVoltage));
        }

        #endregion // Values has/set/get


        #region Enumerations

        [TypeConverter(typeof(ScangenDirectionTypeConverter))]
        public enum ScangenDirection : byte
        {
            /// <summary>
            /// Down = 0
            /// </summary>
            Down = 0,
            /// <summary>
            /// Up = 1
            /// </summary>
            Up = 1
        }

        public enum ScangenDirectionForced : byte
        {
            /// <summary>
            /// Unchanged = 0
            /// </summary>
            Unchanged = 0,
            /// <summary>
            /// Down = 1
            /// </summary>
            Down = 1,
            /// <summary>
            /// Up = 2
            /// </summary>
            Up = 2,
            /// <summary>
            /// Reverse = 3
            /// </summary>
            Reverse = 3
        }

        public enum ScangenRange : byte
        {
            /// <summary>
            /// 100mV/s
            /// </summary>
            SR00_100mVps = 0x0,
            /// <summary>
            /// 1V/s
            /// </summary>
            SR01_1Vps = 0x1,
            /// <summary>
            /// 10V/s
            /// </summary>
            SR02_10Vps = 0x2,
            /// <summary>
            /// 100V/s
            /// </summary>
            SR03_100Vps = 0x3,
            /// <summary>
            /// 1kV/s
            /// </summary>
            SR04_1kVps = 0x4,
            /// <summary>
            /// 10kV/s
            /// </summary>
            SR05_10kVps = 0x5
        }

        #endregion // Enumerations

        #region internal conversion tools

        /// <returns></returns>
        protected virtual double ScanRangeToValue()
        {
            return ScanRangeToValue(ScanRange);
        }

        /// <param name="scanRange"></param>
        /// <returns></returns>
        public static double ScanRangeToValue(Scangen.ScangenRange scanRange)
        {
            // The values must stay in step with DetermineScanRange and with the enum.
            switch (scanRange)
            {
                case ScangenRange.SR00_100mVps:
                    return 0.100;
                case ScangenRange.SR01_1Vps:
                    return 1.000;
                case ScangenRange.SR02_10Vps:
                    return 10.00;
                case ScangenRange.SR03_100Vps:
                    return 100.0;
                case ScangenRange.SR04_1kVps:
                    return 1000.0;
                case ScangenRange.SR05_10kVps:
                    return 10000.0;
                default:
                    // Raw byte values outside 0..5 read from the hardware end up here.
                    throw new ApkException("Error in Scangen (unknown ScangenRange enumeration) ");
            }
        }

        /// <param name="slope"></param>
        /// <param name="scanRange"></param>
        /// <returns></returns>
        public virtual double CalcScanRateFromSlope(ushort slope, double scanRange)
        {
            return ScangenSettingsConv.CalcScanRateFromSlope(slope, scanRange);
        }

        /// <param name="scanRate"></param>
        /// <param name="scanRange"></param>
        /// <returns></returns>
        public virtual ushort CalcSlopeFromScanRate(double scanRate, double scanRange)
        {
            return ScangenSettingsConv.CalcSlopeFromScanRate(scanRate, scanRange);
        }

        #endregion // internal tools
    }

    #region Type Converter

    /// <summary>
    /// ScangenDirection Class
    /// </summary>
    public class ScangenDirectionTypeConverter : LanvaVan.Utils.EnumTypeConverter<Scangen.ScangenDirection>
    {
        protected override System.Collections.Generic.Dictionary<string, Scangen.ScangenDirection> GetDictionary()
        {
            System.Collections.Generic.Dictionary<string, Scangen.ScangenDirection> myDict = base.GetDictionary();

            myDict.Add(LanvaVan.Properties.Resource.Up, Scangen.ScangenDirection.Up);
            myDict.Add(LanvaVan.Properties.Resource.Down, Scangen.ScangenDirection.Down);
            return myDict;
        }

    }

    #endregion // TypeConverters

}
