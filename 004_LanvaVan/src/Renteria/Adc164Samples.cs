using System;
using System.Runtime.InteropServices;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// One reading of the 16-bit converter as the instrument sends it: the AD word (offset binary,
    /// 0x8000 is 0 V, 0 and 0xFFFF are the ends of the scale) and the gain it was taken with.
    /// Packed as 4 bytes: AdWord at offset 0, gain byte at 2 (gain in the top two bits, 0xC0; bit 0
    /// set when the ECD module delivered the reading), byte 3 unused. The full span is 20 V divided
    /// by the gain (+/-10 V at gain 1).
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 4)]
    public struct Adc164RawSample
    {
        internal const int SizeInBytes = 4;
        private const byte GainMask = 0xC0;
        private const byte EcdMask = 0x01;

        [FieldOffset(0)]
        public UInt16 AdWord;

        [FieldOffset(2)]
        private byte _gainByte;

        public Adc164RawSample(ADCGain gain, UInt16 adWord)
        {
            AdWord = adWord;
            _gainByte = (byte)((int)gain & GainMask);
        }

        public Adc164RawSample(byte[] bytes)
            : this(bytes, 0)
        {
        }

        public Adc164RawSample(byte[] bytes, int startIndex)
        {
            AdWord = BitConverter.ToUInt16(bytes, startIndex);
            _gainByte = bytes[startIndex + 2];
        }

        public ADCGain Gain
        {
            get { return (ADCGain)(_gainByte & GainMask); }
            set { _gainByte = (byte)((_gainByte & ~GainMask) | ((int)value & GainMask)); }
        }

        /// <summary>
        /// True when the current was measured through the ECD module; its own conversion then
        /// applies before the current range.
        /// </summary>
        public bool EcdOn
        {
            get { return (_gainByte & EcdMask) != 0; }
            set { _gainByte = value ? (byte)(_gainByte | EcdMask) : (byte)(_gainByte & ~EcdMask); }
        }

        /// <summary>
        /// The reading in volts at the converter input.
        /// </summary>
        public double ToDouble()
        {
            return ToVoltage(this);
        }

        public static double ToVoltage(Adc164RawSample sample)
        {
            return (sample.AdWord - 32768) / 65536.0 * Adc164Sample.GetMultiplier(sample.Gain);
        }

        public byte[] ToByteArray()
        {
            byte[] result = new byte[SizeInBytes];
            BitConverter.GetBytes(AdWord).CopyTo(result, 0);
            result[2] = _gainByte;
            return result;
        }

        public static Adc164RawSample[] ConvertToArray(byte[] bytes, int nrofElements)
        {
            int nr = Math.Min(nrofElements, bytes.Length / SizeInBytes);
            Adc164RawSample[] result = new Adc164RawSample[nr];
            for (int i = 0; i < nr; i++)
            {
                result[i] = new Adc164RawSample(bytes, i * SizeInBytes);
            }
            return result;
        }

        public override string ToString()
        {
            return string.Format("{0},{1}", Gain, AdWord);
        }
    }

    /// <summary>
    /// A converter reading with an extra signal word (bytes 4 to 5), which carries e.g. the
    /// current range the reading was taken in.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 8)]
    public struct Adc164RawExtSample
    {
        [FieldOffset(0)]
        public Adc164RawSample adc164RawSample;

        [FieldOffset(4)]
        public Int16 extSignal;
    }

    /// <summary>
    /// A current reading: the converter reading and the current range it was taken in. Packed as 6
    /// bytes like <see cref="CrSample"/>: AdWord at 0, gain byte at 2, current range (Int16) at 4.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 8)]
    public struct Adc164RawCrSample
    {
        internal const int SizeInBytes = 6;

        [FieldOffset(0)]
        public Adc164RawSample adc164RawSample;

        [FieldOffset(4)]
        private Int16 _currentRange;

        public Adc164RawCrSample(CurrentRange currentRange, ADCGain gain, UInt16 adWord)
        {
            adc164RawSample = new Adc164RawSample(gain, adWord);
            _currentRange = (Int16)currentRange;
        }

        public Adc164RawCrSample(byte[] bytes, int startIndex)
        {
            adc164RawSample = new Adc164RawSample(bytes, startIndex);
            _currentRange = BitConverter.ToInt16(bytes, startIndex + 4);
        }

        public CurrentRange CurrentRange
        {
            get { return (CurrentRange)_currentRange; }
            set { _currentRange = (Int16)value; }
        }

        /// <summary>
        /// The current: the converter reading scaled by the multiplier of its current range.
        /// </summary>
        public double ToDouble()
        {
            return adc164RawSample.ToDouble() * LanvaVan.Utils.CurrentRangeConverter.ConvertToMultiplier(CurrentRange);
        }

        public byte[] ToByteArray()
        {
            byte[] result = new byte[SizeInBytes];
            adc164RawSample.ToByteArray().CopyTo(result, 0);
            BitConverter.GetBytes(_currentRange).CopyTo(result, 4);
            return result;
        }

        public static Adc164RawCrSample[] ConvertToArray(byte[] bytes, int nrofElements)
        {
            int nr = Math.Min(nrofElements, bytes.Length / SizeInBytes);
            Adc164RawCrSample[] result = new Adc164RawCrSample[nr];
            for (int i = 0; i < nr; i++)
            {
                result[i] = new Adc164RawCrSample(bytes, i * SizeInBytes);
            }
            return result;
        }

        public override string ToString()
        {
            return string.Format("{0},{1}", CurrentRange, adc164RawSample);
        }
    }

    /// <summary>
    /// A converter reading as the Adc164 sampling calls return it: gain, AD word and, for the mean
    /// samplers, the total time in µs the sampling took. Its 4-byte image is that of
    /// <see cref="Adc164RawSample"/>.
    /// </summary>
    [Serializable]
    public struct Adc164Sample : ISample
    {
        public ADCGain Gain;
        public UInt16 AdWord;
        public int µsTotal;

        public Adc164Sample(ADCGain gain, UInt16 adWord)
        {
            Gain = gain;
            AdWord = adWord;
            µsTotal = 0;
        }

        /// <summary>
        /// The gain as the embedded code returns it (0x00, 0x40, 0x80 or 0xC0).
        /// </summary>
        public Adc164Sample(byte gain, UInt16 adWord)
            : this((ADCGain)(gain & 0xC0), adWord)
        {
        }

        public Adc164Sample(byte gain, UInt16 adWord, int µsTotal)
            : this(gain, adWord)
        {
            this.µsTotal = µsTotal;
        }

        public Adc164Sample(byte[] bytes, int startIndex)
        {
            Adc164RawSample raw = new Adc164RawSample(bytes, startIndex);
            Gain = raw.Gain;
            AdWord = raw.AdWord;
            µsTotal = 0;
        }

        /// <summary>
        /// Volts per 65536 counts at a gain: 20 V (+/-10 V) divided by the gain.
        /// </summary>
        public static double GetMultiplier(ADCGain gain)
        {
            switch (gain)
            {
                case ADCGain.Gain_1:
                    return 20.0;
                case ADCGain.Gain_10:
                    return 2.0;
                case ADCGain.Gain_100:
                    return 0.2;
                case ADCGain.Gain_1000:
                    return 0.02;
                default:
                    throw new ArgumentException("Unknown ADCGain value.");
            }
        }

        public static double ToVoltage(Adc164Sample sample)
        {
            return (sample.AdWord - 32768) / 65536.0 * GetMultiplier(sample.Gain);
        }

        public double Value
        {
            get { return ToVoltage(this); }
        }

        public byte[] ToByteArray()
        {
            return new Adc164RawSample(Gain, AdWord).ToByteArray();
        }

        public override string ToString()
        {
            return string.Format("{0},{1}", Gain, AdWord);
        }
    }
}
