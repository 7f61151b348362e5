/*
 * Drives the faster scan-generator module as a subclass of Scangen. It keeps the base register
 * access and the limit and rate logic, and adds ranges up to 1 MV/s, zero-crossing counters, a
 * termination mode and board trim calibration. Overridden virtuals route the inherited rate
 * properties through the eight-range table and a scaling where slope 65535 equals the full range.
 * Initialize applies the base defaults and then the module's own, and can load trim values from
 * the module EEPROM.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.Ats;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using System.Xml.Serialization;
using System.IO;
using LanvaVan.Utils;
using LanvaVan.Renteria;
using LanvaVan.Maths;


namespace LanvaVan.Renteria
{
    #region typeconverters
    /// <summary>
    /// ScangenTerminationMode Class
    /// </summary>
    public class ScangenTerminationModeTypeConverter : LanvaVan.Utils.EnumTypeConverter<Scangen250.TerminationMode>
    {
        /// <summary>
        /// Adds the localized names of both termination modes to the base dictionary.
        /// Dictionary.Add throws ArgumentException if either resource text equals a key already
        /// present.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<string, Scangen250.TerminationMode> GetDictionary()
        {
            System.Collections.Generic.Dictionary<string, Scangen250.TerminationMode> myDict = base.GetDictionary();

            myDict.Add(LanvaVan.Properties.Resource.LastVertex, Scangen250.TerminationMode.LastVertex);
            myDict.Add(LanvaVan.Properties.Resource.LastZeroCrossing, Scangen250.TerminationMode.LastZeroCrossing);
            return myDict;
        } 
    }
    #endregion // TypeConverters

    /// <summary>
    /// The inherited rate and range setters still do the work; the overrides below replace only the
    /// range table and the slope scaling they use.
    /// </summary>
    [DefaultProperty("Scan250")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Scangen250 : Scangen
    {
        #region private/protected/internal members

        // ValueIds
        private const int ValueId_ModuleType = 50; 
        /// <summary>
        /// These ids start at 50, clear of the base ids 0 to 20. Both sets go through the same
        /// inherited GetValue and SetValue, so an overlap would alias a base register.
        /// </summary>
        private const int ValueId_InitTrimDacs = 51;
        internal const int ValueId_TerminationMode = 52;
        internal const int ValueId_Program0Crossings = 53;
        private const int ValueId_Occurred0Crossings = 54;
        private const int ValueId_StatusLoading0Crossings = 55;
        private const int ValueId_StatusOutput0Crossings = 56;
        private const int ValueId_DeviceNr = 57;
        private const int ValueId_EnableScanRangeResistors = 58;

        private const int ValueId_ClockPulse = 59;
        private const int ValueId_ResetIntegrator = 60;

        /// <summary>
        /// ReadEEPromAndInitializeTrimdacs passes this to EEProm to select which module's EEPROM is
        /// read.
        /// </summary>
        private int _index;

        #endregion // private/internal/protected members

        #region constructors/destructors

        /// <param name="fcl"></param>
        public Scangen250(LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
            : this(0, fcl)
        {

        }

        /// <summary>
        /// Main constructor. 
        /// </summary>
        /// <param name="index">AtsSelectionData.Index of the Ats the module is loaded in.</param>
        /// <param name="fcl">the Apk function call layer</param>
        public Scangen250(int index, LanvaVan.Renteria.Apk.FunctionCallLayer fcl) : base(fcl)
        {
            // The base constructor has already created the embedded object, so registers can be
            // written here. The value 132 replaces the base 64, so the inherited limit setters now
            // reject limits fewer than 132 steps apart, for example lower 0 with upper 100.
            _index = index;
            _minLimitDifference = 132;
            SetValue(ValueId_ModuleType, new EmbValue(ModuleTypeScangen250));
 
        }

        #endregion // constructors/destructors

        #region properties

        /// <summary>
        /// Sets/gets the object to load/save the settings from/to.
        /// Typeconverters cannot handle Byte arrays.
        /// 
        /// So too much stuf to get the expandable event editor to parse.
        /// </summary>
        [Browsable(false)]
        public override ScangenBaseStoreObject DataSource
        {
            // Wraps this instance in a Scangen250StoreObject. The inherited Save serializes by
            // runtime type, so saved files carry the 250 fields.
            get
            {
                return new Scangen250StoreObject( this );
            }

            // Only a Scangen250StoreObject passes this cast; any other store object throws
            // InvalidCastException before RestoreSettings runs.
            set
            {
                ((Scangen250StoreObject)value).RestoreSettings(this);
            }
        }

        #endregion // properties

        #region persistance methods
        /// <summary>
        /// The base Load would hand the setter above a ScangenStoreObject. Here the XML is read as
        /// the type this class's Save writes.
        /// </summary>
        protected override void Load(Stream stream)
        {
            XmlSerializer myStreamReader = new XmlSerializer(typeof(Scangen250StoreObject));
            Object dataSource = myStreamReader.Deserialize(stream);
            DataSource = (Scangen250StoreObject)dataSource;
        }
        #endregion // persistance methods
 
        #region EmbObjectBase methods

        /// <summary>
        /// Initializes the Ats hardware part to default state.
        /// </summary>
        /// <exception cref="ApkException">
        /// Ws::Interface::ApkException
        /// </exception>
        public override void Initialize()
        {
            // The parameterless form always includes the EEPROM trim step; use Initialize(false)
            // to skip it.
            Initialize(true);
        }

        /// <summary>
        /// Initializes the Scan250 hardware part to default state.
        /// </summary>
        /// <param name="initTrimDacs"></param>
        public void Initialize(bool initTrimDacs)
        {
            // The base call runs on this instance, so its 9997.6 V/s rates already use the 250
            // table. That gives SR05_10kVps and slope 9997.6*65535/10000 = 65519.3, stored as
            // 65519.
            base.Initialize();

            // The base call left LowerLimit at 0, so the 132-step gap check passes.
            UpperLimit = ushort.MaxValue;
            // The rate setter picks the range from the larger of the two rates. Here 250000
            // against the old 9997.6 gives SR07_1MVps (1e6). The up slope becomes 250000*65535/1e6
            // = 16383.75, stored as 16384, and the down slope is rescaled to about 655 until the
            // next line sets it as well.
            UpScanRate = 250000;
            DownScanRate = 250000;

            // Any exception from the trim step is rethrown as ApkException with the original as
            // inner, after the register settings above have already been applied.
            if (initTrimDacs)
            {
                try
                {
                    ReadEEPromAndInitializeTrimdacs();
                }
                catch (Exception e)
                {
                    throw new ApkException("Initialization TrimDacs of Scangen250 failed.", e);
                }
            }
        }

        /// <summary>
        /// Writes this module's EEPROM calibration to the board: the trim DAC values first, then
        /// both channels of one digipot. The trim DAC, both digipot objects and the ATS are
        /// released in finally blocks even when a write throws.
        /// </summary>
        private void ReadEEPromAndInitializeTrimdacs()
        {
			EEProm atsModule = new EEProm(ATSModuleType.Scan250,Index,_fcl);
			atsModule.ReadFromEEProm(true);

			EEPromScangen250 myScan250 = new EEPromScangen250(atsModule.SpecificDataArray);

			// write trim dacs
			AtsSelectionData trimdacSelectionData = atsModule.AtsSelectionData.CreateAtsSelectionData(32);
			LanvaVan.Renteria.Ats.TrimDacDigiPot trimdac = new LanvaVan.Renteria.Ats.TrimDacAD8842();
			trimdac.AtsSelectionData = trimdacSelectionData;
            // The order of the two AddRange calls sets the order in which values are written: the
            // Trimdacs1_8 values, then the Trimdacs9_16 values.
            List<Byte> val = new List<byte>();
            val.AddRange(myScan250.Trimdacs1_8.Values);
            val.AddRange(myScan250.Trimdacs9_16.Values);
            try
            {
                trimdac.WriteValues(val);
            }
            finally
            {
                trimdac.Release();
            }

			// One ATS is shared by both digipot objects and is released only after both writes.
			IRWAts ats = atsModule.AtsSelectionData.CreateAtsSelectionData((int)ATSLocalDeviceSelect.Digipot_AD5262_Scan250).CreateAts();
            try
            {
                DigipotAD5262 digipot = new LanvaVan.Renteria.Ats.DigipotAD5262();
                // Index 0 receives Digipot1 and index 1 receives Digipot2.
                digipot.Index = 0;
                digipot.Ats = ats;
                try
                {
                    digipot.Value = myScan250.Digipot1;
                }
                finally
                {
                    digipot.Release();
                }

                digipot = new LanvaVan.Renteria.Ats.DigipotAD5262();
                digipot.Index = 1;
                digipot.Ats = ats;
                try
                {
                    digipot.Value = myScan250.Digipot2;
                }
                finally
                {
                    digipot.Release();
                }
            }
            finally
            {
                ats.Release();
            }

        }
        #endregion // EmbObjectBase methods

        #region public methods

        /// <summary>
        /// Set scan rate to a fixed value within a range.
        /// </summary>
        /// <param name="scanRate"></param>
        public override double SetScanRange(double scanRate)
        {
            // The inherited UpScanRate and DownScanRate setters call this override. The V/s figure
            // it returns, for example 1e6 for SR07_1MVps, becomes their slope divisor.
            ScanRange = DetermineScanRange250(scanRate);
            return ScanRangeToValue(ScanRange);
        }

        /// <summary>
        /// For scangens this is documented if arround 0.1, 1.0, 10, 100, 1000, 10.000 V/s
        /// (100mV/s, 1, 10, 100, 1k or 10k mV/s)
        /// 
        /// This function follows these rules at best
        /// (See scangen::DetermineScanRange)
        /// 
        /// </summary>
        /// <param name="scanRate"></param>
        public static ScangenRange250 DetermineScanRange250(double scanRate)
        {
            ScangenRange250 scanRange;
            // A rate in [10^k, 10^(k+1)) maps to the range 10^(k+1): 2500 V/s gives SR05_10kVps
            // (10000) and a slope of 16384. Every rate from 1e5 upward maps to 1 MV/s, so a rate
            // above that range gives a slope past 65535, and Convert.ToUInt16 throws
            // OverflowException. Anything below 0.1, including 0 and negative rates, falls to
            // SR00_100mVps.
            if (scanRate >= 100000)
            {
                scanRange = ScangenRange250.SR07_1MVps;
            }
            else if ((scanRate < 100000) && (scanRate >= 10000))
            {
                scanRange = ScangenRange250.SR06_100kVps;
            }
            else if ((scanRate < 10000) && (scanRate >= 1000))
            {
                scanRange = ScangenRange250.SR05_10kVps;
            }
            else if ((scanRate < 1000) && (scanRate >= 100))
            {
                scanRange = ScangenRange250.SR04_1kVps;
            }
            else if ((scanRate < 100) && (scanRate >= 10))
            {
                scanRange = ScangenRange250.SR03_100Vps;
            }
            else if ((scanRate < 10) && (scanRate >= 1))
            {
                scanRange = ScangenRange250.SR02_10Vps;
            }
            else if ((scanRate < 1) && (scanRate >= 0.1))
            {
                scanRange = ScangenRange250.SR01_1Vps;
            }
            else
            {
                scanRange = ScangenRange250.SR00_100mVps;
            }
            return scanRange;
        }

        /// <summary>
        /// See <see cref="Scangen.IsTerminationPossible"></see>
        /// </summary>
        /// <returns></returns>
        public override bool IsTerminationPossible()
        {
            // Returns false only in LastZeroCrossing mode when Maths.GetSign reports the same sign
            // for both limit voltages, for example +1 V and +3 V. Each call reads three registers.
            if ((ScanTerminationMode == TerminationMode.LastZeroCrossing) && (
                Maths.Maths.GetSign(UpperVoltage) == Maths.Maths.GetSign(LowerVoltage)))
            {
                return false;
            }
            return true;
        }

        public void GenerateClockPulse()
        {
            // Writes 0 to the clock-pulse register; ResetIntegrator does the same for its own
            // register, and neither reads anything back.
            SetValue(ValueId_ClockPulse, new EmbValue(0));
        }

        public void ResetIntegrator()
        {
            SetValue(ValueId_ResetIntegrator, new EmbValue(0));
        }

        #endregion // public methods

        #region values has/set/get

        /// <summary>
        /// Get the Index of the AtsSelectionData this ats module 
        /// was initialized with
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                // A change here affects only later trim loads; no register is rewritten.
                _index = value;
            }
        }

        /// <summary> 
        /// == Read/Write ==
        /// ScanRange. [100 mV/s .. 1 MV/s]
        /// 
        /// In V/s
        /// </summary>
        [Category("Control A")]
        [Description("ScanRange. [100 mV/s .. 1 MV/s]")]
        [DefaultValue(true)]
        public ScangenRange250 ScanRange
        {
            // This hides Scangen.ScanRange (it does not override it) and uses the same register.
            // Code holding this object as a Scangen sees the base enum, which has no names for 6
            // and 7.
            get
            {
                return (ScangenRange250)GetValue(ValueId_ScanRange).byteVal;
            }

            set
            {
                SetValue(ValueId_ScanRange, new EmbValue((byte)value));
            }
        }

        /// <summary>
        /// 
        /// == Read/Write ==
        /// Termination mode. [LastZeroCrossing, LastVertex].
        /// </summary>
        [Category("Control B")]
        [Description("Termination mode. [LastZeroCrossing, LastVertex]")]
        [DefaultValue(true)]
        public TerminationMode ScanTerminationMode
        {
            get
            {
                // A raw byte other than 0 or 1 is returned as an unnamed TerminationMode without
                // error.
                return (TerminationMode)GetValue(ValueId_TerminationMode).byteVal;
            }
            set
            {
                SetValue(ValueId_TerminationMode, new EmbValue((byte) value));
            }
        }

        /// <summary>
        /// 
        /// == Read ==
        /// Nr of zero crossings remaining for current scan. [0 .. 65535].
        /// </summary>
        [Category("Counters")]
        [DefaultValue(true)]
        [Description("Number of zero crossings remaining for current scan. [0 .. 65535]")]
        public ushort NrZeroCrossingsRemaining
        {
            get
            {
                return GetValue(ValueId_Occurred0Crossings).wordVal;
            }
        }

        /// <summary>
        /// 
        /// == Read/Write ==
        /// Nr of zero crossings to program counter with. [1 .. 65535].
        /// </summary>
        [Category("Counters")]
        [DefaultValue(true)]
        [Description("Number of zero crossings to program counter with. [0 .. 65535]")]
        public ushort NrZeroCrossingsLoad
        {
            get
            {
                return GetValue(ValueId_Program0Crossings).wordVal;
            }
            set
            {
                if ( value > ushort.MaxValue )
                throw new ApkException("Not a valid value for NrZeroCrossingsLoad. Allowed: [1..65535]");
            
                // Scangen250SettingsConv.CalculatePropertyBag puts the stop count into the
                // matching bag field only for LastZeroCrossing, and 0 for LastVertex.
                SetValue(ValueId_Program0Crossings, new EmbValue(value));
            }
        }

        
        /// <summary>
        /// 
        /// == Read ==
        /// Is the number of zero crossings busy loading and remaining number not ready for
        /// counting/reading.
        /// </summary>
        [Category("Counter status")]
        [DefaultValue(true)]
        [Description("Is the number of zero crossings busy loading and remaining number not ready for counting/reading.")]
        public bool StatusLoadingNrZeroCrossings
        {
            get
            {
                return GetValue(ValueId_StatusLoading0Crossings).boolVal;
            }
        }

        /// <summary>
        /// 
        /// == Read ==
        /// Counting zero crossings has stopped.
        /// </summary>
        [Category("Counter status")]
        [DefaultValue(true)]
        [Description("Counting number of zero crossings has stopped.")]
        public bool StatusOutputNrZeroCrossings
        {
            get
            {
                return GetValue(ValueId_StatusOutput0Crossings).boolVal;
            }
        }

        /// <summary>
        /// 
        /// == Read/Write ==
        /// EnableScanRangeResistors. Default to True.
        /// 
        /// </summary>
        [Category("Extra")]
        [DefaultValue(true)]
        [Description("For adjustment the Scan range resistors can be disabled.")]
        public bool EnableScanRangeResistors
        {
            get
            {
                return GetValue(ValueId_EnableScanRangeResistors).boolVal;
            }
            set
            {
                SetValue(ValueId_EnableScanRangeResistors, new EmbValue(value));
            }
        }
        #endregion // values has/set/get

        #region internal conversion tools
        /// <returns></returns>
        protected override double ScanRangeToValue()
        {
            // This override makes the inherited rate getters read the range as ScangenRange250.
            // Otherwise the base version would cast the same byte to ScangenRange and throw
            // ApkException for values 6 and 7.
            return ScanRangeToValue(ScanRange);
        }

        /// <param name="scanRange"></param>
        /// <returns></returns>
        public static double ScanRangeToValue(ScangenRange250 scanRange)
        {
            // One decade per step, from 0.1 to 1e6 V/s. Any other byte throws ApkException.
            switch (scanRange)
            {
                case ScangenRange250.SR00_100mVps:
                    return 0.100;
                case ScangenRange250.SR01_1Vps:
                    return 1.000;
                case ScangenRange250.SR02_10Vps:
                    return 10.00;
                case ScangenRange250.SR03_100Vps:
                    return 100.0;
                case ScangenRange250.SR04_1kVps:
                    return 1000.0;
                case ScangenRange250.SR05_10kVps:
                    return 10000.0;
                case ScangenRange250.SR06_100kVps:
                    return 100000.0;
                case ScangenRange250.SR07_1MVps:
                    return 1e6;
                   
                default:
                    throw new ApkException("Error in Scangen250 (unknown ScangenRange250 enumeration) "); 
            }
        } 

        /// <param name="slope"></param>
        /// <param name="scanRange"></param>
        /// <returns></returns>
        public override double CalcScanRateFromSlope(ushort slope, double scanRange)
        {
            // In the 250 scaling, slope 65535 gives exactly the range, not 65535/65536 of it as in
            // ScangenSettingsConv.
            return Scangen250SettingsConv.CalcScanRateFromSlope(slope, scanRange);
        }

        /// <param name="scanRate"></param>
        /// <param name="scanRange"></param>
        /// <returns></returns>
        public override ushort CalcSlopeFromScanRate(double scanRate, double scanRange)
        {
            return Scangen250SettingsConv.CalcSlopeFromScanRate(scanRate, scanRange);
        }
        #endregion // internal tools

        #region Enumerations

        /// <summary>
        /// Possible ScangenRange values for Scangen250
        /// </summary>
        public enum ScangenRange250 : byte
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
            SR05_10kVps = 0x5,
            /// <summary>
            /// 100kV/s
            /// </summary>
            SR06_100kVps = 0x6,
            /// <summary>
            /// 1MV/s
            /// </summary>
            SR07_1MVps = 0x7
        }

        public enum TerminationMode : byte
        {
            /// <summary>
            /// LastZeroCrossing
            /// </summary>
            LastZeroCrossing = 0x0,
            /// <summary>
            /// LastVertex
            /// </summary>
            LastVertex = 0x1
        }

        #endregion // Enumerations
    }

    /// <summary>
    /// Same bag calculation as the base, with two differences: the range comes from
    /// DetermineScanRange250 and slopes scale by 65535. Limits still use the inherited 65536-step
    /// voltage conversion.
    /// </summary>
    [Serializable]
    public class Scangen250SettingsConv : ScangenSettingsConv
    {
        /// <param name="propertyBag"></param>
        /// <param name="startValue"></param>
        /// <param name="upperVertex"></param>
        /// <param name="lowerVertex"></param>
        /// <param name="initialDirection"></param>
        /// <param name="scanRate"></param>
        /// <param name="terminationMode"></param>
        /// <param name="nrOfStopCrossings"></param>
        public override void CalculatePropertyBag(ref HScangenSettings propertyBag, double startValue, double upperVertex, double lowerVertex, Scangen.ScangenDirection initialDirection, double scanRate, Scangen250.TerminationMode terminationMode, ushort nrOfStopCrossings)
        {
            // The bag must be an HScangen250Settings. Otherwise 'as' yields null, and the
            // ScanRange250 write throws NullReferenceException after the limit and direction
            // fields have already changed.
            HScangen250Settings propertyBag250 = propertyBag as HScangen250Settings;

            // Limits are relative to startValue. Upper 1.0 V with start 0.5 V gives 0.5 V, so
            // (5.5/10)*65536 = 36044.8, stored as 36045.
            propertyBag.UpperLimit = CalcLimitFromVoltage(upperVertex - startValue);
            propertyBag.LowerLimit = CalcLimitFromVoltage(lowerVertex - startValue);
            propertyBag.InitialDirection = (initialDirection == Scangen.ScangenDirection.Up);

            propertyBag250.ScanRange250 = Scangen250.DetermineScanRange250(scanRate);

            // Unqualified, this binds to the static declared in this class, not the base one. Both
            // directions get the same slope.
            ushort slopeValue = CalcSlopeFromScanRate(scanRate, Scangen250.ScanRangeToValue(propertyBag250.ScanRange250));
            propertyBag.SlopeUp = slopeValue;
            propertyBag.SlopeDown = slopeValue;

            propertyBag250.TerminationMode = terminationMode;

            // One counter gets the stop count and the other is set to 0, so a reused bag keeps no
            // stale count for the unused mode.
            if (terminationMode == Scangen250.TerminationMode.LastVertex)
            {
                propertyBag.NrVerticesLoad = nrOfStopCrossings;
                propertyBag250.NrZeroCrossingsLoad = 0;

            }
            else
            {
                propertyBag250.NrZeroCrossingsLoad = nrOfStopCrossings;
                propertyBag.NrVerticesLoad = 0;
            }
        }

        /// <param name="slope"></param>
        /// <param name="scanRange"></param>
        /// <returns></returns>
        public static double CalcScanRateFromSlope(ushort slope, double scanRange)
        {
            // For example, slope 16384 at range 1e6 gives about 250003.8 before
            // Round.RoundSignificant with 5.
            return (Round.RoundSignificant(((double)slope / ushort.MaxValue) * scanRange, 5));
        }

        /// <param name="scanRate"></param>
        /// <param name="scanRange"></param>
        /// <returns></returns>
        public static ushort CalcSlopeFromScanRate(double scanRate, double scanRange)
        {
            // Convert.ToUInt16 rounds to nearest, with ties to even. It throws OverflowException
            // when the rate exceeds the range beyond rounding, or is negative.
            return (Convert.ToUInt16((scanRate * ushort.MaxValue) / scanRange));
        }
    }
}
