/*
 * Holds one current measurement: an ADC word, the gain used and the active current range. The byte
 * form uses 6 bytes: the word at offset 0, the gain at 2 and the range at 4. Value scales the ADC
 * reading by the range multiplier, and equality compares all three fields.
 */
using System;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    [Serializable()]
    public struct CrSample : ISample
	
    {
        public CurrentRange CurrentRange;
        public ADCGain Gain;
        public UInt16 AdWord;

        public CrSample(CurrentRange currentRange, ADCGain gain, UInt16 adWord)
        {
            CurrentRange = currentRange;
            AdWord = adWord;
            Gain = gain;
        }
        public CrSample(CurrentRange currentRange, Adc164Sample adc164Sample)
            : this(currentRange, adc164Sample.Gain, adc164Sample.AdWord)
        { }

        public CrSample(CurrentRange currentRange)
            : this(currentRange, new Adc164Sample())
        { }

        /// <summary>
        /// Reads the 6-byte layout starting at startIndex. The gain word is masked with 0xFE, which
        /// drops bit 0 and the high byte. If reading the gain throws, Gain_1 is used instead.
        /// </summary>
        public CrSample(byte[] byteArray, int startIndex)
        {
            AdWord = BitConverter.ToUInt16(byteArray, startIndex);
            try
            {
                Gain = (ADCGain)(BitConverter.ToInt16(byteArray, startIndex + 2) & 0xFE);
            }
            catch
            {
                Gain = ADCGain.Gain_1;
            }
            // Throws if fewer than 6 bytes remain after startIndex.
            CurrentRange = (CurrentRange)BitConverter.ToInt16(byteArray, startIndex + 4);
        }

        public CrSample(EmbValue embValue)
        {
            AdWord = embValue.adc164RawExtSample.adc164RawSample.AdWord;
            Gain = embValue.adc164RawExtSample.adc164RawSample.Gain;
            CurrentRange = (CurrentRange)embValue.adc164RawExtSample.extSignal;
        }


        public double Value
        {
            get
            {
                var adc164Sample = new Adc164Sample(Gain, AdWord);
                return adc164Sample.Value * CurrentRangeConverter.ConvertToMultiplier(CurrentRange);
            }
        }

        /// <summary>
        /// Writes the gain without masking, so a gain with bit 0 set does not survive a round trip
        /// through the byte constructor.
        /// </summary>
        public byte[] ToByteArray()
        {
            var retVal = new byte[6];
            BitConverter.GetBytes(AdWord).CopyTo(retVal, 0);
            BitConverter.GetBytes(Convert.ToUInt16(Gain)).CopyTo(retVal, 2);
            BitConverter.GetBytes((Int16)CurrentRange).CopyTo(retVal, 4);
            return retVal;
        }

        public static CrSample[] ConvertToArray(byte[] bytes)
        {
            // Leftover bytes that do not fill a whole sample are ignored: 14 bytes give 2 samples.
            var nrElements = bytes.Length / 6;
            var retVal = new CrSample[nrElements];
            for (var i = 0; i < nrElements; i++)
            {
                retVal[i] = new CrSample(bytes, i * 6);
            }
            return retVal;
        }

        public override int GetHashCode()
        {
            // Sums the same three fields that == compares, so equal samples always hash equal.
            return (int)CurrentRange + (int)Gain + AdWord;
        }

        public override bool Equals(object obj)
        {
            return obj is CrSample && this == (CrSample)obj;
        }

        public static bool operator ==(CrSample x, CrSample y)
        {
            if (x.CurrentRange != y.CurrentRange) return false;
            if (x.AdWord != y.AdWord) return false;
            if (x.Gain != y.Gain) return false;

            return true;
        }

        public static bool operator !=(CrSample x, CrSample y)
        {
            return !(x==y);
        }

        public override string ToString()
        {
            var currentRangeAsString = EcoConvert.ConvertToString(CurrentRange);
            var adc164Sample = new Adc164Sample(Gain, AdWord);
            return string.Format("{0},{1}", currentRangeAsString, adc164Sample);
        }
    }
}
