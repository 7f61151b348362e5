using System.Runtime.InteropServices;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// Wraps the ADC module. The sampler factories only build a sampler; Sample reads the channel
    /// last assigned to Channel with it and returns the voltage.
    /// </summary>
    [ComDefaultInterface(typeof(IADC))]
    [ClassInterface(ClassInterfaceType.None)]
    public class ADC : EcoObjectBase<HAdc164>, IADC
    {
        public ADC(HAdc164 hADC_eco)
            : base(hADC_eco)
        {
        }

        public Adc164Channel[] Channels
        {
            get
            {
                return EcoObject.Adc164.AdcChannels;
            }
        }

        private Adc164Channel _channel;
        /// <summary>
        /// Channel must be assigned before Sample is called; while it is null, Sample throws
        /// NullReferenceException.
        /// </summary>
        public Adc164Channel Channel
        {
            get
            {
                return _channel;
            }
            set
            {
                _channel = value;
            }
        }

        public Adc164Sampler ADCSamplerOneFixed(ADCGain gain)
        {
            return new Adc164SamplerOneFixed(gain);
        }

        public Adc164Sampler ADCSamplerOneGain()
        {
            return new Adc164SamplerOneGain();
        }

        public Adc164Sampler ADCSamplerMeanFixed(ADCGain gain, int loops, ushort usPerLoop)
        {
            return new Adc164SamplerMeanFixed(gain, loops, usPerLoop);
        }

        public Adc164Sampler ADCSamplerMeanGain(int loops, ushort usPerLoop)
        {
            return new Adc164SamplerMeanGain(loops, usPerLoop);
        }

        public double Sample(Adc164Sampler sampler)
        {
            return _channel.Sample(sampler).Value;
        }
    }
}
