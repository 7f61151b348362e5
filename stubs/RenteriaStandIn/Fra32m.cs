// Stand-in for the FRA32M impedance analyser module (IA, an ATS module of type 9, group 25) of the
// second instrument: its settings kept as set, its parameter EEPROM (erased: no calibration
// stored, each cell's checksum the CRC16 the module computes), the firmware version EFM needs,
// and its acquisition: the ADC run fills the averaged buffers with the dummy cell under the DSG's
// signal (a sine, or for the custom multisine the sum of the sines at the two custom multiples of
// the DSG frequency; a tenth of the DSG amplitude is the AC setpoint): channel 1 the current
// follower output (the AC current over the current range), channel 2 the cell's AC potential, each
// at its gain over its attenuator as ADC counts (8192 a volt, inverted), over the cycles of the
// DSG frequency in the averaged data, with their minimum, maximum and mean, and its DC levels (the
// cell's current over the range, its potential). Command memory
// streams read back the averaged data, their discrete Fourier transform (the whole half spectrum,
// or DC and the DSG's frequencies) and the EEPROM.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        private const short IaGroup = 25, IaCreate = 10, IaStreamCreate = -52;
        // IA values (IA.ValueId).
        private const int IaRelease = 1, IaAdcMode = 7, IaDsgMode = 9, IaDsgFrequency = 10, IaDsgAmplitude = 11,
            IaCreateStream = 52, IaAttenuator1 = 83, IaAttenuator2 = 84, IaGain1 = 85, IaGain2 = 86, IaVersion = 90,
            IaEepromByte = 91, IaAdcBias1 = 116, IaAdcBias2 = 117, IaCyclesInAverage = 115, IaEepromChecksum = 125,
            IaCustomFactor1 = 128, IaCustomFactor2 = 129;
        private const int IaAdcRun = 1, IaAdcFinished = 2, IaCustomMultiSine = 4;
        // Command memory stream values (IAMemoryStream / IACommandMemoryStream).
        private const int IaStreamBuffer1 = 1, IaStreamBuffer2 = 2, IaStreamRelease = 5, IaStreamRead = 6, IaStreamCommand = 20;
        private const uint IaAveragedChannel1 = 0x10500000, IaAveragedChannel2 = 0x10600000, IaEepromRead = 0x16200004,
            IaFftResults1 = 0x10100000, IaFftResults2 = 0x10200000, IaFftArray1 = 0x10300000, IaFftArray2 = 0x10400000;
        // Statistics of the raw and averaged buffers: minimum, maximum, mean of channel 1, then of channel 2.
        private const int IaRawStatistics = 97, IaAveragedStatistics = 103;
        /// <summary>Firmware 1.1.6103.15875, four 16-bit fields.</summary>
        private const ulong IaFirmware = (1UL << 48) | (1UL << 32) | (6103UL << 16) | 15875UL;

        private readonly byte[] _iaEeprom = CreateIaEeprom();
        // The averaged data of the last acquisition, per channel.
        private float[][] _iaAveraged;
        // The bins of the DSG's frequencies in the averaged data.
        private long[] _iaMultiples = new long[0];

        private static byte[] CreateIaEeprom()
        {
            byte[] e = new byte[0x2000];
            for (int i = 0; i < e.Length; i++)
                e[i] = 0xFF;
            return e;
        }

        private void AddFra32mFunctions()
        {
            // The IA object: create 10 (handle), values get 12/set 13; its command memory streams
            // (created by IA value 52): values get 14/set 15.
            AddCreate(IaGroup, IaCreate, 0);
            AddGetSet(IaGroup, 12, 13);
            AddGetSet(IaGroup, 14, 15);
        }

        private static bool IsIa(EmbeddedObject o)
        {
            return o.Group == IaGroup && o.CreateFunction == IaCreate;
        }

        private bool GetFra32mValue(EmbeddedObject o, int index, ref byte[] value)
        {
            if (IsIa(o))
            {
                if (index == IaRelease)
                    Release(o.Handle);
                else if (index == IaCreateStream)
                    value = Pad(BitConverter.GetBytes(Create(IaGroup, IaStreamCreate).Handle));
                else if (index == IaVersion)
                    value = BitConverter.GetBytes(IaFirmware);
                else if (index == IaEepromByte)
                    value = Pad(new[] { _iaEeprom[BitConverter.ToInt32(value, 0) & 0x1FFF] });
                else if (index == IaEepromChecksum)
                    value = Pad(BitConverter.GetBytes((int)Crc16(_iaEeprom, BitConverter.ToInt32(value, 4), BitConverter.ToInt32(value, 0))));
                else if (index == IaAdcBias1 || index == IaAdcBias2)
                {
                    // The DC level of a channel: the cell's current over the range, or its potential.
                    double potential, current;
                    CellState(out potential, out current);
                    value = BitConverter.GetBytes(index == IaAdcBias1 ? current / CurrentRangeAmpere() : potential);
                }
                else if ((index == IaAttenuator1 || index == IaAttenuator2) && !o.Values.ContainsKey(index))
                    value = Pad(BitConverter.GetBytes(1));
                else if (index >= IaRawStatistics && index < IaAveragedStatistics + 6)
                    value = IaStatistic(index);
                else if ((index == IaGain1 || index == IaGain2) && !o.Values.ContainsKey(index))
                    value = Pad(BitConverter.GetBytes(1f));
                else
                    return false;
                return true;
            }
            if (o.Group != IaGroup || o.CreateFunction != IaStreamCreate)
                return false;
            if (index == IaStreamRelease)
                Release(o.Handle);
            else if (index == IaStreamRead)
                value = Pad(BitConverter.GetBytes(IaStreamReadData(o, BitConverter.ToInt32(value, 0))));
            else
                return false;
            return true;
        }

        private bool SetFra32mValue(EmbeddedObject o, int index, byte[] value)
        {
            if (!IsIa(o))
                return false;
            if (index == IaEepromByte)
                _iaEeprom[BitConverter.ToInt32(value, 0) & 0x1FFF] = value[4];
            else if (index == IaAdcMode && value[0] == IaAdcRun)
            {
                // The acquisition runs at once: the ADC is finished when next asked.
                IaAcquire(o);
                o.Values[IaAdcMode] = Pad(new[] { (byte)IaAdcFinished });
            }
            return true;
        }

        /// <summary>The CRC16 (polynomial 0x8005, two zero bytes flushed) of an EEPROM cell.</summary>
        private static ushort Crc16(byte[] bytes, int start, int length)
        {
            uint crc = 0;
            for (int i = 0; i < length + 2; i++)
            {
                crc |= i < length ? bytes[(start + i) & 0x1FFF] : (byte)0;
                for (int j = 0; j < 8; j++)
                {
                    crc <<= 1;
                    if ((crc & 0x1000000) != 0)
                        crc ^= 0x800500;
                }
            }
            return (ushort)((crc & 0xFFFF00) >> 8);
        }

        private static double IaGain(EmbeddedObject ia, int gain, int attenuator)
        {
            float g = ia.Values.ContainsKey(gain) ? BitConverter.ToSingle(ia.Values[gain], 0) : 1f;
            long a = ia.Values.ContainsKey(attenuator) ? ia.IntValue(attenuator) : 1;
            return g / Math.Max(1, a);
        }

        /// <summary>Fills the averaged buffers of both channels (4096 points) with the cell under the DSG.</summary>
        private void IaAcquire(EmbeddedObject ia)
        {
            const int points = 4096;
            int cycles = Math.Max(1, (int)ia.IntValue(IaCyclesInAverage));
            // The multiples of the DSG frequency it generates, each at the DSG amplitude.
            long[] multiples = ia.IntValue(IaDsgMode) == IaCustomMultiSine
                ? new[] { ia.IntValue(IaCustomFactor1), ia.IntValue(IaCustomFactor2) }
                : new long[] { 1 };
            double potential = 0, current = 0;
            if (Ei(EiCellOnOff) != 0)
                Respond(ia.DoubleValue(IaDsgAmplitude) * FraDsgToSetpoint * (Ei(EiMode) == 1 ? CurrentRangeAmpere() : 1), out potential, out current);
            double[] peaks = { current / CurrentRangeAmpere() * IaGain(ia, IaGain1, IaAttenuator1), potential * IaGain(ia, IaGain2, IaAttenuator2) };
            float[][] data = { new float[points], new float[points] };
            for (int c = 0; c < 2; c++)
                for (int i = 0; i < points; i++)
                {
                    double volt = 0;
                    foreach (long m in multiples)
                        volt += peaks[c] * Math.Sin(2 * Math.PI * m * cycles * i / points);
                    data[c][i] = (float)Math.Round(-Math.Max(-1, Math.Min(1, volt)) * 8192);
                }
            _iaAveraged = data;
            _iaMultiples = new long[multiples.Length];
            for (int k = 0; k < multiples.Length; k++)
                _iaMultiples[k] = multiples[k] * cycles;
        }

        /// <summary>A statistic of a channel's buffer: raw minimum and maximum as unsigned codes
        /// offset by 8192, means and the averaged buffer's values as floats.</summary>
        private byte[] IaStatistic(int index)
        {
            bool raw = index < IaAveragedStatistics;
            int k = index - (raw ? IaRawStatistics : IaAveragedStatistics);
            float[] data = _iaAveraged == null ? new float[1] : _iaAveraged[k / 3];
            float v = k % 3 == 0 ? data.Min() : k % 3 == 1 ? data.Max() : data.Average();
            if (raw && k % 3 != 2)
                return Pad(BitConverter.GetBytes((uint)(v + 8192)));
            return Pad(BitConverter.GetBytes(v));
        }

        /// <summary>A bin of the discrete Fourier transform (no scaling) of a channel's averaged data.</summary>
        private double[] IaFourier(float[] data, long bin)
        {
            double re = 0, im = 0;
            for (int n = 0; n < data.Length; n++)
            {
                double a = -2 * Math.PI * bin * n / data.Length;
                re += data[n] * Math.Cos(a);
                im += data[n] * Math.Sin(a);
            }
            return new[] { re, im };
        }

        /// <summary>Reads a stream's data into its buffer(s): the EEPROM, a channel's averaged data,
        /// or its transform (real and imaginary parts) over the whole half spectrum or at DC and
        /// the DSG's frequencies.</summary>
        private int IaStreamReadData(EmbeddedObject stream, int count)
        {
            uint command = (uint)stream.IntValue(IaStreamCommand);
            float[] data = _iaAveraged == null ? new float[4096]
                : _iaAveraged[command == IaAveragedChannel2 || command == IaFftResults2 || command == IaFftArray2 ? 1 : 0];
            float[][] values = { new float[count], new float[count] };
            for (int i = 0; i < count; i++)
            {
                if (command == IaEepromRead)
                    values[0][i] = BitConverter.ToSingle(BitConverter.GetBytes((int)_iaEeprom[i & 0x1FFF]), 0); // an int32 a byte
                else if (command == IaAveragedChannel1 || command == IaAveragedChannel2)
                    values[0][i] = i < data.Length ? data[i] : 0;
                else
                {
                    long bin = command == IaFftArray1 || command == IaFftArray2 ? i : i == 0 ? 0 : i <= _iaMultiples.Length ? _iaMultiples[i - 1] : -1;
                    double[] c = bin < 0 ? new double[2] : IaFourier(data, bin);
                    values[0][i] = (float)c[0];
                    values[1][i] = (float)c[1];
                }
            }
            for (int b = 0; b < 2; b++)
            {
                EmbeddedObject buffer = Find(stream.IntValue(b == 0 ? IaStreamBuffer1 : IaStreamBuffer2));
                if (buffer == null)
                    continue;
                buffer.Grow(4 * count);
                for (int i = 0; i < count; i++)
                    BitConverter.GetBytes(values[b][i]).CopyTo(buffer.Buffer, 4 * i);
                buffer.MarkWritten(4 * count);
            }
            return count;
        }
    }
}
