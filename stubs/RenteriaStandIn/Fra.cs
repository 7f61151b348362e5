// Stand-in for the FRA2 impedance module on the instrument's board (group 15): its settings kept
// as set (gains, points, periods, dividers, offsets, the DSG frequency and amplitude), and its
// acquisition, which samples the dummy cell under the DSG's sine: channel 1 the cell's AC
// potential, channel 2 the current follower's output (the AC current over the current range),
// each at its gain as the ADC's raw sums (5 V over 4096 counts a conversion).
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        private const short Fra2Group = 15;
        // FRA2 values (Fra2.InternalMethod / Fra2.ValueId).
        private const int FraVcoLocked = 6, FraOverload1 = 8, FraOverload2 = 9, FraBusy = 10, FraGain1 = 14, FraGain2 = 15,
            FraPresent = 19, FraPeriods = 22, FraPointsPerPeriod = 23, FraAddsPerPoint = 24, FraReadRawdata = 54,
            FraCyclesInAverage = 56, FraAmplitude = 51;
        /// <summary>The DSG output drives the PGSTAT's FRA input, which takes a tenth of it.</summary>
        private const double FraDsgToSetpoint = 0.1;

        private void AddFra2Functions()
        {
            // The FRA2 object: create 0 (handle), release 1, values get 2/set 3.
            AddCreate(Fra2Group, 0, 0);
            AddRelease(Fra2Group, 1);
            AddGetSet(Fra2Group, 2, 3);
            // Its register pairs (handle, value 1, value 2, result), each get reading what its set
            // wrote: memory clock dividers get 6/set 7, DSG step 9/10, low frequency filter 15/11,
            // offset DACs 13/14, ADC conversion speed 20/19.
            foreach (short[] pair in new[] { new short[] { 6, 7 }, new short[] { 9, 10 }, new short[] { 15, 11 }, new short[] { 13, 14 }, new short[] { 20, 19 } })
            {
                int register = -1000 - pair[1];
                Add(Fra2Group, pair[1], a =>
                {
                    EmbeddedObject o = Find(a.Int(0));
                    if (o != null)
                        o.Values[register] = Pad(BitConverter.GetBytes(((long)a.Int(2) << 32) | (uint)a.Int(1)));
                    return Result(a, 3, o == null ? E_NOINTERFACE : S_OK);
                });
                Add(Fra2Group, pair[0], a =>
                {
                    EmbeddedObject o = Find(a.Int(0));
                    long v = o == null ? 0 : BitConverter.ToInt64(o.Values.TryGetValue(register, out byte[] b) ? b : new byte[8], 0);
                    a.SetInt(1, (int)v);
                    a.SetInt(2, (int)(v >> 32));
                    return Result(a, 3, o == null ? E_NOINTERFACE : S_OK);
                });
            }
            // Overload samples (handle, count, duration, overload 1, overload 2, result): none on the resistor.
            Add(Fra2Group, 5, a => { a.SetInt(3, 0); a.SetInt(4, 0); return Result(a, 5, S_OK); });
            // The DSG signal table: setup 16 and close 18 (handle, result), a block of it 17 (handle, words, result).
            Add(Fra2Group, 16, a => Result(a, 1, S_OK));
            Add(Fra2Group, 17, a => Result(a, 2, S_OK));
            Add(Fra2Group, 18, a => Result(a, 1, S_OK));
        }

        private bool GetFra2Value(EmbeddedObject o, int index, ref byte[] value)
        {
            if (o.Group != Fra2Group)
                return false;
            if (index == FraPresent || index == FraVcoLocked)
                value = Pad(BitConverter.GetBytes(1));
            else if (index == FraBusy || index == FraOverload1 || index == FraOverload2)
                value = new byte[8];
            else if (index == FraCyclesInAverage)
                value = Pad(BitConverter.GetBytes(FraCycles(o)));
            else
                return false;
            return true;
        }

        private bool SetFra2Value(EmbeddedObject o, int index, byte[] value)
        {
            if (o.Group != Fra2Group || index != FraReadRawdata)
                return false;
            FraAcquire(o, Find(BitConverter.ToInt32(value, 0)), Find(BitConverter.ToInt32(value, 4)));
            return true;
        }

        /// <summary>The sine periods in the averaged data: one, the window of one period of the DSG.</summary>
        private static int FraCycles(EmbeddedObject fra)
        {
            return 1;
        }

        /// <summary>The gain of a channel's gain code (Fra2.Gain): 256 down to 2, 1, a half, none.</summary>
        private static double FraGain(long code)
        {
            if (code <= 7)
                return 256 >> (int)code;
            return code == 10 ? 1 : code == 11 ? 0.5 : 0;
        }

        /// <summary>Fills the two raw data buffers with the sums of one averaged acquisition.</summary>
        private void FraAcquire(EmbeddedObject fra, EmbeddedObject channel1, EmbeddedObject channel2)
        {
            int points = (int)(ushort)fra.IntValue(FraPointsPerPeriod);
            double sums = Math.Max(1, (int)(ushort)fra.IntValue(FraAddsPerPoint)) * Math.Max(1, (int)(ushort)fra.IntValue(FraPeriods));
            int cycles = FraCycles(fra);
            // The AC setpoint the DSG adds, and the cell's AC potential and current at its peak.
            double potential = 0, current = 0;
            if (Ei(EiCellOnOff) != 0)
                Respond(fra.DoubleValue(FraAmplitude) * FraDsgToSetpoint * (Ei(EiMode) == 1 ? CurrentRangeAmpere() : 1), out potential, out current);
            double[] peaks = { potential * FraGain(fra.IntValue(FraGain1)), current / CurrentRangeAmpere() * FraGain(fra.IntValue(FraGain2)) };
            EmbeddedObject[] buffers = { channel1, channel2 };
            for (int c = 0; c < 2; c++)
            {
                if (buffers[c] == null)
                    continue;
                buffers[c].Grow(4 * points);
                for (int i = 0; i < points; i++)
                {
                    // The ADC holds +-2.5 V; its sums count 4096 / 5 V, inverted.
                    double volt = Math.Max(-2.5, Math.Min(2.5, peaks[c] * Math.Sin(2 * Math.PI * cycles * i / points)));
                    BitConverter.GetBytes((int)Math.Round(-volt * 4096 / 5 * sums)).CopyTo(buffers[c].Buffer, 4 * i);
                }
                buffers[c].MarkWritten(4 * points);
            }
        }
    }
}
