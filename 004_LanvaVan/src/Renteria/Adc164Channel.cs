/*
 * Represents one numbered ADC channel that hands sampling to a pluggable sampler object, plus a
 * typed collection of channels.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
    public class Adc164Channel
    {
        public byte Channel { get; set; }
        private readonly Adc164 _adc164;
        /// <summary>
        /// Convert.ToByte throws for values outside 0–255, and channel 0 is then rejected, so only
        /// 1 to 255 are accepted.
        /// </summary>
        internal Adc164Channel(Adc164 adc164, int channel)
        {
            _adc164 = adc164;
            Channel = Convert.ToByte(channel);
            if (channel == 0)
                throw new ArgumentOutOfRangeException("channel", channel, "Channel [1..16]");
        }


        public Adc164Sample Sample(Adc164Sampler adc164Sampler)
        {
            if (adc164Sampler == null)
                throw new ArgumentNullException("adc164Sampler");

            return adc164Sampler.Sample(_adc164, Channel);
        }

		/// <summary>
		/// Uses an Adc164SamplerMeanGain built with 20000 as the default sampler.
		/// </summary>
		public Adc164Sample Sample()
		{
			Adc164Sampler sampler = new Adc164SamplerMeanGain(20000);
			return Sample(sampler);
		}

    }

    public class Adc164Channels : System.Collections.CollectionBase
    {
        internal Adc164Channels()
        {
            ;
        }
        public int Add(Adc164Channel c)
        {
            return List.Add(c);
        }


        public Adc164Channel this[int index]
        {
            // A stored item that is not an Adc164Channel comes back as null.
            get { return List[index] as Adc164Channel; }
            set { List[index] = value; }
        }
    }
}
