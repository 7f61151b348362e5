// Stand-in for the SCAN250 scan generator module (an ATS module, group 26) and the linear scan
// objects that run with it (group 12: 4 sampled by the ADC164, 5 by the ADC750): its EEPROM on the
// ATS bus (the trims its initialization writes, at mid scale: none), the scan generator keeps its
// settings as set (a settings list applied sets the value of each element's index); a
// linear scan applies its settings list to its scan generator, which ramps the EI's setpoint from the
// scan's start value at its slopes (the scan rate) between the vertices its limits set (relative
// to the start), from its initial direction, until it has passed the vertices (or the start value,
// its zero crossings) its counter was loaded with. Meanwhile the ADC164 monitor samples the dummy
// cell into the buffer store's property buffers at the scan's interval, or the ADC750 converts it
// into its memory at its sample time under the soft register of its settings; then the EI's
// setpoint is back at the start value (the scan generator's output off).
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        private const short ScangenGroup = 26, LinearScanAdc164Create = 4, LinearScanHighSpeedCreate = 5;
        // Scan generator values (Scangen.ValueId_..., Scangen250.ValueId_...).
        private const int ScangenUpperLimit = 2, ScangenLowerLimit = 3, ScangenSlopeDown = 4, ScangenSlopeUp = 5, ScangenRange = 12,
            ScangenVertices = 15, ScangenInitialDirection = 19, ScangenApplySettings = 20, ScangenTerminationMode = 52, ScangenZeroCrossings = 53;
        // Linear scan values (ELinearScan, ELinearScanAdc164, ELinearScanAdcHs): the scan generator,
        // its settings, the EI's setpoint, the ADC750 and its settings, the buffer store monitor,
        // the interval (us); its parameter 0: the start value.
        private const int ScanScangen = 1, ScanScangenSettings = 2, ScanEiSetpoint = 4, ScanAdcHs = 11, ScanAdcHsSettings = 12,
            ScanBufferStore = 17, ScanInterval = 18;
        private const int ScanStartValue = 0;
        // Buffer store monitor values (EMonitorBufferStore): its property buffer container and points stored.
        private const int BufferStoreBuffer = 70, BufferStoreNrOfPoints = 71;

        /// <summary>The SCAN250's EEPROM: the header of module type 4 (revision, memory type,
        /// vendor, batch, version 1.0 and serial as the instrument's), layout version 0, its sixteen
        /// trim DACs and two digipots at mid scale (no trim).</summary>
        private byte[] _scan250Eeprom;

        private byte[] Scan250Eeprom
        {
            get
            {
                if (_scan250Eeprom == null)
                {
                    byte[] e = (byte[])Eeprom.Clone();
                    e[5] = 4;
                    for (int i = 13; i < e.Length; i++)
                        e[i] = 0;
                    for (int i = 13 + 2; i < 13 + 20; i++)
                        e[i] = 128;
                    SetChecksum(e);
                    _scan250Eeprom = e;
                }
                return _scan250Eeprom;
            }
        }

        private void AddScan250Functions()
        {
            // The scan generator: create 0 (handle), release 1, values get 2/set 3; the linear scans.
            AddCreate(ScangenGroup, 0, 0);
            AddRelease(ScangenGroup, 1);
            AddGetSet(ScangenGroup, 2, 3);
            AddCreate(12, LinearScanAdc164Create, 0);
            AddCreate(12, LinearScanHighSpeedCreate, 0);
        }

        private static bool IsLinearScan(EmbeddedObject o)
        {
            return o.Group == 12 && (o.CreateFunction == LinearScanAdc164Create || o.CreateFunction == LinearScanHighSpeedCreate);
        }

        /// <summary>A linear scan's command state (done once run) and release.</summary>
        private bool GetScan250Value(EmbeddedObject o, int index, ref byte[] value)
        {
            return IsLinearScan(o) && GetRunStateValue(o, index, ref value);
        }

        /// <summary>A settings list applied to the scan generator.</summary>
        private bool SetScan250Value(EmbeddedObject o, int index, byte[] value)
        {
            if (o.Group != ScangenGroup || index != ScangenApplySettings)
                return false;
            ApplyAdc750Settings(o, Find(BitConverter.ToInt32(value, 0)));
            return true;
        }

        /// <summary>The volts of a limit word: -5 V at 0 to 5 V at 65536.</summary>
        private static double ScangenLimitVolt(long word)
        {
            return (word & 0xffff) / 65536.0 * 10 - 5;
        }

        /// <summary>The scan rate of a slope word in the scan generator's range (0.1 V/s times ten to the range).</summary>
        private static double ScangenRate(EmbeddedObject scangen, int slopeIndex)
        {
            return (scangen.IntValue(slopeIndex) & 0xffff) / 65535.0 * 0.1 * Math.Pow(10, scangen.IntValue(ScangenRange) & 0xff);
        }

        /// <summary>The legs the scan generator ramps (from, to, relative to the start value): from
        /// 0 in its initial direction to a vertex and between the vertices, until the last vertex
        /// counted or, in zero crossing mode, the last crossing of 0.</summary>
        private static List<double[]> ScangenLegs(EmbeddedObject scangen)
        {
            List<double[]> legs = new List<double[]>();
            double upper = ScangenLimitVolt(scangen.IntValue(ScangenUpperLimit)), lower = ScangenLimitVolt(scangen.IntValue(ScangenLowerLimit));
            bool zeroCrossings = (scangen.IntValue(ScangenTerminationMode) & 0xff) == 0;
            long stops = (scangen.IntValue(zeroCrossings ? ScangenZeroCrossings : ScangenVertices) & 0xffff);
            bool up = (scangen.IntValue(ScangenInitialDirection) & 0xff) != 0;
            double e = 0;
            long counted = 0;
            while (counted < stops && legs.Count < 4 * stops + 2)
            {
                double vertex = up ? upper : lower;
                if (zeroCrossings && (e - 0) * (vertex - 0) < 0 && ++counted == stops)
                    vertex = 0;
                else if (!zeroCrossings)
                    counted++;
                legs.Add(new[] { e, vertex });
                e = vertex;
                up = !up;
            }
            return legs;
        }

        /// <summary>Runs a linear scan: its settings applied to its scan generator, the ramp sampled
        /// at the interval of its ADC.</summary>
        private void RunLinearScan(EmbeddedObject fh)
        {
            EmbeddedObject scangen = Find(fh.IntValue(ScanScangen));
            EmbeddedObject setpoint = Find(fh.IntValue(ScanEiSetpoint));
            if (scangen == null || setpoint == null)
                return;
            ApplyAdc750Settings(scangen, Find(fh.IntValue(ScanScangenSettings)));
            List<double[]> legs = ScangenLegs(scangen);
            double upRate = ScangenRate(scangen, ScangenSlopeUp), downRate = ScangenRate(scangen, ScangenSlopeDown);
            double start = Number(fh, ScanStartValue);
            double duration = 0;
            foreach (double[] leg in legs)
                duration += Math.Abs(leg[1] - leg[0]) / (leg[1] > leg[0] ? upRate : downRate);

            EmbeddedObject store = fh.CreateFunction == LinearScanAdc164Create ? Find(fh.IntValue(ScanBufferStore)) : null;
            EmbeddedObject collection = store == null ? null : Find(store.IntValue(BufferStoreBuffer));
            EmbeddedObject adc = fh.CreateFunction == LinearScanHighSpeedCreate ? Find(fh.IntValue(ScanAdcHs)) : null;
            if (!IsAdc750(adc))
                adc = null;
            if (adc != null)
                ApplyAdc750Settings(adc, Find(fh.IntValue(ScanAdcHsSettings)));
            double interval = adc != null ? Adc750SampleTime(adc) : fh.IntValue(ScanInterval) * 1e-6;
            int points = interval > 0 && !double.IsNaN(duration) && !double.IsInfinity(duration) ? (int)Math.Floor(duration / interval + 1e-9) : 0;
            points = Math.Min(points, adc != null ? AdcMemory(adc).Length : BufferCapacity(collection));

            for (int i = 1; i <= points; i++)
            {
                SetSetpoint(setpoint.Handle, start + ScangenOutput(legs, upRate, downRate, i * interval));
                if (adc != null)
                    AdcMemory(adc)[i - 1] = Adc750Word(adc);
                else
                    AppendSample(collection, i * interval);
            }
            if (adc != null)
                _adcPointer[adc.Handle] = points;
            if (store != null)
                store.Values[BufferStoreNrOfPoints] = Pad(BitConverter.GetBytes(points));
            SetSetpoint(setpoint.Handle, start);
        }

        /// <summary>The scan generator's output a time after its start, along its legs.</summary>
        private static double ScangenOutput(List<double[]> legs, double upRate, double downRate, double time)
        {
            double e = 0;
            foreach (double[] leg in legs)
            {
                double rate = leg[1] > leg[0] ? upRate : downRate;
                double legTime = Math.Abs(leg[1] - leg[0]) / rate;
                if (time <= legTime)
                    return leg[0] + Math.Sign(leg[1] - leg[0]) * rate * time;
                time -= legTime;
                e = leg[1];
            }
            return e;
        }
    }
}
