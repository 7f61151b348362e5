/*
 * Serializable snapshot of ADC750 settings. The constructor that takes an Adc750 copies its device
 * number, conversion frequency, adds per point, memory-read flag, gains, channels, scan generator
 * flag and soft register into public fields. RestoreSettings writes them back to an Adc750 in a
 * fixed order, starting with DeviceNr.
 */
using System;

namespace LanvaVan.Renteria
{
    [Serializable]
    public abstract class AdcStoreObject
    {
        public byte deviceNr;
        public double frequency;
        public bool dataMemoryRead;
        public bool scanGenControl;
        public byte softReg;

        public abstract void RestoreSettings(Adc750 adc750);
    }

    [Serializable]
    public class Adc750StoreObject : AdcStoreObject
    {
        public Adc750.AdcAddsPerPoint addsPerPoint;
        public Adc750.ADC750Gain gainAdc1;
        public Adc750.ADC750Gain gainAdc2;
        public Adc750.ADC750Channel1 channelAdc1;
        public Adc750.ADC750Channel2 channelAdc2;

        public Adc750StoreObject()
        {
        }

        public Adc750StoreObject(Adc750 adc750)
        {
            deviceNr = adc750.DeviceNr;
            addsPerPoint = adc750.AddsPerPoint;
            // Only the frequency value is kept, not any divider registers, and RestoreSettings
            // assigns it back through ConversionSpeed.Frequency.
            frequency = adc750.ConversionSpeed.Frequency;
            dataMemoryRead = adc750.DataMemoryRead;
            gainAdc1 = adc750.GainAdc1;
            gainAdc2 = adc750.GainAdc2;
            channelAdc1 = adc750.ChannelAdc1;
            channelAdc2 = adc750.ChannelAdc2;
            scanGenControl = adc750.ScanGenControl;
            softReg = adc750.SoftReg;
        }

        public override void RestoreSettings(Adc750 adc750)
        {
            adc750.DeviceNr = deviceNr;
            adc750.ConversionSpeed.Frequency = frequency;
            adc750.AddsPerPoint = addsPerPoint;
            adc750.DataMemoryRead = dataMemoryRead;
            adc750.GainAdc1 = gainAdc1;
            adc750.GainAdc2 = gainAdc2;
            adc750.ChannelAdc1 = channelAdc1;
            adc750.ChannelAdc2 = channelAdc2;
            adc750.ScanGenControl = scanGenControl;
            adc750.SoftReg = softReg;
        }

    }
}
