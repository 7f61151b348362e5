/*
 * Declares ADC access: four factories build an Adc164Sampler, the Mean ones from a loop count and
 * a per-loop ushort, the Fixed ones from an ADCGain, and Sample returns a double from one.
 */
using LanvaVan.Shared;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    public interface IADC
    {
        Adc164Sampler ADCSamplerMeanFixed(ADCGain gain, int loops, ushort usPerLoop);
        Adc164Sampler ADCSamplerMeanGain(int loops, ushort usPerLoop);
        Adc164Sampler ADCSamplerOneFixed(ADCGain gain);
        Adc164Sampler ADCSamplerOneGain();
        Adc164Channel Channel { get; set; }
        Adc164Channel[] Channels { get; }
        double Sample(Adc164Sampler sampler);
    }
}
