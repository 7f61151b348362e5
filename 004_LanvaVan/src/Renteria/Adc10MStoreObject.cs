/*
 * Captures an Adc10M's settings in a serializable object and writes them back later. The copying
 * constructor reads device number, adds-per-point, conversion frequency, memory-read, gain,
 * channel, scan-generator and soft-register values. RestoreSettings assigns that same set, so a
 * round trip is complete only while both methods list the same members.
 */
using System;

namespace LanvaVan.Renteria
{
    [Serializable]
    internal class Adc10MStoreObject : AdcStoreObject
    {
        public Adc750.AdcAddsPerPoint addsPerPoint;

        public Adc10M.ADC10MGain gainAdc1;

        public Adc10M.ADC10MGain gainAdc2;

        public Adc10M.ADC10MChannel1 channelAdc1;

        public Adc10M.ADC10MChannel2 channelAdc2;

        public Adc10MStoreObject()
        { }

        /// <summary>
        /// Fills the fields declared here and the inherited ones (deviceNr, frequency,
        /// dataMemoryRead, scanGenControl, softReg) from the live device.
        /// </summary>
        public Adc10MStoreObject(Adc10M adc10M)
        {
            deviceNr = adc10M.DeviceNr;
            addsPerPoint = adc10M.AddsPerPoint;
            frequency = adc10M.ConversionSpeed.Frequency;
            dataMemoryRead = adc10M.DataMemoryRead;
            gainAdc1 = adc10M.GainAdc1;
            gainAdc2 = adc10M.GainAdc2;
            channelAdc1 = adc10M.ChannelAdc1;
            channelAdc2 = adc10M.ChannelAdc2;
            scanGenControl = adc10M.ScanGenControl;
            softReg = adc10M.SoftReg;
        }

        public override void RestoreSettings(Adc750 adc750)
        {
            // At runtime the argument must be an Adc10M, because the as-cast gives null otherwise
            // and the first assignment then throws a NullReferenceException.
            var ad = adc750 as Adc10M;

            ad.DeviceNr = deviceNr;
            ad.ConversionSpeed.Frequency = frequency;
            ad.AddsPerPoint = addsPerPoint;
            ad.DataMemoryRead = dataMemoryRead;
            ad.GainAdc1 = gainAdc1;
            ad.GainAdc2 = gainAdc2;
            ad.ChannelAdc1 = channelAdc1;
            ad.ChannelAdc2 = channelAdc2;
            ad.ScanGenControl = scanGenControl;
            ad.SoftReg = softReg;
        }
    }
}
