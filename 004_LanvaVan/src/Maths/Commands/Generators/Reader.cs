/*
 * Converts a set of files that share a base name into lists of doubles. These are an .icw settings
 * file, .cv1/.cv2 raw words, .cv3 and .cv5 when the settings enable them, and a .bcw text file.
 * Each 32-bit raw word carries a 16-bit value in its low half and bit fields above it for scan
 * code, gain, integrator range and current range; GpesConstant holds the masks and lookup tables.
 * A GpesCalc chosen by measurement mode pairs two IGpesPropCalc converters, one for CV1 words and
 * one for CV2 words, and these work against an instrument model. Convert reads the settings, the
 * header and the samples, splits the samples into scans using scan codes, and then checks one scan
 * against the .bcw values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using LanvaVan.Renteria;
using LanvaVan.Utils;

namespace LanvaVan.Maths.Commands.Generators
{
    /// <summary>
    /// Bits 22-23 hold a scan code, 24-25 the gain index, 26-27 the integrator range index and
    /// 28-31 the current range index. Each field is masked, then shifted down to a zero-based
    /// index. Example: 0x21000000 gives gain index 1 (Gain_10) and current index 2 (CR08_100mA).
    /// </summary>
    internal static class GpesConstant
    {
        public const uint SCAN_MASK = 0x00C00000;
        public const uint GAIN_MASK = 0x03000000;
        public const uint INT_RANGE_MASK = 0x0C000000;
        public const uint CURR_RANGE_MASK = 0xF0000000;
        public const int SCAN_SHIFT = 22;
        public const int GAIN_SHIFT = 24;
        public const int INT_RANGE_SHIFT = 26;
        public const int CURR_RANGE_SHIFT = 28;
        /// <summary>
        /// Indexed by the integrator range field, which runs from 0 to 3.
        /// </summary>
        public static readonly double[] AdcIntegratorValue = new double[] { 10d, 1d, 0.1, 0.01 };
        public static readonly ADCGain[] AdcGainValue = new ADCGain[] { ADCGain.Gain_1, ADCGain.Gain_10, ADCGain.Gain_100, ADCGain.Gain_1000 };
        /// <summary>
        /// The table has twelve entries, while the current range field is four bits wide, so only
        /// field values 0 to 11 have an entry. GalGpesCalc also indexes this table with the
        /// settings' CurrentRangeIndex.
        /// </summary>
        public static readonly CurrentRange[] AdcCurrentValue = new CurrentRange[]
        {
            CurrentRange.CR06_10A,
            CurrentRange.CR07_1A,
            CurrentRange.CR08_100mA,
            CurrentRange.CR09_10mA,
            CurrentRange.CR10_1mA,
            CurrentRange.CR11_100uA,
            CurrentRange.CR12_10uA,
            CurrentRange.CR13_1uA,
            CurrentRange.CR14_100nA,
            CurrentRange.CR15_10nA,
            CurrentRange.CR16_1nA,
            CurrentRange.CR17_100pA
        };
    }

    internal class DacVoltGpesPropCalc : IGpesPropCalc
    {
        private readonly SetpointCalculator _calc;
        private readonly Setpoint _sp;

        public DacVoltGpesPropCalc(Instrument instr, SetpointCalculator c)
        {
            _calc = c;
            // The dynamic setpoint object is looked up once here and reused for every sample.
            _sp = _calc.FindHEISetpoint(instr.ElectrochemicalInterface.HEISetpointControl.SetpointDynamic);
        }

        public double Calc(uint next)
        {
            // Casting to short makes 0xFFFF read as -1 rather than 65535.
            short raw = (short)(next & 0xffff);
            // Order matters: the raw value is written into the setpoint first, and only then is
            // the calculator's Setpoint read. Each call therefore overwrites the previous sample's
            // state in the shared SetpointCalculator.
            _sp.SetRawDataValue(raw);
            return _calc.Setpoint;
        }
    }

    internal class AdcVoltGpesPropCalc : IGpesPropCalc
    {
        private readonly HRawPropertyAdc164 _cp;

        public AdcVoltGpesPropCalc(Instrument instr)
        {
            // Uses the raw ADC property of the potential signal; the `as` cast yields null if that
            // property has another type.
            _cp = instr.Signals.RawProperties[SystemSignal.Potential] as HRawPropertyAdc164;
        }

        public double Calc(uint next)
        {
            // Unlike the DAC path, the low 16 bits stay unsigned here; the gain field picks one of
            // the four gains in AdcGainValue.
            ushort raw = (ushort)(next & 0xffff);
            ushort gainIndex = (ushort)((next & GpesConstant.GAIN_MASK) >> GpesConstant.GAIN_SHIFT);
            var sample = new Adc164RawSample(GpesConstant.AdcGainValue[gainIndex], raw);
            return _cp.CalculateValue(sample);
        }
    }
    internal class ScanGenVoltGpesPropCalc : IGpesPropCalc
    {
        private readonly double _adcMulX;
        private readonly AdcVoltGpesPropCalc _volt;

        public ScanGenVoltGpesPropCalc(Instrument instr, double mulx)
        {
            // The multiplier is stored negated, so Calc returns minus mulx times the ADC voltage.
            // With mulx 2 and a voltage of 0.5, the result is -1.0.
            _adcMulX = -mulx;
            _volt = new AdcVoltGpesPropCalc(instr);
        }

        public double Calc(uint next)
        {
            return _adcMulX * _volt.Calc(next);
        }
    }
    internal class PotCurrentGpesPropCalc : IGpesPropCalc
    {
        private readonly HCalcCurrentProperty _cp;
        private readonly bool _ecdOn;
        private readonly bool _isBooster20A;

        public PotCurrentGpesPropCalc(Instrument instr, GpesIcwParser icw)
        {
            _cp = instr.Signals.SearchProperty(SystemSignal.Current) as HCalcCurrentProperty;
            _ecdOn = icw.EcdOn;
            _isBooster20A = icw.IsBooster20A;
        }

        public virtual double Calc(uint next)
        {
            ushort raw = (ushort)(next & 0xffff);
            ushort gainIndex = (ushort)((next & GpesConstant.GAIN_MASK) >> GpesConstant.GAIN_SHIFT);
            ADCGain gain = GpesConstant.AdcGainValue[gainIndex];
            ushort currentIndex = (ushort)((next & GpesConstant.CURR_RANGE_MASK) >> GpesConstant.CURR_RANGE_SHIFT);
            // When the 20 A booster flag is set, the current range field is ignored and CR05_20A
            // is used for every sample.
            CurrentRange cir = _isBooster20A ? CurrentRange.CR05_20A : GpesConstant.AdcCurrentValue[currentIndex];
            var sample = new Adc164RawCrSample(cir, gain, raw);
            // The EcdOn flag from the settings is applied to the inner sample before GetValue2
            // computes the current.
            sample.adc164RawSample.EcdOn = _ecdOn;
            return _cp.GetValue2(sample);
        }
    }
    internal class PotCurrentIntegrationGpesPropCalc : PotCurrentGpesPropCalc
    {
        private readonly double _currentMul;

        public PotCurrentIntegrationGpesPropCalc(Instrument instr, GpesIcwParser icw) : base(instr, icw)
        {
            _currentMul = icw.CurrentIntegrationMultiplier;
        }

        public override double Calc(uint next)
        {
            // Uses the same bits as INT_RANGE_MASK and INT_RANGE_SHIFT. The base current is scaled
            // by the integrator value and the multiplier from the settings: with field 2 (0.1) and
            // multiplier 5, a base value of 0.4 gives 0.4 × 0.1 × 5 = 0.2.
            ushort intRangeIndex = (ushort)((next & 0x0c000000) >> 26);
            return base.Calc(next) * GpesConstant.AdcIntegratorValue[intRangeIndex] * _currentMul;
        }
    }

    internal class GalVoltGpesPropCalc : IGpesPropCalc
    {
        private readonly HRawPropertyAdc164 _cp;

        public GalVoltGpesPropCalc(Instrument instr)
        {
            _cp = instr.Signals.RawProperties[SystemSignal.Potential] as HRawPropertyAdc164;
        }

        public double Calc(uint next)
        {
            ushort raw = (ushort)(next & 0xffff);
            ushort gainIndex = (ushort)((next & GpesConstant.GAIN_MASK) >> GpesConstant.GAIN_SHIFT);
            var sample = new Adc164RawSample(GpesConstant.AdcGainValue[gainIndex], raw);
            // Same conversion as AdcVoltGpesPropCalc, but with the sign inverted.
            return -_cp.CalculateValue(sample);
        }
    }

    /// <summary>
    /// Subclasses must assign _calc before calling Init, because Init reads it. They must also
    /// assign _cv2Calc themselves, since Init only sets _cv1Calc.
    /// </summary>
    internal abstract class GpesCalc
    {
        protected SetpointCalculator _calc;
        protected IGpesPropCalc _cv1Calc;
        protected IGpesPropCalc _cv2Calc;

        protected void Init(Instrument instr, GpesIcwParser icw)
        {
            // Writes the settings' VoltageOffset into the static setpoint of the same calculator
            // that DacVoltGpesPropCalc later reads from.
            _calc.FindHEISetpoint(instr.ElectrochemicalInterface.HEISetpointControl.SetpointStatic).Value = icw.VoltageOffset;
            // Scan-generator runs convert CV1 through the ADC scaled by AdcMulX; every other
            // sub-technique converts CV1 through the DAC setpoint.
            if (icw.CV_SubTech != CV_SubTech.SCANGEN)
            {
                _cv1Calc = new DacVoltGpesPropCalc(instr, _calc);
            }
            else
            {
                _cv1Calc = new ScanGenVoltGpesPropCalc(instr, icw.AdcMulX);
            }
        }

        public double CalcCV1(uint next)
        {
            return _cv1Calc.Calc(next);
        }

        public double CalcCV2(uint next)
        {
            return _cv2Calc.Calc(next);
        }
    }
    
    internal class PotGpesCalc : GpesCalc
    {
        public PotGpesCalc(Instrument instr, GpesIcwParser icw)
        {
            _calc = new SetpointCalculator(instr.ElectrochemicalInterface, false, ActiveEI.PrimaryEI);
            Init(instr, icw);
            // Only CV with the current-integration sub-technique adds integrator scaling to CV2;
            // all other potentiostatic cases use the plain current conversion.
            bool b = icw.ITechnique == ITechnique.CV && icw.CV_SubTech == CV_SubTech.CurrentIntegration;
            _cv2Calc = b ? new PotCurrentIntegrationGpesPropCalc(instr, icw) : new PotCurrentGpesPropCalc(instr, icw);
        }
    }
    
    internal class GalGpesCalc : GpesCalc
    {
        public GalGpesCalc(Instrument instr, GpesIcwParser icw)
        {
            // The galvanostatic calculator is built with the current range chosen in the settings,
            // not the one carried in each word.
            _calc = new SetpointCalculator(instr.ElectrochemicalInterface, Mode.Galvanostatic, GpesConstant.AdcCurrentValue[icw.CurrentRangeIndex], false, ActiveEI.PrimaryEI);

            Init(instr, icw);
            // In galvanostatic mode CV2 holds a potential, which GalVoltGpesPropCalc negates.
            _cv2Calc = new GalVoltGpesPropCalc(instr);
        }
    }

    internal class Gpes2NovaRawDataConverter
    {
        /// <summary>
        /// Mirrors five 32-bit header fields, which ReadHeader fills in file order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Header
        {
            public uint _userData;
            public uint _minScanNr;
            public uint _maxScanNr;
            public uint _lastScanNr;
            public uint _lastIndexNr;
        }

        private Header _header;
        private readonly string _baseFile;
        private bool _isCircular;
        private Instrument _instrument;
        private GpesCalc _gc;
        /// <summary>
        /// BcwSignals holds the reference columns from the .bcw file. Signals holds the converted
        /// signals in the order CV1, CV2, then CV3 and RPM when enabled. ScanNumbers gives each
        /// sample its scan number.
        /// </summary>
        private List<List<double>> _bcwSignals = new List<List<double>>();
        private List<List<double>> _signals = new List<List<double>>();
        private List<int> _scanNumbers = new List<int>();
        private readonly GpesIcwParser _icw = new GpesIcwParser();
        /// <summary>
        /// Inclusive (start, end) sample index pairs, one per scan, built from _scanCodes.
        /// </summary>
        private readonly List<Tuple<int, int>> _scanStartEnd = new List<Tuple<int, int>>();
        /// <summary>
        /// One scan code per sample, taken from either CV1 or CV2 depending on the settings.
        /// </summary>
        private readonly List<int> _scanCodes = new List<int>();

        public Gpes2NovaRawDataConverter(string filename)
        {
            if (File.Exists(filename))
            {

                // Base path without extension; the sibling files are found by appending their
                // extensions. It is only set when the given file exists.
                _baseFile = Path.GetDirectoryName(filename) + Path.DirectorySeparatorChar +
                                 Path.GetFileNameWithoutExtension(filename);
                EcoTrace.TraceVerbose("Gpes2NovaRawDataConverter converting {0}", filename, ".ctor");
            }
            else
            {
                EcoTrace.TraceError("File {0} does not exist.", filename, ".ctor");
            }
            // Both flags stay false until Validate runs at the end of Convert.
            Validated = false;
            SecondSignalValidated = false;
        }

        public bool Validated { get; set; }
        public bool SecondSignalValidated { get; set; }
        public bool SecondSignal
        {
            get
            {
                return _icw.SecondSignal;
            }
        }
        public bool IsCurrentIntegration
        {
            get { return _icw.ITechnique == ITechnique.CV && _icw.CV_SubTech == CV_SubTech.CurrentIntegration; }
        }

        public List<int> ScanNumbers
        {
            get { return _scanNumbers; }
            set { _scanNumbers = value; }
        }

        public List<List<double>> Signals
        {
            get { return _signals; }
            set { _signals = value; }
        }

        public List<List<double>> BcwSignals
        {
            get { return _bcwSignals; }
            set { _bcwSignals = value; }
        }

        private int ReadHeader(byte[] bytes, out Header h)
        {
            h = new Header();
            // There are six 4-byte fields: five are read and the sixth is skipped. The returned 24
            // is used as the sample offset in every .cv file.
            int hsize = 4 + 4 + 4 + 4 + 4 + 4;
            int index = 0;
            h._userData = BitConverter.ToUInt32(bytes, index);
            index += sizeof(uint);
            h._minScanNr = BitConverter.ToUInt32(bytes, index);
            index += sizeof(uint);
            h._maxScanNr = BitConverter.ToUInt32(bytes, index);
            index += sizeof(uint);
            h._lastScanNr = BitConverter.ToUInt32(bytes, index);
            index += sizeof(uint);
            h._lastIndexNr = BitConverter.ToUInt32(bytes, index);
            index += sizeof(uint);
            index += sizeof(uint);
            return hsize;
        }

        private void ReadBcwFile()
        {
            string fname = (_baseFile + ".bcw");
            if (!File.Exists(fname))
            {
                EcoTrace.TraceError("File {0} not found.", fname, "ReadBcwFile");
            }

            try
            {
                string[] lines = File.ReadAllLines(fname);
                // Two columns are read, or three when a second signal was recorded.
                int nSignals = _icw.SecondSignal ? 3 : 2;
                for (int s = 0; s < nSignals; s++)
                {
                    BcwSignals.Add(new List<double>());
                }
                // The first two lines are skipped. Each further line is split on spaces, and its
                // first nSignals columns are parsed with the invariant culture, so '.' is the
                // decimal separator.
                for (int l = 2; l < lines.Length; l++)
                {
                    string[] pieces = lines[l].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int s = 0; s < nSignals; s++)
                    {
                        BcwSignals[s].Add(double.Parse(pieces[s], CultureInfo.InvariantCulture));
                    }
                }
            }
            catch (IOException e)
            {
                // A missing or unreadable file raises an IOException (FileNotFoundException is
                // one) and is only logged. If ReadAllLines itself failed, no columns were added.
                EcoTrace.TraceWarning(e.Message, null, "ReadBcwFile");
            }
        }

        private void CreateInstrument()
        {
            // The model is a PGSTAT30 with an ECD module; the property calculators read their
            // signal properties from it.
            _instrument = RenteriaFactory.CreateInstrument(RenteriaModule.PGSTAT30,new[] { RenteriaModule.ECD });
        }

        private void ScanStartEnd()
        {
            // Code 3 opens a scan and code 2 closes it. Example: codes [0,3,0,0,2,0,3,0] give
            // (1,4), and then after the loop (6,7). A 3 arriving while a scan is open closes that
            // scan one sample earlier: [3,0,3,0,2] gives (0,1) and (2,4).
            int start = -1;
            int end = -1;
            for (int i = 0; i < _scanCodes.Count; i++)
            {
                if (_scanCodes[i] == 3)
                {
                    if (start != -1)
                    {
                        _scanStartEnd.Add(Tuple.Create(start, i - 1));
                    }
                    start = i;
                }
                else if (_scanCodes[i] == 2)
                {
                    if (start != -1)
                    {
                        _scanStartEnd.Add(Tuple.Create(start, i));
                    }
                    else
                    {
                        // A 2 with no open scan marks the end of a scan that began before index 0;
                        // only the last such index is kept.
                        end = i;
                    }
                    start = -1;
                }
            }
            // An open scan after such an end means the data wraps around. Codes [0,2,0,3,0] give
            // end 1 and start 3, so _isCircular is set and (3,1) is added.
            if (end != -1 && start != -1 && end < start)
            {
                _isCircular = true;
                _scanStartEnd.Add(Tuple.Create(start, end));
            }
            else if (start != -1)
            {
                // A scan still open at the end runs to the last sample.
                _scanStartEnd.Add(Tuple.Create(start, _scanCodes.Count - 1));
            }
        }

        private void ExtractScans()
        {
            ScanStartEnd();
            if (!_isCircular) //easy case
            {
                var scanNr = new List<int>();
                // Scans are numbered in order starting from the header's minimum scan number.
                // Samples outside any scan get scan number -1 so indices stay aligned.
                int count = (int)_header._minScanNr;
                // Example: a minimum scan number of 1 with ranges (1,4) and (6,7) gives
                // [-1,1,1,1,1,-1,2,2]. Samples after the last range get no entry, so ScanNumbers
                // can be shorter than the signals.
                foreach (Tuple<int, int> sse in _scanStartEnd)
                {
                    while (scanNr.Count < sse.Item1)
                    {
                        scanNr.Add(-1);
                    }
                    for (int i = 0; i < sse.Item2 - sse.Item1 + 1; i++)
                    {
                        scanNr.Add(count);
                    }
                    count++;
                }
                ScanNumbers = scanNr;
            }
            else
            {
                // In this case ScanNumbers keeps its current value.
                EcoTrace.TraceVerbose("\tCircular buffer not implemented yet.", null, "ExtractScans");
            }
        }

        public void Convert()
        {
            // Order matters. The settings come first because mode, flags and sub-technique steer
            // every later step. The header must be read before conversion because it gives the
            // sample count. Both ConvertCV calls must run before ExtractScans, since one of them
            // fills _scanCodes.
            _icw.Read(_baseFile + ".icw");
            CreateInstrument();
            if (_icw.M_Mode == M_MODE.POTENTIOSTAT)
            {
                _gc = new PotGpesCalc(_instrument, _icw);
            }
            else //GALVANOSTAT
            {
                _gc = new GalGpesCalc(_instrument, _icw);
            }
            byte[] bytesCV1 = ReadFile(_baseFile + ".cv1");
            byte[] bytesCV2 = ReadFile(_baseFile + ".cv2");
            int hSize = ExtractHeader(bytesCV1, bytesCV2);
            List<double> signalCV1 = ConvertCV1(bytesCV1, hSize);
            List<double> signalCV2 = ConvertCV2(bytesCV2, hSize);
            ExtractScans();
            // For scan-generator runs, samples after the last scan's end are dropped from CV1 and
            // CV2. Example: with 100 samples and the last scan ending at 89, indices 90 to 99 are
            // removed.
            if (_icw.CV_SubTech == CV_SubTech.SCANGEN && !_isCircular)
            {
                int end = _scanStartEnd.Last().Item2;
                if (end < (signalCV1.Count - 1))
                {
                    signalCV1.RemoveRange(end + 1, signalCV1.Count - end - 1);
                    signalCV2.RemoveRange(end + 1, signalCV2.Count - end - 1);
                }
            }
            // Index positions matter: Validate compares Signals[0], [1] and [2] with the matching
            // .bcw columns.
            Signals.Add(signalCV1);
            Signals.Add(signalCV2);
            if (_icw.SecondSignal)
            {
                byte[] bytesCV3 = ReadFile(_baseFile + ".cv3");
                List<double> signalCV3 = ConvertCV3(bytesCV3, hSize);
                Signals.Add(signalCV3);
            }
            if (_icw.HydrodynamicLSV)
            {
                byte[] bytesCV5 = ReadFile(_baseFile + ".cv5");
                List<double> signalCV5 = ExtractRPM(bytesCV5, hSize);
                Signals.Add(signalCV5);
            }
            Validate();
        }

        private byte[] ReadFile(string filename)
        {
            if (!File.Exists(filename))
            {
                // This only logs; ReadAllBytes still runs and throws FileNotFoundException for a
                // missing file.
                EcoTrace.TraceError("File {0} not found.", filename, "ReadFile");
            }
            return File.ReadAllBytes(filename);
        }

        private int ExtractHeader(byte[] bytesCV1, byte[] bytesCV2)
        {
            // The header comes from the same file that supplies the scan codes: CV1 for fast scan
            // or scan generator, otherwise CV2.
            int hSize = (_icw.FastScan || _icw.CV_SubTech == CV_SubTech.SCANGEN) ? ReadHeader(bytesCV1, out _header) : ReadHeader(bytesCV2, out _header);
            EcoTrace.TraceVerbose("\tUser selected scan {0}", _header._userData, nameof(ExtractHeader));
            EcoTrace.TraceVerbose("\tMinimum scan number {0}", _header._minScanNr, nameof(ExtractHeader));
            EcoTrace.TraceVerbose("\tMaximum scan number {0}", _header._maxScanNr, nameof(ExtractHeader));
            EcoTrace.TraceVerbose("\tLast scan number {0}", _header._lastScanNr, nameof(ExtractHeader));
            EcoTrace.TraceVerbose("\tLast data point index {0}", _header._lastIndexNr, nameof(ExtractHeader));
            return hSize;
        }

        private List<double> ConvertCV1(byte[] bytes, int offset)
        {
            var lastIndex = (int)_header._lastIndexNr;
            var rawData = new List<double>();
            int off = offset;
            // Reads _lastIndexNr words of 4 bytes each, starting at the header offset, and
            // converts each one with CalcCV1.
            for (int i = 0; i < lastIndex; i++)
            {
                uint next = BitConverter.ToUInt32(bytes, off); off += 4;
                // Scan codes come from CV1 only in fast-scan or scan-generator runs, and
                // ConvertCV2 takes them in every other case, so exactly one of the two fills
                // _scanCodes.
                if (_icw.FastScan || _icw.CV_SubTech == CV_SubTech.SCANGEN)
                {
                    ushort scanCode = (ushort)((next & GpesConstant.SCAN_MASK) >> GpesConstant.SCAN_SHIFT);
                    _scanCodes.Add(scanCode);
                }
                rawData.Add(_gc.CalcCV1(next));
            }
            return rawData;
        }

        private List<double> ConvertCV2(byte[] bytes, int offset)
        {
            var lastIndex = (int)_header._lastIndexNr;
            var rawData = new List<double>();
            int off = offset;
            for (int i = 0; i < lastIndex; i++)
            {
                uint next = BitConverter.ToUInt32(bytes, off); off += 4;
                if (!_icw.FastScan && _icw.CV_SubTech != CV_SubTech.SCANGEN)
                {
                    ushort intRangeIndex = (ushort)((next & GpesConstant.SCAN_MASK) >> GpesConstant.SCAN_SHIFT);
                    _scanCodes.Add(intRangeIndex);
                }
                rawData.Add(_gc.CalcCV2(next));
            }
            return rawData;
        }

        private List<double> ConvertCV3(byte[] bytes, int offset)
        {
            var lastIndex = (int)_header._lastIndexNr;
            var rawData = new List<double>();
            int off = offset;
            if (!_icw.CurrentDataHint)
            {
                var calc = new AdcVoltGpesPropCalc(_instrument);
                for (int i = 0; i < lastIndex; i++)
                {
                    uint next = BitConverter.ToUInt32(bytes, off); off += 4;
                    // The ADC value is scaled and shifted by the settings: 0.2 with multiplier 10
                    // and offset 1 gives 3.0. When CurrentDataHint is set, the words are converted
                    // as currents instead, using the same settings as CV2.
                    double time = calc.Calc(next) * _icw.SecondSignalMultiplier + _icw.SecondSignalOffset;
                    rawData.Add(time);
                }
            }
            else
            {
                var calc = new PotCurrentGpesPropCalc(_instrument, _icw);
                for (int i = 0; i < lastIndex; i++)
                {
                    uint next = BitConverter.ToUInt32(bytes, off); off += 4;
                    double time = calc.Calc(next);
                    rawData.Add(time);
                }
            }
            return rawData;
        }

        private List<double> ExtractRPM(byte[] bytes, int offset)
        {
            // There is one RPM word per scan, from the minimum to the maximum scan number
            // inclusive: scans 1 to 3 give three values.
            int nParticipants = (int)((_header._maxScanNr - _header._minScanNr) + 1);
            List<double> signalCV5 = new List<double>();
            //CV5 is one per scan, and contains the RPM.
            int off = offset - 4; //The .icw file when saving includes an extra data point, so skip past it by offseting backwards.
            for (int i = 0; i < nParticipants; i++)
            {
                uint next = BitConverter.ToUInt32(bytes, off); off += 4;
                // The low 16 bits are reinterpreted as signed, divided by 3276.8 and multiplied by
                // 1000. Raw 16384 gives 5, stored as 5000, while 0xC000 reads as -16384 and gives
                // -5000.
                double RPM = BitConverter.ToInt16(BitConverter.GetBytes((ushort)(next & 0xFFFF)), 0) / 3276.8;
                signalCV5.Add(RPM * 1000);
            }
            var scanRPM = new List<double>();
            if (!_isCircular)
            {
                int index = 0;
                // Each per-scan RPM is repeated once per sample in that scan so the output lines
                // up with the other signals; samples outside any scan get NaN.
                foreach (Tuple<int, int> sse in _scanStartEnd)
                {
                    // Uses the same expansion as ExtractScans. Indices before each scan get NaN,
                    // and in the circular case an empty list is returned.
                    while (scanRPM.Count < sse.Item1)
                    {
                        scanRPM.Add(double.NaN);
                    }
                    for (int j = 0; j < sse.Item2 - sse.Item1 + 1; j++)
                    {
                        scanRPM.Add(signalCV5[index]);
                    }
                    index++;
                }
            }
            else
            {
                EcoTrace.TraceVerbose("\tCircular buffer not implemented yet.", null, "ExtractRPM");
            }
            return scanRPM;
        }

        private bool CompareValuesForScan(int scanNr, int signalIndex)
        {
            // Pairs each converted value with its scan number and keeps the samples of scanNr in
            // order, then pairs those with the .bcw column. Zip stops at the shorter sequence, so
            // extra samples on either side are ignored.
            var diffs = Signals[signalIndex].Zip(ScanNumbers, (m, s) => new { Value = m, ScanNr = s })
                                            .Where(z => z.ScanNr == scanNr)
                                            .Zip(BcwSignals[signalIndex], (s, k) =>
                                                k != 0
                                                    ? Math.Abs((s.Value - k) / k)
                                                    : Math.Abs(s.Value - k));
            // Max throws InvalidOperationException when no sample of that scan gets paired.
            // Example: a value of 1.0002 against a reference of 1.0 differs by 2e-4, which passes
            // the 1e-3 current-integration limit but fails 1e-4.
            double max = diffs.Max();
            double threshold = IsCurrentIntegration ? 1e-3 : 1e-4;
            return max < threshold;
        }

        private void Validate()
        {
            ReadBcwFile();
            // The scan checked is the header's user-selected scan. && short-circuits, so the CV2
            // comparison runs only if CV1 matched.
            Validated = CompareValuesForScan((int)_header._userData, 0);
            Validated = Validated && CompareValuesForScan((int)_header._userData, 1);
            if (_icw.SecondSignal)
            {
                // SecondSignalValidated is updated only when a second signal exists, and it is
                // true only if CV1 and CV2 also matched.
                SecondSignalValidated = Validated && CompareValuesForScan((int)_header._userData, 2);
            }
        }
    }
}
