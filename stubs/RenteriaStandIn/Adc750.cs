// Stand-in for the ADC750 high-speed ADC module (an ATS module, group 13) and the high-speed levels
// container (group 12, 6) that acquires with it: the ADC keeps its settings as set, converts the
// dummy cell's potential (channel 1) and current follower output (channel 2) into its memory, one
// 32-bit word a point (each channel's 16-bit offset binary sample, full scale at its gain and
// input, its low two bits those of the soft register), and a memory stream reads the memory into
// two word buffers from the memory pointer on. Conversions started fill the memory under the soft
// register; a high-speed levels container applies its settings to the ADC and, from the start of
// the memory, converts at the ADC's sample time while its levels run.
using System;
using System.Collections.Generic;

namespace RenteriaStandIn
{
    public partial class EmbeddedApplication
    {
        private const short Adc750Group = 13, HighSpeedLevelsCreate = 6;
        // ADC750 values (Adc750.ValueId_...).
        private const int AdcLowConvFreq = 2, AdcHighConvFreq = 3, AdcAddsPerPoint = 4, AdcGain1 = 5, AdcGain2 = 6, AdcSoftReg = 9,
            AdcHighFreq = 11, AdcStartConversions = 13, AdcResetMemoryPointer = 31, AdcApplySettings = 32, AdcChannel1 = 33, AdcChannel2 = 34;
        private const int AdcMemoryPoints = 1048576;
        // Memory stream values (HighSpeedMemoryStream.ValueId_...).
        private const int StreamBuffer1 = 1, StreamBuffer2 = 2, StreamAdc = 3, StreamPosition = 4, StreamRelease = 5, StreamRead = 6;
        // High-speed levels container values (EHighSpeedLevelsContainer): its ADC and settings.
        private const int HighSpeedAdc = 60, HighSpeedSettings = 61;
        // Property element values (PropertyElement): index and value.
        private const int ElementIndex = 0, ElementValue = 1;

        private readonly Dictionary<int, int[]> _adcMemory = new Dictionary<int, int[]>();
        private readonly Dictionary<int, int> _adcPointer = new Dictionary<int, int>();
        // The ADC converting while a high-speed levels container runs, its time and points so far.
        private EmbeddedObject _highSpeedAdc;
        private double _highSpeedTime;
        private int _highSpeedPoints;

        private void AddAdc750Functions()
        {
            // The ADC750: create 0 (handle), release 1, values get 2/set 3; its memory stream:
            // create 4 (handle), values get 5/set 6.
            AddCreate(Adc750Group, 0, 0);
            AddRelease(Adc750Group, 1);
            AddGetSet(Adc750Group, 2, 3);
            AddCreate(Adc750Group, 4, 0);
            AddGetSet(Adc750Group, 5, 6);
            AddCreate(12, HighSpeedLevelsCreate, 0);
        }

        private static bool IsAdc750(EmbeddedObject o)
        {
            return o != null && o.Group == Adc750Group && o.CreateFunction == 0;
        }

        private bool GetAdc750Value(EmbeddedObject o, int index, ref byte[] value)
        {
            if (o.Group != Adc750Group || o.CreateFunction != 4)
                return false;
            EmbeddedObject adc = Find(o.IntValue(StreamAdc));
            if (index == StreamPosition)
                value = Pad(BitConverter.GetBytes(adc == null ? 0 : AdcPointer(adc)));
            else if (index == StreamRead)
                value = Pad(BitConverter.GetBytes(adc == null ? 0 : StreamReadBlock(o, adc, BitConverter.ToInt32(value, 0))));
            else if (index == StreamRelease)
                Release(o.Handle);
            else
                return false;
            return true;
        }

        private bool SetAdc750Value(EmbeddedObject o, int index, byte[] value)
        {
            if (!IsAdc750(o))
                return false;
            if (index == AdcResetMemoryPointer)
                _adcPointer[o.Handle] = 0;
            else if (index == AdcApplySettings)
                ApplyAdc750Settings(o, Find(BitConverter.ToInt32(value, 0)));
            else if (index == AdcStartConversions && value[0] != 0)
            {
                // Conversions run until interrupted: the memory fills to its end.
                int[] memory = AdcMemory(o);
                int word = Adc750Word(o);
                for (int i = AdcPointer(o); i < memory.Length; i++)
                    memory[i] = word;
                _adcPointer[o.Handle] = memory.Length;
            }
            return true;
        }

        private int[] AdcMemory(EmbeddedObject adc)
        {
            int[] memory;
            if (!_adcMemory.TryGetValue(adc.Handle, out memory))
                _adcMemory[adc.Handle] = memory = new int[AdcMemoryPoints];
            return memory;
        }

        private int AdcPointer(EmbeddedObject adc)
        {
            int pointer;
            return _adcPointer.TryGetValue(adc.Handle, out pointer) ? pointer : 0;
        }

        /// <summary>Each property element of a settings list sets the ADC value of its index.</summary>
        private void ApplyAdc750Settings(EmbeddedObject adc, EmbeddedObject settings)
        {
            if (adc == null || settings == null)
                return;
            foreach (int handle in settings.Items)
            {
                EmbeddedObject element = Find(handle);
                if (element != null && element.Values.ContainsKey(ElementValue))
                    adc.Values[(int)element.IntValue(ElementIndex)] = element.Values[ElementValue];
            }
        }

        /// <summary>Reads up to count points from the memory pointer into the stream's two word buffers.</summary>
        private int StreamReadBlock(EmbeddedObject stream, EmbeddedObject adc, int count)
        {
            int[] memory = AdcMemory(adc);
            int pointer = AdcPointer(adc);
            int points = Math.Max(0, Math.Min(count, memory.Length - pointer));
            EmbeddedObject[] buffers = { Find(stream.IntValue(StreamBuffer1)), Find(stream.IntValue(StreamBuffer2)) };
            for (int c = 0; c < 2; c++)
            {
                if (buffers[c] == null)
                    continue;
                buffers[c].Grow(2 * points);
                for (int i = 0; i < points; i++)
                    BitConverter.GetBytes((ushort)(memory[pointer + i] >> (16 * c))).CopyTo(buffers[c].Buffer, 2 * i);
                buffers[c].MarkWritten(2 * points);
            }
            _adcPointer[adc.Handle] = pointer + points;
            return points;
        }

        /// <summary>The time between two points: the adds per point at the conversion frequency
        /// (60 MHz over the high divider plus one, or 6 MHz over the low divider).</summary>
        private static double Adc750SampleTime(EmbeddedObject adc)
        {
            double frequency = (adc.IntValue(AdcHighFreq) & 0xff) != 0
                ? 60e6 / ((adc.IntValue(AdcHighConvFreq) & 0xff) + 1)
                : 6e6 / Math.Max(1, adc.IntValue(AdcLowConvFreq) & 0xffff);
            return (1 << (int)(adc.IntValue(AdcAddsPerPoint) & 0xf)) / frequency;
        }

        /// <summary>One point of the dummy cell as the EI drives it now: on channel 1 the potential
        /// (its input 0 whole, 1 halved, 2 quartered; 3, the external input, nothing drives), on
        /// channel 2 the current over the current range (input 0; the others nothing drives), each
        /// over the full scale of its gain.</summary>
        private int Adc750Word(EmbeddedObject adc)
        {
            double potential, current;
            CellState(out potential, out current);
            long channel1 = adc.IntValue(AdcChannel1) & 0xff, channel2 = adc.IntValue(AdcChannel2) & 0xff;
            double volt1 = channel1 < 3 ? potential / (1 << (int)channel1) : 0;
            double volt2 = channel2 == 0 ? current / CurrentRangeAmpere() : 0;
            int softReg = (int)(adc.IntValue(AdcSoftReg) & 0xf);
            return Adc750Sample(volt1 / Adc750FullScale(adc.IntValue(AdcGain1)), softReg & 3)
                | (Adc750Sample(volt2 / Adc750FullScale(adc.IntValue(AdcGain2)), softReg >> 2) << 16);
        }

        /// <summary>The full scale of a gain code: 10 V at gain 1, 1 V at 10, 0.1 V at 100.</summary>
        private static double Adc750FullScale(long code)
        {
            return 10 * Math.Pow(10, -(code & 0xff));
        }

        private static int Adc750Sample(double fraction, int bits)
        {
            int word = (int)Math.Round(32768 + Math.Max(-1, Math.Min(1, fraction)) * 32768);
            return (Math.Min(65535, word) & 0xfffc) | bits;
        }

        /// <summary>A high-speed levels container starts: its settings applied, its ADC converts
        /// from the start of the memory.</summary>
        private void HighSpeedStart(EmbeddedObject container)
        {
            _highSpeedAdc = Find(container.IntValue(HighSpeedAdc));
            if (!IsAdc750(_highSpeedAdc))
            {
                _highSpeedAdc = null;
                return;
            }
            ApplyAdc750Settings(_highSpeedAdc, Find(container.IntValue(HighSpeedSettings)));
            _adcPointer[_highSpeedAdc.Handle] = 0;
            _highSpeedTime = 0;
            _highSpeedPoints = 0;
        }

        /// <summary>The ADC converts for a level's duration at its sample time.</summary>
        private void HighSpeedConvert(double duration)
        {
            if (_highSpeedAdc == null)
                return;
            _highSpeedTime += duration;
            int[] memory = AdcMemory(_highSpeedAdc);
            int points = (int)Math.Min(memory.Length, Math.Floor(_highSpeedTime / Adc750SampleTime(_highSpeedAdc) + 1e-9));
            int word = Adc750Word(_highSpeedAdc);
            for (; _highSpeedPoints < points; _highSpeedPoints++)
                memory[_highSpeedPoints] = word;
            _adcPointer[_highSpeedAdc.Handle] = _highSpeedPoints;
        }
    }
}
