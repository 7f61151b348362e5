/*
 * Drives a frequency response unit that lives as an embedded object, addressed by numeric ids.
 * Most settings are read from or written to the unit on each access through the base class's
 * GetValue, SetValue and CallFunction. Signal-table uploads, offset DACs, overload sampling and
 * the divider pairs go through a FraInterface instead, using the handle made in the constructor.
 * Initialize loads a 32768-sample DSG table, creates the divider, VCO, conversion-speed and filter
 * settings objects, and hooks each one's change and reload events to write-then-read-back
 * handlers. WaveShape reloads the table while keeping the DSG settings, raw data is read through
 * host buffers bound to embedded buffers for one call, and static helpers convert gains, offset
 * voltages and DSG divider settings to numbers.
 */
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;
using LanvaVan.Maths.Generators;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Frequency response unit
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DefaultProperty("Fra2 Settings")]
    public class Fra2 : EmbObjectBase
    {
        #region IO commands From IfMain.cpp

        /// <summary>
        /// Command ids sent through _fraIntf together with _handle, apart from the InternalMethod
        /// ids that go through the base class. Each Get/Set pair carries two values at once, for
        /// example both offset DACs or both memory clock dividers. The three signal-table ids
        /// bracket an upload: one setup, any number of array chunks, then one close.
        /// </summary>
        private enum IoId : short
        {
            ID_GetAdcOverloadSample = 5,
            ID_GetMemclkDivs = 6,
            ID_SetMemclkDivs = 7,
            ID_GetAdcOverload = 8,
            ID_GetDsgStepDiv = 9,
            ID_SetDsgStepDiv = 10,
            ID_SetLowFreqFilter = 11,
            ID_GetOffsetsDac = 13,
            ID_SetOffsetsDac = 14,
            ID_GetLowFreqFilter = 15,
            ID_LoadSignalTableSetup = 16,
            ID_LoadSignalTableArray = 17,
            ID_LoadSignalTableClose = 18,
            ID_SetAdcConvSpeed = 19,
            ID_GetAdcConvSpeed = 20,
        };

        /// <summary>
        /// Ids passed as short to the base class's GetValue, SetValue and CallFunction. The
        /// numbering is not contiguous, and ValueId uses 27, 29, 50 and 51, which this enum skips,
        /// while repeating 1 and 2 for DsgRun and DsgOut, so both enums feed the same id parameter.
        /// </summary>
        private enum InternalMethod : int
        {
            Initialize = 0,
            DsgRun = 1,
            DsgOut = 2,
            InputSelection = 3,
            HighFreqPath = 4,
            OffsetDacSelection = 5,
            IsVcoLocked = 6,
            DumpSettings = 7,
            IsAdcOverloadChannel1 = 8,
            IsAdcOverloadChannel2 = 9,
            IsMeasuringBusy = 10,
            StartMeasurement = 11,
            StopMeasurement = 12,
            ResetAdcOverload = 13,
            GainChannel1 = 14,
            GainChannel2 = 15,
            PllVarDivider = 16,
            DsgDiv32 = 17,
            DsgSigAttenuator = 18,
            IsPresent = 19,
            ClearAdcRamStart = 20,
            ClearAdcRamEnd = 21,
            NrOfPeriods = 22,
            PointsPerPeriod = 23,
            AddsPerPoint = 24,
            FiftyHzSelection = 25,
            PrepareMeasurement = 28,
            GetSetIntegrationTime = 52,
            GetSetMinIntegrationCycles = 53,
            SetReadRawdata = 54,
            SetStartAcquisition = 55,
            GetNrOfSinusPerFrequencyCycle = 56,
            SetFilterFrequency = 57,
            GetFunctionPointerGetValue = 200,
            GetFunctionPointerSetValue = 201,
        }
        #endregion

        #region constants

        /// <summary>
        /// IoId_Create and IoId_Release make and free the embedded object. InitCounters also sends
        /// IoId_Create as a plain function call, the same number as InternalMethod.Initialize.
        /// </summary>
        private const short IoId_Create = 0;
        private const short IoId_Release = 1;
        private const short IoId_GetValue = 2;
        private const short IoId_SetValue = 3;

        /// <summary>
        /// Limit on AddsPerPoint × NrOfPeriods, which both setters check against the other value
        /// read from the unit. For example, 16 × 256 = 4096 passes and 16 × 257 = 4112 throws.
        /// </summary>
        const short MAX_CONV_PER_POINT = 4096;
        const short MIN_ADDS_PER_POINT = 1;

        const short MIN_NR_OF_PERIODS = 1;
        const short MAX_POINTS_PER_PERIOD = 4096;

        /// <summary>
        /// The offset DAC code range, 4096 codes. InitAnalog uses the centre (0 + 4095 + 1) / 2 =
        /// 2048, which ConvertOffsetDacToVoltage maps to 0 V with the default -5..+5 V range.
        /// </summary>
        const short MIN_MDAC = 0;
        const short MAX_MDAC = 4095;

        #endregion

        #region Enums

        /// <summary>
        /// Public ids used by the Dsg, Frequency and Amplitude properties, in the same id space as
        /// InternalMethod.
        /// </summary>
        public enum ValueId
        {
            DsgRun = 1,
            DsgOut = 2,
            Dsg = 29,
            DsgSettings = 27,
            Frequency = 50,
            Amplitude = 51,
        }

        /// <summary>
        /// InputSelection for the FRA2.
        /// </summary>
        public enum InputSelection : byte
        {
            /// <summary>
            /// Byte codes written by InputSelectionFra2. Among the four normal modes, bit 1 picks
            /// external and bit 0 picks DC, so External_DC is 2 + 1 = 3; Coupling and
            /// InputSelectionEx switch between these partners. Internal_DSG and Ground fall outside
            /// that pattern, and InputSelectionEx's getter throws for them.
            /// </summary>
            Internal_AC = 0,
            Internal_DC = 1,
            External_AC = 2,
            External_DC = 3,
            Internal_DSG = 6,
            Ground = 7
        }

        /// <summary>
        /// Gain setting for the FRA2.
        /// </summary>
        public enum Gain : byte
        {
            /// <summary>
            /// Device codes, not gain factors. Codes 0..7 run from 256 down to 2, then come 10, 11
            /// and 15. FraGain2GainValue and ValueToFraGain convert between a code and its numeric
            /// gain, for example code 10 and gain 1.
            /// </summary>
            Gain_256 = 0,
            Gain_128 = 1,
            Gain_64 = 2,
            Gain_32 = 3,
            Gain_16 = 4,
            Gain_8 = 5,
            Gain_4 = 6,
            Gain_2 = 7,
            Gain_1 = 10,
            Gain_half = 11,
            Gain_0 = 15,
        };

        /// <summary>
        /// DSG signal wave type.
        /// </summary>
        [TypeConverter(typeof(WaveTypeTypeConverter))]
        public enum WaveType : short
        {
            /// <summary>
            /// Sine.
            /// </summary>
            Sine = 0,
            /// <summary>
            /// Multi Sine5.
            /// </summary>
            MultiSine5 = 1,
            /// <summary>
            /// Multi Sine10.
            /// </summary>
            MultiSine10 = 2,
            /// <summary>
            /// Multi Sine15.
            /// </summary>
            MultiSine15 = 3,
            /// <summary>
            /// Custom multiSine, with freqs from 0 to 19 odd harmonics.
            /// </summary>
            CustomMultiSine = 4,
            /// <summary>
            /// Zero signal.
            /// </summary>
            ZeroSignal = 5,
            /// <summary>
            /// MaxDC.
            /// </summary>
            MaxDC = 6,
            /// <summary>
            /// MinDC.
            /// </summary>
            MinDC = 7,
            /// <summary>
            /// Triangle.
            /// </summary>
            Triangle = 8,
            /// <summary>
            /// Square.
            /// </summary>
            Square = 9,
            /// <summary>
            /// Sawtooth descend.
            /// </summary>
            SawtoothDescend = 10,
            /// <summary>
            /// Sawtooth ascend.
            /// </summary>
            SawtoothAscend = 11,
            /// <summary>
            /// House.
            /// </summary>
            House = 12,
            /// <summary>
            /// UserDefined.
            /// </summary>
            [Obsolete("Dont use", true)]
            UserDefined = 13
        };

        /// <summary>
        /// Adding one of these codes to an Input_Coupling code gives the matching InputSelection
        /// code, for example External (2) + DcCoupled (1) = External_DC (3). NotNormalMode (0xFF)
        /// lies outside that sum.
        /// </summary>
        public enum Input_InternExtern : byte
        {
            Internal = 0x00,
            External = 0x02,
            NotNormalMode = 0xFF
        }

        /// <summary>
        /// The bit-0 half of that sum: AC is 0 and DC is 1.
        /// </summary>
        public enum Input_Coupling : byte
        {
            AcCoupled = 0x00,
            DcCoupled = 0x01,
            NotNormalMode = 0xFF
        }

        /// <summary>
        /// Internal_DSG and Ground share codes 6 and 7 with InputSelection; Normal (0) stands for
        /// the four sum-coded modes.
        /// </summary>
        public enum Input_Mode : byte
        {
            Normal = 0x00,
            Internal_DSG = 0x06,
            Ground = 0x07
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Channel for every IoId command and signal-table chunk. It is created in the constructor
        /// and disposed and nulled in ReleaseEmbeddedObjects, so an IoId call after release
        /// dereferences null.
        /// </summary>
        private FraInterface _fraIntf;

        /// <summary>
        /// DSG wave type.
        /// </summary>
        private WaveType _dsgWaveType;

        /// <summary>
        /// Settings objects held only through their property setters, which attach the handlers in
        /// the Delegates region. They stay null until Initialize or a direct property assignment
        /// sets them: InitDsg sets the VCO, step/div and memory clock objects, InitAnalog the
        /// filter, and InitAdc the conversion speed.
        /// </summary>
        private FraLowFreqFilter _fraLowFreqFilter;
        private FraVco _fraVco;
        private FraConvSpeed _fraConvSpeed;
        private FraStepDiv _fraStepDiv;
        private FraMemclkDivs _fraMemclkDivs;

        /// <summary>
        /// DSG wave count.
        /// </summary>
        private short _dsgWaveCount = 1;

        /// <summary>
        /// Voltage range, in volts, that the offset conversions stretch over 4096 DAC codes; only
        /// the internal setters of DCOffset_Minimum and DCOffset_Maximum change it.
        /// </summary>
        private double _dcOffsetMinimum = -5;
        private double _dcOffsetMaximum = 5;


        #region Object initialization

        /// <summary>
        /// Set only as the last step of Initialize, so it stays false if any earlier step throws;
        /// InitializeMinimal never sets it.
        /// </summary>
        private bool _initialized;

        #endregion

        #endregion

        #region constructors

        /// <summary>
        /// FRA 2 constructor
        /// </summary>
        /// <param name="fcl">FunctionCallLayer</param>
        public Fra2(FunctionCallLayer fcl) :
            base(fcl)
        {
            InitializeIndices(FGH.GroupId.FRA2, 3, 2);

            // The interface exists before the embedded object is created, so it is already
            // allocated even if creation fails. A failure is rethrown as ApkException carrying the
            // original exception.
            _fraIntf = new FraInterface(fcl);
            try
            {
                // _handle is the value every _fraIntf call passes to address this unit.
                _handle = CreateEmbeddedObject(IoId_Create);
            }
            catch (Exception e)
            {
                throw new ApkException("Error in Fra2 (interface not created) {0}", e);
            }
        }

        #endregion constructors

        protected override void ReleaseEmbeddedObjects()
        {
            // Disposes the interface before releasing the embedded object. Nulling the field makes
            // a second call skip Dispose but still send the release id.
            if (_fraIntf != null)
            {
                _fraIntf.Dispose();
            }
            _fraIntf = null;
            ReleaseEmbeddedObject(IoId_Release);
        }

        #region Public Methods

        // private methods for DSG signal table used by Initialize
        private void SetDefaultUserDefinedSignal()
        {
            // Builds a three-segment default over one 2π cycle: 0 to 2π/3 held at -1, 2π/3 to 4π/3
            // held at +1, and 4π/3 to 2π going from +1 to -1. The result goes to
            // _userSignalLevelList, which is reachable only through the obsolete
            // UserSignalLevelList property.
            UserSignalLevel[] ulList = new UserSignalLevel[3];
            for (int i = 0; i < 3; i++)
            {
                ulList[i] = new UserSignalLevel();
            }

            ulList[0].StartPhase = 0;
            ulList[1].StartPhase = 2 * Math.PI / 3;
            ulList[2].StartPhase = 4 * Math.PI / 3;

            ulList[0].EndPhase = 2 * Math.PI / 3;
            ulList[1].EndPhase = 4 * Math.PI / 3;
            ulList[2].EndPhase = 6 * Math.PI / 3;

            ulList[0].StartLevelValue = -1;
            ulList[0].EndLevelValue = -1;

            ulList[1].StartLevelValue = +1;
            ulList[1].EndLevelValue = +1;

            ulList[2].StartLevelValue = +1;
            ulList[2].EndLevelValue = -1;

            _userSignalLevelList = ulList;
        }

        /// <summary>
        /// Initializes the FRA using this settings collection
        /// </summary>
        public void Initialize()
        {
            // Runs the sequence: counters first, then the DSG (table load, run and output off, new
            // divider objects), then the analogue front end, then ADC setup ending in ClearRam.
            // Any exception propagates and leaves IsInitialized false. The frequency is written
            // after the table and dividers are in place.
            InitCounters();
            InitDsg();
            InitAnalog();
            InitAdc();

            SetDefaultUserDefinedSignal();

            // by default, set the FRA to lowest frequency;
            Frequency = 1E-06;

            _initialized = true;
        }

        /// <summary>
        /// Initializes the FRA using this settings collection
        /// </summary>
        internal void InitializeMinimal()
        {
            // Best-effort reset in which each step has its own empty catch, so a failing step is
            // swallowed and the next still runs. It stops the DSG and resets the analogue side. It
            // does not load a signal table, does not create the VCO, divider or conversion-speed
            // objects, and does not set IsInitialized.
            try
            {
                InitCounters();
            }
            catch
            {
            }

            try
            {
                DsgRun = false;
            }
            catch
            {
            }

            try
            {
                DsgOut = false;
            }
            catch
            {
            }
            
            try
            {
                InitAnalog();
            }
            catch
            {
            }
        }

        private void InitCounters()
        {
            // Sends id 0 as a function call with no payload; both Initialize and InitializeMinimal
            // start here.
            CallFunction(IoId_Create);
        }

        private void InitDsg()
        {
            // write the signaltable
            LoadSignalTable(_dsgWaveType, _dsgWaveCount);

            // LoadSignalTable ends by setting DsgRun to true, so these two writes leave the
            // generator stopped and its output off. The three new settings objects go through
            // their setters, which attach handlers and call SetEmbeddedValues; their starting
            // values come from their own constructors.
            DsgRun = false;
            DsgOut = false;
            Vco = new FraVco();
            StepDiv = new FraStepDiv();
            MemclkDivs = new FraMemclkDivs();
        }

        private void InitAdc()
        {
            // FraConvSpeed receives this unit and the values 4 and 10 as given; the setter
            // attaches its handlers.
            ConversionSpeed = new FraConvSpeed(this, 4, 10);
            // With AddsPerPoint and NrOfPeriods both at 1, the product check becomes 1 × 1, far
            // under MAX_CONV_PER_POINT. PointsPerPeriod takes no part in that check.
            AddsPerPoint = MIN_ADDS_PER_POINT;
            PointsPerPeriod = MAX_POINTS_PER_PERIOD;
            NrOfPeriods = MIN_NR_OF_PERIODS;

            // Waits for up to 100 one-millisecond sleeps. If the unit stays busy, it throws
            // TimeoutException, which makes Initialize fail.
            ClearRam();
        }

        private void InitAnalog()
        {
            // The InputSelectionEx setter keeps the present AC/DC coupling and Coupling then
            // forces AC, so the unit ends on Internal_AC. From Ground or Internal_DSG the Coupling
            // getter reports DC, so the path is Internal_DC first, then Internal_AC.
            InputSelectionEx = LanvaVan.Renteria.InputSelection.Internal;
            this.Coupling = InputCoupling.AC_Coupled;
            GainChannel1 = Gain.Gain_1;
            GainChannel2 = Gain.Gain_1;

            LowFreqFilter = new FraLowFreqFilter();

            // (0 + 4095 + 1) / 2 = 2048 in integer arithmetic, which is 0 V with the default
            // -5..+5 V range.
            const short mdac = (MIN_MDAC + MAX_MDAC + 1) / 2;

            // middle of linear range
            SetOffsetDacs(mdac, mdac);

            // Clears any overload flag left over, so the IsAdcOverloadChannel properties start
            // clean.
            AdcResetOverload();
            FiftyHzFilter = false;
            HighFreqPath = true;
        }
        #endregion

        #region Public methods and properties

        /// <summary>
        /// Clears the ADC RAM.
        /// </summary>
        public void ClearRam()
        {
            ClearRam(100);
        }

        /// <summary>
        /// Clears the ADC RAM.
        /// </summary>
        public void ClearRam(int timeOut)
        {
            // The end command is sent even when the wait runs out, and only then is the timeout
            // thrown. The post-decrement leaves timeOut at -1 exactly when the counter ran out
            // while the unit was busy. With 100 and a unit busy throughout, there are 100 sleeps,
            // then the test 0 > 0 fails and timeOut becomes -1. If the unit goes idle earlier,
            // IsMeasuringBusy cuts the test short and timeOut stays at zero or above.
            CallFunction((short)InternalMethod.ClearAdcRamStart);

            while (IsMeasuringBusy && timeOut-- > 0)
            {
                Thread.Sleep(1);
            }

            CallFunction((short)InternalMethod.ClearAdcRamEnd);

            if (timeOut == -1)
            {
                throw new System.TimeoutException("Fra2.ClearRam, timeout");
            }
        }

        /// <summary>
        /// function to start measurement
        /// </summary>
        public void PrepareMeasurement()
        {
            // A single id with no payload, like the other measurement commands below.
            CallFunction((short)InternalMethod.PrepareMeasurement);
        }

        /// <summary>
        /// Dumps the driver settings.
        /// </summary>
        public void DumpDriverSettings()
        {
            CallFunction((short)InternalMethod.DumpSettings);
        }

        public void StartMeasurement()
        {
            CallFunction((short)InternalMethod.StartMeasurement);
        }

        /// <summary>
        /// Sends the same StopMeasurement id as MeasurementFinished; the two methods differ only in
        /// name.
        /// </summary>
        public void InterruptMeasurement()
        {
            CallFunction((short)InternalMethod.StopMeasurement);
        }

        public void MeasurementFinished()
        {
            CallFunction((short)InternalMethod.StopMeasurement);
        }

        /// <summary>
        /// Resets the ADC overload.
        /// </summary>
        public void AdcResetOverload()
        {
            CallFunction((short)InternalMethod.ResetAdcOverload);
        }

        /// <summary>
        /// Reloads the signal table without losing the DSG setup. LoadSignalTable leaves DsgRun
        /// true, so run, output, attenuator, divide-by-32 and the step/div and memory clock pairs
        /// are read first and written back afterwards. It dereferences _fraStepDiv and
        /// _fraMemclkDivs, so StepDiv and MemclkDivs must already be assigned, as InitDsg does. The
        /// pairs are restored through new objects and the setters, which also rewires the handlers.
        /// </summary>
        private short SetSignalType(WaveType waveShape, short waveCount)
        {
            // save some DSG stuff
            bool dsgRun = DsgRun;
            bool dsgOut = DsgOut;
            int dsgSigAtt = DsgSigAttenuator;
            bool dsgDiv32 = DsgDiv32;
            short stepDiv = _fraStepDiv.Div;
            short stepStep = _fraStepDiv.Step;
            int memclkDiv1 = _fraMemclkDivs.Div1;
            int memclkDiv2 = _fraMemclkDivs.Div2;

            // make a new signal list
            short nrOfWaves = LoadSignalTable(waveShape, waveCount);

            // restore DSG settings
            DsgRun = dsgRun;
            DsgOut = dsgOut;
            DsgSigAttenuator = dsgSigAtt;
            DsgDiv32 = dsgDiv32;
            StepDiv = new FraStepDiv(stepStep, stepDiv);
            MemclkDivs = new FraMemclkDivs(memclkDiv1, memclkDiv2);
            return nrOfWaves;
        }

        /// <summary>
        /// Maps -1..+1 onto an inverted 16-bit code: +1 gives 0x0000, 0 gives 0x7FFF and -1 gives
        /// 0xFFFF. For example, -0.5 gives 65535 - 16383.5, which the cast truncates to 49151. This
        /// matches the MaxDC (0x0000) and MinDC (0xFFFF) fills in LoadSignalTable. Inputs outside
        /// -1..+1 are not clamped and fall outside the ushort range.
        /// </summary>
        private ushort ConvertToSignalTableValue(double dSigVal)
        {
            ushort uSigVal;
            if (dSigVal >= 0)
            {
                uSigVal = (ushort)(0xFFFF - (dSigVal * 32767 + 32768));
            }
            else
            {
                uSigVal = (ushort)(0xFFFF - ((dSigVal + 1) * 32767));
            }
            return uSigVal;
        }

        /// <summary>
        /// Loads the DSG sigal table.
        /// </summary>
        /// <param name="waveShape">Shape of the wave.</param>
        /// <param name="nrOfWaves">The nr of waves.</param>
        private short LoadSignalTable(WaveType waveShape, short nrOfWaves)
        {
            // Builds a 32768-sample table and sends it as 16 chunks of 2048, reusing one buffer
            // between the setup and close commands. An nrOfWaves below 1 throws before setup is
            // sent. Sine, triangle, square, both sawtooths and house repeat their shape nrOfWaves
            // times across the table, while the multisine, zero and DC fills ignore it. A shape
            // with no case sends setup and close with no chunks between them. nrOfWaves is
            // returned unchanged.
            double dSigVal = 0;
            ushort[] uSigVals = new ushort[2048];

            if (nrOfWaves < 1)
                throw new ArgumentException("Fra2.LoadSignalTable, nrOfWaves < 1");

            _fraIntf.CallFunction(_handle, (short)IoId.ID_LoadSignalTableSetup);

            switch (waveShape)
            {
                case WaveType.Sine:
                    // With one wave, sample 8192 is a quarter period: sin(π/2) = 1, stored as
                    // 0x0000. With two waves, the same sample is half a period and lands at the
                    // centre code. Each chunk is sent before the buffer is overwritten for the
                    // next one.
                    for (int i = 0; i < 32768; i += 2048)
                    {
                        // Put chunk of 2048 samples in the array

                        for (short j = 0; j < 2048; j++)
                        {
                            // Formule : dSigVal = Sin(2*PI*SampleSumber * NrOfWaves / 32768)

                            dSigVal = Math.Sin(2 * Math.PI * (i + j) * nrOfWaves / 32768.0);

                            uSigVals[j] = ConvertToSignalTableValue(dSigVal);
                        }
                        // Send the chunk to the FRA in Embedded object
                        _fraIntf.SetValueList(_handle, (short)IoId.ID_LoadSignalTableArray, 2048, uSigVals);
                    }
                    break;

                case WaveType.MultiSine5:
                case WaveType.MultiSine10:
                case WaveType.MultiSine15:
                case WaveType.CustomMultiSine:

                    // The generator's array is indexed 0..32767 here, one value per table entry,
                    // so it must hold at least that many samples. The four multisine shapes make
                    // the same call except for the signal type, and nrOfWaves plays no part.
                    // Values are converted the same way as the sine.
                    double[] multiSine;

                    if (waveShape == WaveType.MultiSine5)
                    {
                        multiSine = SignalGenerator.GetSignalArray(32768, 32768.0, 1.0, 0, -1, 1, SignalGenerator.SignalType.MultiSine5);
                    }
                    else if (waveShape == WaveType.MultiSine10)
                    {
                        multiSine = SignalGenerator.GetSignalArray(32768, 32768.0, 1.0, 0, -1, 1, SignalGenerator.SignalType.MultiSine10);
                    }
                    else if (waveShape == WaveType.MultiSine15)
                    {
                        multiSine = SignalGenerator.GetSignalArray(32768, 32768.0, 1.0, 0, -1, 1, SignalGenerator.SignalType.MultiSine15);
                    }
                    else
                    {
                        multiSine = SignalGenerator.GetSignalArray(32768, 32768.0, 1.0, 0, -1, 1, SignalGenerator.SignalType.CustomMultiSine);
                    }

                    for (int i = 0; i < 32768; i += 2048)
                    {
                        for (short j = 0; j < 2048; j++)
                        {
                            uSigVals[j] = ConvertToSignalTableValue(multiSine[i + j]);
                        }
                        _fraIntf.SetValueList(_handle, (short)IoId.ID_LoadSignalTableArray, 2048, uSigVals);
                    }
                    break;

                case WaveType.ZeroSignal:
                    for (int i = 0; i < 32768; i += 2048)
                    {
                        for (short j = 0; j < 2048; j++)
                        {
                            // 0x8000 is the centre code, one step from the 0x7FFF that a converted
                            // 0.0 gives.
                            uSigVals[j] = 0x8000;
                        }
                        _fraIntf.SetValueList(_handle, (short)IoId.ID_LoadSignalTableArray, 2048, uSigVals);
                    }
                    break;

                case WaveType.MaxDC:
                    for (int i = 0; i < 32768; i += 2048)
                    {
                        for (short j = 0; j < 2048; j++)
                        {
                            // MaxDC fills the code ConvertToSignalTableValue gives for +1; MinDC
                            // below fills the code for -1.
                            uSigVals[j] = 0x0000;
                        }
                        _fraIntf.SetValueList(_handle, (short)IoId.ID_LoadSignalTableArray, 2048, uSigVals);
                    }
                    break;

                case WaveType.MinDC:
                    for (int i = 0; i < 32768; i += 2048)
                    {
                        for (short j = 0; j < 2048; j++)
                        {
                            uSigVals[j] = 0xFFFF;
                        }
                        _fraIntf.SetValueList(_handle, (short)IoId.ID_LoadSignalTableArray, 2048, uSigVals);
                    }
                    break;

                case WaveType.Triangle:
                    for (int i = 0; i < 32768; i += 2048)
                    {
                        for (short j = 0; j < 2048; j++)
                        {
                            // k is the position within one of nrOfWaves repeats, 0..32767. The
                            // first half rises as 4k, from 0 up to 65532 at k = 16383. The second
                            // half falls from 0xFFFF at k = 16384 down to 3 at k = 32767, so in
                            // the inverted coding the level runs from +1 down to -1 and back. The
                            // int product is at most 32767 × 32767 before the modulo, which fits.
                            int k = ((i + j) * nrOfWaves) % 32768;

                            if (k < 16384)
                            {
                                uSigVals[j] = (ushort)(2 * k * 2);
                            }
                            else
                            {
                                uSigVals[j] = (ushort)(0xFFFF - 2 * (k % 16384) * 2);
                            }
                        }
                        _fraIntf.SetValueList(_handle, (short)IoId.ID_LoadSignalTableArray, 2048, uSigVals);
                    }
                    break;

                case WaveType.Square:
                    for (int i = 0; i < 32768; i += 2048)
                    {
                        for (short j = 0; j < 2048; j++)
                        {
                            // The first half of each repeat is 0x0000 (+1) and the second half is
                            // 0xFFFF (-1).
                            int k = ((i + j) * nrOfWaves) % 32768;

                            if (k < 16384)
                            {
                                uSigVals[j] = 0x0000;
                            }
                            else
                            {
                                uSigVals[j] = 0xFFFF;
                            }
                        }
                        _fraIntf.SetValueList(_handle, (short)IoId.ID_LoadSignalTableArray, 2048, uSigVals);
                    }
                    break;

                case WaveType.SawtoothDescend:
                    for (int i = 0; i < 32768; i += 2048)
                    {
                        for (short j = 0; j < 2048; j++)
                        {
                            // The raw code rises by 2 × nrOfWaves per sample and wraps at 65536.
                            // With one wave, sample 100 gives 200 and sample 32767 gives 65534;
                            // rising codes mean a falling level in this coding. The largest
                            // product, 32767 × 32767 × 2 = 2147352578, still fits in int.
                            uSigVals[j] = (ushort)(((i + j) * nrOfWaves * 2) % 65536);
                        }
                        _fraIntf.SetValueList(_handle, (short)IoId.ID_LoadSignalTableArray, 2048, uSigVals);
                    }
                    break;

                case WaveType.SawtoothAscend:
                    for (int i = 0; i < 32768; i += 2048)
                    {
                        for (short j = 0; j < 2048; j++)
                        {
                            // Mirror of the descending sawtooth: 0xFFFF minus the same wrapped
                            // ramp, so with one wave sample 100 gives 65335.
                            uSigVals[j] = (ushort)(0xFFFF - ((((i + j) * nrOfWaves) * 2) % 65536));
                        }
                        _fraIntf.SetValueList(_handle, (short)IoId.ID_LoadSignalTableArray, 2048, uSigVals);
                    }
                    break;

                case WaveType.House:
                    for (int i = 0; i < 32768; i += 2048)
                    {
                        for (short j = 0; j < 2048; j++)
                        {
                            // Piecewise over k in each repeat. It holds 0xDFFF up to 4095 and
                            // 0x9FFF up to 8191, then 0xFFFF − 4k falls from 32767 at 8192 to 3 at
                            // 16383. Next, 4·(k mod 16384) runs from 0 to 16380 up to 20479, a
                            // flat 0x1555 follows up to 22527, the same ramp runs from 24576 to
                            // 32764 up to 24575, and 0xDFFF covers the rest.
                            int k = ((i + j) * nrOfWaves) % 32768;
                            if (k < 4096)
                            {
                                uSigVals[j] = 0xDFFF;
                            }
                            else if (k < 8192)
                            {
                                uSigVals[j] = 0x9FFF;
                            }
                            else if (k < 16384)
                            {
                                uSigVals[j] = (ushort)(0xFFFF - 2 * k * 2);
                            }
                            else if (k < 20480)
                            {
                                uSigVals[j] = (ushort)(2 * (k % 16384) * 2);
                            }
                            else if (k < 22528)
                            {
                                uSigVals[j] = 0x1555;
                            }
                            else if (k < 24576)
                            {
                                uSigVals[j] = (ushort)(2 * (k % 16384) * 2);
                            }
                            else
                            {
                                uSigVals[j] = 0xDFFF;
                            }
                        }
                        _fraIntf.SetValueList(_handle, (short)IoId.ID_LoadSignalTableArray, 2048, uSigVals);
                    }
                    break;
            }
            // Close follows whatever chunks were sent. Setting DsgRun true here is why
            // SetSignalType and InitDsg write DsgRun again afterwards.
            _fraIntf.CallFunction(_handle, (short)IoId.ID_LoadSignalTableClose);
            DsgRun = true;

            return nrOfWaves;
        }

        #endregion

        #region Delegates

        /// <summary>
        /// All five settings objects follow the same pattern. DataChanged sends the object's pair
        /// to the unit, then overwrites the object's fields with what the unit reports, so the
        /// object holds the values the unit accepted. RequestRetrieveData only reads. The fields
        /// are written directly rather than through the objects' properties.
        /// </summary>
        private void _fra2ConvSpeed_DataChanged(object sender, EventArgs e)
        {
            _fraIntf.SetValues(_handle, (short)IoId.ID_SetAdcConvSpeed, _fraConvSpeed._preDiv, _fraConvSpeed._div);
            _fra2ConvSpeed_RequestRetrieveData(sender, e);
        }

        private void _fra2ConvSpeed_RequestRetrieveData(object sender, EventArgs e)
        {
            int preDiv, div;
            GetAdcConversionSpeedData(out preDiv, out div);

            // preDiv is narrowed to short for storage; div stays int.
            _fraConvSpeed._preDiv = (short)preDiv;
            _fraConvSpeed._div = div;
        }

        private void GetAdcConversionSpeedData(out int preDiv, out int div)
        {
            _fraIntf.GetValues(_handle, (short)IoId.ID_GetAdcConvSpeed, out preDiv, out div);
        }

        private void _fra2StepDiv_DataChanged(object sender, EventArgs e)
        {
            // Sends step then div, the same order as the FraStepDiv(step, div) constructor used in
            // SetSignalType.
            _fraIntf.SetValues(_handle, (int)IoId.ID_SetDsgStepDiv, _fraStepDiv._step, _fraStepDiv._div);
            _fra2StepDiv_RequestRetrieveData(sender, e);
        }

        private void _fra2StepDiv_RequestRetrieveData(object sender, EventArgs e)
        {
            int tmpStep, tmpDiv;
            _fraIntf.GetValues(_handle, (short)IoId.ID_GetDsgStepDiv, out tmpStep, out tmpDiv);
            // Both values are narrowed to short on the way back.
            _fraStepDiv._step = (short)tmpStep;
            _fraStepDiv._div = (short)tmpDiv;
        }

        private void _fra2Memclk_DataChanged(object sender, EventArgs e)
        {
            // The two memory clock dividers stay int both ways, with no narrowing.
            _fraIntf.SetValues(_handle, (short)IoId.ID_SetMemclkDivs, _fraMemclkDivs._div1, _fraMemclkDivs._div2);
            _fra2Memclk_RequestRetrieveData(sender, e);
        }

        private void _fra2Memclk_RequestRetrieveData(object sender, EventArgs e)
        {
            int div1;
            int div2;
            _fraIntf.GetValues(_handle, (short)IoId.ID_GetMemclkDivs, out div1, out div2);
            _fraMemclkDivs._div1 = div1;
            _fraMemclkDivs._div2 = div2;
        }

        private void _fra2Lff_DataChanged(object sender, EventArgs e)
        {
            _fraIntf.SetValues(_handle, (int)IoId.ID_SetLowFreqFilter, _fraLowFreqFilter._preDiv, _fraLowFreqFilter._div);
            _fra2Lff_RequestRetrieveData(sender, e);
        }

        private void _fra2Lff_RequestRetrieveData(object sender, EventArgs e)
        {
            int tmpPreDiv;
            int tmpDiv;
            _fraIntf.GetValues(_handle, (short)IoId.ID_GetLowFreqFilter, out tmpPreDiv, out tmpDiv);
            // preDiv is narrowed to short as in the conversion-speed handler; div stays int.
            _fraLowFreqFilter._preDiv = (short)tmpPreDiv;
            _fraLowFreqFilter._div = tmpDiv;
        }

        private void _fra2Vco_DataChanged(object sender, EventArgs e)
        {
            // Unlike the other four objects, the VCO goes through the base SetValue on the PLL
            // divider id rather than an IoId pair. Only its divider field is written and read
            // back.
            SetValue((short)InternalMethod.PllVarDivider, _fraVco._div);
            _fra2Vco_RequestRetrieveData(sender, e);
        }

        private void _fra2Vco_RequestRetrieveData(object sender, EventArgs e)
        {
            _fraVco._div = GetValue((short)InternalMethod.PllVarDivider).IntValue;
        }

        #endregion

        #region Object initialization

        [Browsable(false), Category("Miscellaneous")]
        public bool IsInitialized
        {
            get { return _initialized; }
        }

        #endregion

        #region Properties

        #region DSG signals

        /// <summary>
        /// Read from and written to the unit on each access, with nothing cached. A read right
        /// after LoadSignalTable therefore sees its DsgRun = true.
        /// </summary>
        [Category("DSG Signal"), DefaultValue(true), Description("Indicates if DSG output is enabled or not.")]
        public bool DsgOut
        {
            get { return GetValue((short)InternalMethod.DsgOut).BooleanValue; }
            set { SetValue((short)InternalMethod.DsgOut, value); }
        }

        [Category("DSG Signal"), DefaultValue(true), Description("Indicates if DSG is running or not.")]
        public bool DsgRun
        {
            get { return GetValue((short)InternalMethod.DsgRun).BooleanValue; }
            set { SetValue((short)InternalMethod.DsgRun, value); }
        }

        [Category(" F.I.A. - output ")]
        public virtual bool Dsg
        {
            // Uses the public ValueId.Dsg id (29), not an InternalMethod id.
            get { return GetValue((short)ValueId.Dsg).BooleanValue; }
            set { SetValue((short)ValueId.Dsg, value); }
        }
        #endregion


        #region Miscallaneous

        /// <summary>
        /// read only location to get the address of the GetValue method in the FRA2IF DLL.
        /// </summary>
        [Browsable(false)]
        public override int PointerToMyGetValueMethod
        {
            // Both pointer properties read an int reply from ids 200 and 201.
            get { return GetValue((short)InternalMethod.GetFunctionPointerGetValue).IntValue; }
        }

        /// <summary>
        /// read only location to get the address of the SetValue method in the FRA2IF DLL.
        /// </summary>
        [Browsable(false)]
        public override int PointerToMySetValueMethod
        {
            get { return GetValue((short)InternalMethod.GetFunctionPointerSetValue).IntValue; }
        }

        [Category("Miscellaneous"), DefaultValue(true), Description("Indicates if Fra2 unit is present in Autolab.")]
        public bool IsPresent
        {
            get { return GetValue((short)InternalMethod.IsPresent).BooleanValue; }
        }

        [Category("Analogue"), DefaultValue(true), Description("Indicates if high frequency path is selected.")]
        public bool HighFreqPath
        {
            get { return GetValue((short)InternalMethod.HighFreqPath).BooleanValue; }
            set { SetValue((short)InternalMethod.HighFreqPath, value); }
        }

        [Category("Analogue"), DefaultValue(true), Description("Indicates if Offset DAC is enabled or not.")]
        public bool SelectOffsetDac
        {
            get { return GetValue((short)InternalMethod.OffsetDacSelection).BooleanValue; }
            set { SetValue((short)InternalMethod.OffsetDacSelection, value); }
        }

        [Category("Miscellaneous"), DefaultValue(true), Description("Indicates if measuring is busy.")]
        public bool IsMeasuringBusy
        {
            // ClearRam polls this property once per millisecond while it waits.
            get { return GetValue((short)InternalMethod.IsMeasuringBusy).BooleanValue; }
        }

        [Category("Analogue"), DefaultValue(true), Description("Indicates if an ADC overload on channel 1 has occurred since last ADC overload reset.")]
        public bool IsAdcOverloadChannel1
        {
            get { return GetValue((short)InternalMethod.IsAdcOverloadChannel1).BooleanValue; }
        }

        [Category("Analogue"), DefaultValue(true), Description("Indicates if ADC overload on channel 2 has occurred since last ADC overload reset.")]
        public bool IsAdcOverloadChannel2
        {
            get { return GetValue((short)InternalMethod.IsAdcOverloadChannel2).BooleanValue; }
        }

        public void GetAdcOverloads(int maxCount, int durationIn_us, out bool overloadChannel1, out bool overloadChannel2)
        {
            int overloadChannel1Int, overloadChannel2Int;

            // maxCount and durationIn_us are passed unchanged with the sample command. Any
            // non-zero reply counts as an overload.
            _fraIntf.GetValues(_handle, (short)IoId.ID_GetAdcOverloadSample, maxCount, durationIn_us, out overloadChannel1Int, out overloadChannel2Int);
            overloadChannel1 = (overloadChannel1Int != 0);
            overloadChannel2 = (overloadChannel2Int != 0);
        }

        [Category("Analogue"), DefaultValue(true), Description("Indicates if 50/60 Hz filter has been enabled.")]
        public bool FiftyHzFilter
        {
            get { return GetValue((short)InternalMethod.FiftyHzSelection).BooleanValue; }
            set { SetValue((short)InternalMethod.FiftyHzSelection, value); }
        }

        [Category("DSG Signal"), DefaultValue(true), Description("Indicates if DSG's 32 times divider is enabled."), ReadOnly(true)]
        public bool DsgDiv32
        {
            get { return GetValue((short)InternalMethod.DsgDiv32).BooleanValue; }
            set { SetValue((short)InternalMethod.DsgDiv32, value); }
        }

        /// <summary>
        /// Marked ReadOnly for property grids but still settable in code; SetSignalType saves and
        /// restores it around a table load.
        /// </summary>
        [Category("DSG Signal"), DefaultValue(true), Description("DSG's signal attenuator [1 .. 4095]"), ReadOnly(true)]
        public int DsgSigAttenuator
        {
            get { return GetValue((short)InternalMethod.DsgSigAttenuator).IntValue; }
            set { SetValue((short)InternalMethod.DsgSigAttenuator, value); }
        }

        [Category("DSG Signal"), DefaultValue(true), Description("DSG's signal wave type. If UserDefined then UserSignalLevelList property is used.")]
        public WaveType WaveShape
        {
            // Returns the cached field, not a value read from the unit.
            get
            {
                return _dsgWaveType;
            }
            set
            {
                // Only a change reloads the table. The field is updated after SetSignalType
                // returns, so if the load throws, the old shape is still reported.
                if (value != _dsgWaveType)
                {
                    // Set the new signal table
                    SetSignalType(value, _dsgWaveCount);
                    _dsgWaveType = value;
                }
            }
        }

        /// <summary>
        /// Supplies users with the same signal as the fixed ones so that it can be adjusted,
        /// instead of just generating new DSG stuff. 
        /// </summary>
        private UserSignalLevel[] _userSignalLevelList;

        /// <summary>
        /// One segment running from StartPhase to EndPhase, with a level at each end.
        /// SetDefaultUserDefinedSignal fills the phases in radians and the levels in -1..+1.
        /// </summary>
        public struct UserSignalLevel
        {
            public double StartPhase;
            public double EndPhase;
            public double StartLevelValue;
            public double EndLevelValue;
        }

        [Browsable(false), Obsolete("Don't use", true)]
        public UserSignalLevel[] UserSignalLevelList
        {
            get { return _userSignalLevelList; }
            set { _userSignalLevelList = value; }
        }

        [Category("DSG Signal"), Browsable(false), DefaultValue(true), Description("Number of waves in DSG's signal table."), Obsolete("Don't use", true)]
        public short WaveCount
        {
            // Returns the field only. Nothing in this class assigns it after its initializer, so
            // it reads 1, and every table load started by this class uses one wave.
            get { return _dsgWaveCount; }
        }

        [Category("Analogue"), Description("Offset DAC value for channel 1 [0..4097]")]
        public short OffsetDacChannel1
        {
            get
            {
                // The unit returns both DAC values in one reply; this getter keeps the first.
                int dac1, dac2;
                _fraIntf.GetValues(_handle, (short)IoId.ID_GetOffsetsDac, out dac1, out dac2);
                return (short)dac1;
            }
            set
            {
                // The unit takes both channels in one command, so channel 2 is read back and
                // resent with the new channel 1 value: one read and one write per set.
                _fraIntf.SetValues(_handle, (short)IoId.ID_SetOffsetsDac, value, OffsetDacChannel2);
            }
        }

        [Category("Analogue"), Description("Offset DAC value for channel 2 [0..4095]")]
        public short OffsetDacChannel2
        {
            get
            {
                int dac1, dac2;
                _fraIntf.GetValues(_handle, (short)IoId.ID_GetOffsetsDac, out dac1, out dac2);
                return (short)dac2;
            }
            set
            {
                // Mirror of the channel 1 setter, which resends channel 1 as read from the unit.
                _fraIntf.SetValues(_handle, (short)IoId.ID_SetOffsetsDac, OffsetDacChannel1, value);
            }
        }

        public void SetOffsetDacs(short regVal1, short regVal2)
        {
            // Writes both channels in one command with no read first, unlike the per-channel
            // setters.
            _fraIntf.SetValues(_handle, (short)IoId.ID_SetOffsetsDac, regVal1, regVal2);
        }

        [Category("DSG Signal"), DefaultValue(true), Description("DSG Step and Div settings. [0..10]; [0..5]")]
        public FraStepDiv StepDiv
        {
            get { return _fraStepDiv; }
            set
            {
                // Null is rejected before anything changes. Handlers come off the old object
                // before the swap, so editing it afterwards no longer writes to the unit. They go
                // onto the new object before SetEmbeddedValues runs, so any event it raises is
                // handled here. MemclkDivs, ConversionSpeed, LowFreqFilter and Vco follow the same
                // steps.
                if (value == null)
                {
                    throw new ArgumentNullException("Fra2.FraStepDiv");
                }
                if (_fraStepDiv != null)
                {
                    _fraStepDiv.DataChanged -= _fra2StepDiv_DataChanged;
                    _fraStepDiv.RequestRetrieveData -= _fra2StepDiv_RequestRetrieveData;
                }
                _fraStepDiv = value;
                _fraStepDiv.DataChanged += _fra2StepDiv_DataChanged;
                _fraStepDiv.RequestRetrieveData += _fra2StepDiv_RequestRetrieveData;
                _fraStepDiv.SetEmbeddedValues();
            }
        }

        [Category("DSG Signal"), DefaultValue(true), Description("DSG Memory clock divider settings. [2..65536]; [2..65536]")]
        public FraMemclkDivs MemclkDivs
        {
            get { return _fraMemclkDivs; }
            set
            {
                // Same replace-and-rewire steps as StepDiv, with the memory clock handlers.
                if (value == null)
                {
                    throw new ArgumentNullException("Fra2.FraMemclkDivs");
                }
                if (_fraMemclkDivs != null)
                {
                    _fraMemclkDivs.DataChanged -= _fra2Memclk_DataChanged;
                    _fraMemclkDivs.RequestRetrieveData -= _fra2Memclk_RequestRetrieveData;
                }
                _fraMemclkDivs = value;
                _fraMemclkDivs.DataChanged += _fra2Memclk_DataChanged;
                _fraMemclkDivs.RequestRetrieveData += _fra2Memclk_RequestRetrieveData;
                _fraMemclkDivs.SetEmbeddedValues();
            }
        }

        [Category("AD Conversion"), DefaultValue(true), Description("AD Conversion speed settings.")]
        public FraConvSpeed ConversionSpeed
        {
            get { return _fraConvSpeed; }
            set
            {
                // Same steps as StepDiv. InitAdc assigns this, and GetSamplingFrequency reads the
                // divider pair from the unit rather than from this object.
                if (value == null)
                {
                    throw new ArgumentNullException("Fra2.ConversionSpeed");
                }
                if (_fraConvSpeed != null)
                {
                    _fraConvSpeed.DataChanged -= _fra2ConvSpeed_DataChanged;
                    _fraConvSpeed.RequestRetrieveData -= _fra2ConvSpeed_RequestRetrieveData;
                }
                _fraConvSpeed = value;
                _fraConvSpeed.DataChanged += _fra2ConvSpeed_DataChanged;
                _fraConvSpeed.RequestRetrieveData += _fra2ConvSpeed_RequestRetrieveData;
                _fraConvSpeed.SetEmbeddedValues();
            }
        }

        [Category("Analogue"), DefaultValue(true), Description("Low frequency filter settings. [813.8 mHz..80 kHz]")]
        public FraLowFreqFilter LowFreqFilter
        {
            get { return _fraLowFreqFilter; }
            set
            {
                // Same steps as StepDiv. InitAnalog assigns a fresh FraLowFreqFilter here on every
                // Initialize and InitializeMinimal.
                if (value == null)
                {
                    throw new ArgumentNullException("Fra2.FraLowFreqFilter");
                }
                if (_fraLowFreqFilter != null)
                {
                    _fraLowFreqFilter.DataChanged -= _fra2Lff_DataChanged;
                    _fraLowFreqFilter.RequestRetrieveData -= _fra2Lff_RequestRetrieveData;
                }
                _fraLowFreqFilter = value;
                _fraLowFreqFilter.DataChanged += _fra2Lff_DataChanged;
                _fraLowFreqFilter.RequestRetrieveData += _fra2Lff_RequestRetrieveData;
                _fraLowFreqFilter.SetEmbeddedValues();
            }
        }

        [Category("DSG Signal"), DefaultValue(true), Description("DSG VCO frequency. [16 MHz..32 MHz]")]
        public FraVco Vco
        {
            get { return _fraVco; }
            set
            {
                // Same steps as StepDiv, with the VCO handlers that use the PLL divider id.
                if (value == null)
                {
                    throw new ArgumentNullException("Fra2.FraVco");
                }
                if (_fraVco != null)
                {
                    _fraVco.DataChanged -= _fra2Vco_DataChanged;
                    _fraVco.RequestRetrieveData -= _fra2Vco_RequestRetrieveData;
                }
                _fraVco = value;
                _fraVco.DataChanged += _fra2Vco_DataChanged;
                _fraVco.RequestRetrieveData += _fra2Vco_RequestRetrieveData;
                _fraVco.SetEmbeddedValues();
            }
        }

        [Category("DSG Signal"), DefaultValue(true), Description("Indicates if VCO has locked on requested frequency.")]
        public bool IsVcoLocked
        {
            get { return GetValue((short)InternalMethod.IsVcoLocked).BooleanValue; }
        }

        [Category("AD Conversion"), DefaultValue(true), Description("Number of additions per sampling point for a single measurement. [1..4096]")]
        public short AddsPerPoint
        {
            // The unit holds an unsigned word, cast back to short on read.
            get { return (short)GetValue((short)InternalMethod.AddsPerPoint).wordVal; }
            set
            {
                // The limit applies to the product with NrOfPeriods as currently set on the unit,
                // so raising both requires the other to be low enough first. With NrOfPeriods at
                // 64, AddsPerPoint can go up to 64.
                if (value * NrOfPeriods > MAX_CONV_PER_POINT)
                {
                    throw new ArgumentException("AddsPerPoint: Total number of conversions per point exceeded");
                }
                SetValue((short)InternalMethod.AddsPerPoint, new EmbValue((ushort)value));
            }
        }

        [Category("AD Conversion"), DefaultValue(true), Description("Number of sampling points per measurement period. [1..4096]")]
        public short PointsPerPeriod
        {
            get { return (short)GetValue((short)InternalMethod.PointsPerPeriod).wordVal; }
            set
            {
                // No product check here. InitAdc writes MAX_POINTS_PER_PERIOD, 4096.
                SetValue((short)InternalMethod.PointsPerPeriod, new EmbValue((ushort)value));
            }
        }

        [Category("AD Conversion"), DefaultValue(true), Description("Number of periods per measurement. [1 .. 4096]")]
        public short NrOfPeriods
        {
            get { return (short)GetValue((short)InternalMethod.NrOfPeriods).wordVal; }
            set
            {
                // Mirror of the AddsPerPoint check, against the unit's current AddsPerPoint.
                if (value * AddsPerPoint > MAX_CONV_PER_POINT)
                {
                    throw new ArgumentException("NrOfPeriods: Total number of conversions per point exceeded");
                }
                SetValue((short)InternalMethod.NrOfPeriods, new EmbValue((ushort)value));
            }
        }

        /// <summary>
        /// Get or sets the coupling.
        /// </summary>
        /// <value>The coupling.</value>
        [Category(" F.I.A. - output ")]
        public InputCoupling Coupling
        {
            get
            {
                // Derived from InputSelectionFra2 rather than stored, and the condition may read
                // the unit twice. Any code other than the two AC ones, including Ground and
                // Internal_DSG, reads as DC.
                if (InputSelectionFra2 == InputSelection.External_AC ||
                    InputSelectionFra2 == InputSelection.Internal_AC)
                    return InputCoupling.AC_Coupled;
                else
                    return InputCoupling.DC_Coupled;
            }
            set
            {
                // Flips only between partners on the same internal or external side, for example
                // External_DC to External_AC. In Ground or Internal_DSG nothing is written, and
                // requesting the coupling already in place writes nothing either.
                if (value == InputCoupling.AC_Coupled)
                {
                    if (InputSelectionFra2 == InputSelection.External_DC)
                    {
                        InputSelectionFra2 = InputSelection.External_AC;
                    }
                    else if (InputSelectionFra2 == InputSelection.Internal_DC)
                    {
                        InputSelectionFra2 = InputSelection.Internal_AC;
                    }
                }
                else
                {
                    if (InputSelectionFra2 == InputSelection.External_AC)
                    {
                        InputSelectionFra2 = InputSelection.External_DC;
                    }
                    else if (InputSelectionFra2 == InputSelection.Internal_AC)
                    {
                        InputSelectionFra2 = InputSelection.Internal_DC;
                    }
                }
            }
        }


        /// <summary>
        /// Get or sets the input selection.
        /// </summary>
        /// <value>The input selection ex.</value>
        [Category(" F.I.A. - output ")]
        public virtual LanvaVan.Renteria.InputSelection InputSelectionEx
        {
            get
            {
                // Collapses the four normal codes to Internal or External. Ground and Internal_DSG
                // throw ArgumentException, so callers reading this property in those modes get an
                // exception.
                switch (InputSelectionFra2)
                {
                    case InputSelection.Internal_AC:
                        return LanvaVan.Renteria.InputSelection.Internal;
                    case InputSelection.Internal_DC:
                        return LanvaVan.Renteria.InputSelection.Internal;
                    case InputSelection.External_AC:
                        return LanvaVan.Renteria.InputSelection.External;
                    case InputSelection.External_DC:
                        return LanvaVan.Renteria.InputSelection.External;
                    default:
                        throw new ArgumentException(string.Format("Invalid InputSelection {0}",
                            InputSelectionFra2));
                }
            }
            set
            {
                // The current coupling is read first so the new side keeps it; for example,
                // External_DC becomes Internal_DC when Internal is set. Values other than Internal
                // and External fall through the switch and write nothing.
                InputCoupling coupling = Coupling;

                switch (value)
                {
                    case LanvaVan.Renteria.InputSelection.Internal:
                        if (coupling == InputCoupling.AC_Coupled)
                        {
                            InputSelectionFra2 = InputSelection.Internal_AC;
                        }
                        else
                        {
                            InputSelectionFra2 = InputSelection.Internal_DC;
                        }
                        break;
                    case LanvaVan.Renteria.InputSelection.External:
                        if (coupling == InputCoupling.AC_Coupled)
                        {
                            InputSelectionFra2 = InputSelection.External_AC;
                        }
                        else
                        {
                            InputSelectionFra2 = InputSelection.External_DC;
                        }
                        break;
                }
            }
        }

        public InputSelection InputSelectionFra2
        {
            // Raw byte code cast to the enum on read, so a code without a name passes through.
            get { return (InputSelection)GetValue((short)InternalMethod.InputSelection).byteVal; }
            set { SetValue((short)InternalMethod.InputSelection, new EmbValue((byte)value)); }
        }

        [Category("Analogue"), DefaultValue(true), Description("Gain setting for channel 1 path.")]
        public Gain GainChannel1
        {
            // IntValue is narrowed to byte and cast, so a code without a name, such as 8, still
            // comes through; FraGain2GainValue throws on such a code.
            get { return (Gain)(byte)GetValue((short)InternalMethod.GainChannel1).IntValue; }
            set { SetValue((short)InternalMethod.GainChannel1, (int)(byte)value); }
        }

        [Category("Analogue"), DefaultValue(true), Description("Gain setting for channel 2 path.")]
        public Gain GainChannel2
        {
            get { return (Gain)(byte)GetValue((short)InternalMethod.GainChannel2).IntValue; }
            set { SetValue((short)InternalMethod.GainChannel2, (int)(byte)value); }
        }

        /// <summary>
        /// Get or sets the frequency.
        /// </summary>
        /// <value>The frequency.</value>
        [Description("Get or Set the frequency to apply."), Category(" F.I.A. - output ")]
        public virtual double Frequency
        {
            // ValueId ids 50 and 51 carry doubles. Initialize writes 1E-06 here after the table
            // and dividers are set.
            get { return GetValue((short)ValueId.Frequency).dblVal; }
            set { SetValue((short)ValueId.Frequency, new EmbValue(value)); }
        }

        /// <summary>
        /// Get or sets the amplitude.
        /// </summary>
        /// <value>The amplitude.</value>
        [Description("Get or Set the amplitude (=Vpp/2) in V."), Category(" F.I.A. - output ")]
        public virtual double Amplitude
        {
            get { return GetValue((short)ValueId.Amplitude).dblVal; }
            set { SetValue((short)ValueId.Amplitude, new EmbValue(value)); }
        }

        [Description("Get or Set the required integration time of the data acqisition.")]
        protected double IntegrationTime
        {
            // Protected read/write on id 52 with a double payload.
            get { return GetValue((short)InternalMethod.GetSetIntegrationTime).dblVal; }
            set { SetValue((short)InternalMethod.GetSetIntegrationTime, new EmbValue(value)); }
        }

        [Description("Get or Set the minimum required integration cycles of the data acqisition.")]
        protected int MinIntegrationCycles
        {
            // Protected read/write on id 53 with an int payload.
            get { return GetValue((short)InternalMethod.GetSetMinIntegrationCycles).intVal; }
            set { SetValue((short)InternalMethod.GetSetMinIntegrationCycles, new EmbValue(value)); }
        }

        [Description("Temp. set misc. settings such as line freq filter and corner freq.")]
        public void SetLowFilterFrequency(double filterFrequency)
        { SetValue((short)InternalMethod.SetFilterFrequency, new EmbValue(filterFrequency)); }

        [Description("Number of cycles in averaged(=fft) data"), Category(" F.I.A. - output ")]
        public int CyclesInAveragedData
        {
            // Read-only. BinFrequency divides by this value.
            get { return GetValue((short)InternalMethod.GetNrOfSinusPerFrequencyCycle).intVal; }
        }

        /// <summary>
        /// Reads raw counts into temporary int lists through the next overload, then appends one
        /// converted value per point to each caller list. Existing list contents are kept, not
        /// cleared. The return value is nrofPoints as requested.
        /// </summary>
        public int ReadRawdata(List<double> channel1, List<double> channel2, Function<int, double> rawdataTovoltage, int nrofPoints)
        {
            List<int> rawChannel1 = new List<int>();
            List<int> rawChannel2 = new List<int>();

            nrofPoints = ReadRawdata(rawChannel1, rawChannel2, nrofPoints);

            for (int i = 0; i < nrofPoints; i++)
            {
                channel1.Add(rawdataTovoltage.Value(rawChannel1[i]));
                channel2.Add(rawdataTovoltage.Value(rawChannel2[i]));
            }

            return nrofPoints;
        }

        /// <summary>
        /// Host buffers are created per call with false passed to their constructor. Values are
        /// appended point by point from each buffer's int view, and existing list contents are
        /// kept.
        /// </summary>
        public int ReadRawdata(List<int> channel1, List<int> channel2, int nrofPoints)
        {
            HLongBufferParameter bufChannel1 = new HLongBufferParameter(false);
            HLongBufferParameter bufChannel2 = new HLongBufferParameter(false);

            nrofPoints = ReadRawdata(bufChannel1, bufChannel2, nrofPoints);

            for (int i = 0; i < nrofPoints; i++)
            {
                channel1.Add(bufChannel1.ValueAsIntArray[i]);
                channel2.Add(bufChannel2.ValueAsIntArray[i]);
            }

            return nrofPoints;
        }

        /// <summary>
        /// Grows each host size if it is below nrofPoints, binds both buffers to embedded objects,
        /// has the unit fill them with one SetReadRawdata write, copies the first nrofPoints values
        /// back, then releases both connections. Buffers already at least nrofPoints long keep
        /// their size.
        /// </summary>
        public int ReadRawdata(HLongBufferParameter bufferChannel1, HLongBufferParameter bufferChannel2, int nrofPoints)
        {
            // Extend SizeRequired in case it is less than nrofPoints
            // SizeRequired is just the initial size used in the host
            if (bufferChannel1.SizeRequired < nrofPoints)
            {
                bufferChannel1.SizeRequired = nrofPoints;
                bufferChannel1.SetRequiredSize = true;
            }
            if (bufferChannel2.SizeRequired < nrofPoints)
            {
                bufferChannel2.SizeRequired = nrofPoints;
                bufferChannel2.SetRequiredSize = true;
            }

            // Create embedded objects
            bufferChannel1.CreateOrAddRefEmbObject(_fcl);
            bufferChannel2.CreateOrAddRefEmbObject(_fcl);

            // Do measurement
            ReadRawdata(bufferChannel1.EParameter, bufferChannel2.EParameter);

            // Fill host memory
            bufferChannel1.SyncEmbeddedToHost(0, nrofPoints);
            bufferChannel2.SyncEmbeddedToHost(0, nrofPoints);

            // Release embedded objects
            bufferChannel1.ReleaseConnection();
            bufferChannel2.ReleaseConnection();

            return nrofPoints;
        }

        /// <param name="channel1">The channel1.</param>
        /// <param name="channel2">The channel2.</param>
        private void ReadRawdata(EParameter channel1, EParameter channel2)
        {
            // Both buffer handles travel in one EmbValue on the SetReadRawdata id, channel 1
            // first.
            EmbValue buf = new EmbValue(channel1.Handle, channel2.Handle);
            SetValue((short)InternalMethod.SetReadRawdata, buf);
        }

        public void StartAcquisition()
{
    // Writes the int 0 on the start-acquisition id, with no busy check first.
    SetValue((short)InternalMethod.SetStartAcquisition, 0);
}


        /// <summary>
        /// Sampling rate = VCO frequency / (preDiv × div × AddsPerPoint), with the dividers read
        /// from the unit rather than from the ConversionSpeed object. For example, 20 MHz / (2 × 5
        /// × 4) = 500 kHz. A zero factor makes the double division give infinity.
        /// </summary>
        protected double GetSamplingFrequency()
        {
            int preDiv, div;
            GetAdcConversionSpeedData(out preDiv, out div);

            double baseFreq = FraVco.CalculateFrequency(GetValue((short)InternalMethod.PllVarDivider).IntValue);
            int additions = AddsPerPoint;
            double samplingFrequency = baseFreq / (preDiv * div * additions);
            return samplingFrequency;
        }

        /// <summary>
        /// Get these frequencies to get the value of the subharmonics of the actual frequency
        /// </summary>
        /// <returns></returns>
        public double BinFrequency(double fAlias)
        {
            // For example, 1000 Hz over 4 averaged cycles gives 250 Hz; a zero cycle count gives
            // infinity.
            fAlias = fAlias / System.Convert.ToDouble(this.CyclesInAveragedData);
            return fAlias;
        }

        public static IList<double> FrequenciesOfInterestStatic(double baseFrequency, WaveType waveType)
        {
            List<double> frequencies = new List<double>();

            // Only MultiSine5 (5 entries), MultiSine10 (10), MultiSine15 (15) and CustomMultiSine
            // (2) give more than one entry. Every other wave type gives just the base frequency.
            int nrFrequencies = 1;
            if (waveType == WaveType.MultiSine5)
            {
                nrFrequencies = 5;
            }
            if (waveType == WaveType.MultiSine10)
            {
                nrFrequencies = 10;
            }
            if (waveType == WaveType.MultiSine15)
            {
                nrFrequencies = 15;
            }
            if (waveType == WaveType.CustomMultiSine)
            {
                nrFrequencies = 2;
            }

            // Each entry is baseFrequency times the matching OddHarmonicFreq entry, in that
            // array's order.
            for (int i = 0; i < nrFrequencies; i++)
            {
                frequencies.Add(baseFrequency * SignalGenerator.OddHarmonicFreq[i]);
            }

            return frequencies;
        }

        public IList<double> FrequenciesOfInterest(double baseFrequency, WaveType waveType)
        {
            // Instance wrapper so callers holding a Fra2 get the same list as the static form.
            return FrequenciesOfInterestStatic(baseFrequency, waveType);
        }

        public double MaxAppliedFrequency(double baseFrequency, WaveType waveType)
        {
            // Returns the last entry of that list: for MultiSine5 the fifth OddHarmonicFreq
            // multiple, for Sine the single entry.
            IList<double> freqs = this.FrequenciesOfInterest(baseFrequency, waveType);
            return freqs[freqs.Count - 1];
        }


        /// <summary>
        /// 0=-5V; ADCOffset_Range=10V
        /// </summary>
        public double DCOffset_Minimum
        {
            get { return _dcOffsetMinimum; }
            internal set { _dcOffsetMinimum = value; }
        }

        public double DCOffset_Maximum
        {
            // The internal setters change the range that both offset conversions use.
            get { return _dcOffsetMaximum; }
            internal set { _dcOffsetMaximum = value; }
        }

        /// <summary>
        /// Clamps to the range, scales to 4096 steps and rounds half up; the top of the range is
        /// then pulled down by one. With -5..+5 V, 0 V gives 2048.5, truncated to 2048. -5 V gives
        /// 0, and +5 V gives 4096, decremented to 4095.
        /// </summary>
        private short ConvertVoltageToOffsetDac(double voltage)
        {
            double maxVoltage = DCOffset_Maximum;
            double minVoltage = DCOffset_Minimum;

            if (voltage > maxVoltage)
            {
                voltage = maxVoltage;
            }
            if (voltage < minVoltage)
            {
                voltage = minVoltage;
            }

            short retVal = (short)(((voltage - minVoltage) / (maxVoltage - minVoltage)) * 4096 + 0.5);

            if (voltage == maxVoltage)
            {
                retVal--;
            }

            return retVal;
        }

        private double ConvertOffsetDacToVoltage(short offsetDacChannel)
        {
            double maxVoltage = DCOffset_Maximum;
            double minVoltage = DCOffset_Minimum;

            // Rejects codes outside 0..4095, then scales linearly. With -5..+5 V, 2048 gives 0 V
            // and 4095 gives about 4.9976 V, so 0 V survives a round trip through
            // ConvertVoltageToOffsetDac.
            if (offsetDacChannel > 4095 || offsetDacChannel < 0)
            {
                throw new ArgumentOutOfRangeException(string.Format("offsetDac {0} out of range [0..4095]",
                    offsetDacChannel));
            }

            double retVal = (maxVoltage - minVoltage) * (((double)offsetDacChannel) / 4096) + minVoltage;
            return retVal;
        }

        /// <summary>
        /// Reading goes through OffsetDacChannel1; writing converts to a code and uses that
        /// property's setter, which also resends channel 2.
        /// </summary>
        public double DCOffsetChannel1
        {
            get
            {
                return (ConvertOffsetDacToVoltage(OffsetDacChannel1));
            }
            set
            {
                OffsetDacChannel1 = ConvertVoltageToOffsetDac(value);
            }
        }

        public double DCOffsetChannel2
        {
            get
            {
                return (ConvertOffsetDacToVoltage(OffsetDacChannel2));
            }
            set
            {
                OffsetDacChannel2 = ConvertVoltageToOffsetDac(value);
            }
        }

        /// <summary>
        /// Converts both voltages, then writes them in one command with no prior read.
        /// </summary>
        public void SetOffsetDacs(double dcOffsetChannel1, double dcOffsetChannel2)
        {
            SetOffsetDacs(ConvertVoltageToOffsetDac(dcOffsetChannel1), ConvertVoltageToOffsetDac(dcOffsetChannel2));
        }

        #endregion

        #endregion

        #region Converters

        /// <summary>
        /// Inverse of ValueToFraGain for the named codes, with Gain_0 giving 0. Any code without a
        /// name throws ApkException.
        /// </summary>
        public static double FraGain2GainValue(Gain fra2Gain)
        {
            double real;
            switch (fra2Gain)
            {
                case Gain.Gain_half:
                    real = 0.50;
                    break;
                case Gain.Gain_1:
                    real = 1;
                    break;
                case Gain.Gain_2:
                    real = 2;
                    break;
                case Gain.Gain_4:
                    real = 4;
                    break;
                case Gain.Gain_8:
                    real = 8;
                    break;
                case Gain.Gain_16:
                    real = 16;
                    break;
                case Gain.Gain_32:
                    real = 32;
                    break;
                case Gain.Gain_64:
                    real = 64;
                    break;
                case Gain.Gain_128:
                    real = 128;
                    break;
                case Gain.Gain_256:
                    real = 256;
                    break;
                case Gain.Gain_0:
                    real = 0;
                    break;
                default:
                    throw new ApkException("Fra2Convert.ToRealValue: Gain value is not supported");
            }

            return real;
        }

        /// <summary>
        /// One percent below the value, for example 2 gives 1.98.
        /// </summary>
        private static double MinEpsilon(double value)
        {
            return value - (value / 100.0);
        }

        public static Gain ValueToFraGain(double gain)
        {
            Gain fra2Gain;

            // Picks the largest code whose gain is at most about 1% above the input. For example,
            // 1.5 and 1.97 give Gain_1, 1.99 gives Gain_2, and 0.985 gives Gain_half, as does any
            // value below 0.99 other than exactly 0. The top band, from 253.44 up to 306.9, gives
            // Gain_256, and anything higher throws.
            if (gain == 0)
                fra2Gain = Gain.Gain_0;
            else if (gain < Fra2.MinEpsilon(1))
                fra2Gain = Gain.Gain_half;
            else if (gain < MinEpsilon(2))
                fra2Gain = Gain.Gain_1;
            else if (gain < MinEpsilon(4))
                fra2Gain = Gain.Gain_2;
            else if (gain < MinEpsilon(8))
                fra2Gain = Gain.Gain_4;
            else if (gain < MinEpsilon(16))
                fra2Gain = Gain.Gain_8;
            else if (gain < MinEpsilon(32))
                fra2Gain = Gain.Gain_16;
            else if (gain < MinEpsilon(64))
                fra2Gain = Gain.Gain_32;
            else if (gain < MinEpsilon(128))
                fra2Gain = Gain.Gain_64;
            else if (gain < MinEpsilon(256))
                fra2Gain = Gain.Gain_128;
            else if (gain < MinEpsilon(310))
                fra2Gain = Gain.Gain_256;
            else
                throw new ApkException("Fra2Convert.ValueToFraGain: gain is not supported");

            return fra2Gain;
        }

        #endregion

        #region CalculationHelpers

        public static double CalcDsgFrequency(double vcoFrequency, int dsgMemClkDiv1, int dsgMemClkDiv2, int dsgStep, int dsgDiv)
        {
            double f = 1;

            // The divisor depends on dsgDiv: 0 gives 1, 1 gives 2, 2 gives 4, 3 gives 4 × div1 and
            // 4 gives 4 × div1 × div2. A value of 5 returns 0 at once. Any other value keeps the
            // initial divisor of 1.
            switch (dsgDiv)
            {
                case 0:
                    f = 1.0; //bypass
                    break;
                case 1:
                    f = 2.0;
                    break;
                case 2:
                    f = 4.0;
                    break;
                case 3:
                    if (dsgMemClkDiv1 == 0)
                    {
                        throw new ArgumentException("Fra2.CalcDsgFrequency, dsgMemClkDiv1 == 0");
                    }
                    f = (4.0 * dsgMemClkDiv1);
                    break;
                case 4:
                    if (dsgMemClkDiv1 == 0 || dsgMemClkDiv2 == 0)
                    {
                        throw new ArgumentException("Fra2.CalcDsgFrequency, dsgMemClkDiv1 || 2 == 0");
                    }
                    f = 4.0 * dsgMemClkDiv1 * dsgMemClkDiv2;
                    break;
                case 5:
                    // HW prohibits use of this value
                    return 0;
            }

            double divFreq = vcoFrequency / f;

            // The divided clock is multiplied by 2^dsgStep and divided by 32768, the table length
            // LoadSignalTable uses. For example, 16 MHz with dsgDiv 2 gives 4 MHz, and step 3
            // gives 4 MHz × 8 / 32768 = 976.5625 Hz.
            int t = 1 << dsgStep;
            double retVal = (divFreq * (double)t) / 32768.0;
            return retVal;
        }

        #endregion
    }
}
