/*
 * Stores ADC750 channel and gain choices in the base settings' generic Channel1/Channel2 selection
 * and gain values. Each typed property is a cast view over one of those values and narrows it to
 * byte on read. The selector getters build a new ADC750-specific selector from the current values
 * on every call. GetPropertiesToHide keeps the typed properties out of property listings.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Class to store measurement settings of the 750r4/r5 ADC's, you can use the measurement settings
    /// to advance calculate and retrieve data.
    /// </summary>
    [Serializable]
    public class HAdc750Settings : HighSpeedAdcSettings
    {
        /// <summary>
        /// Create HighSpeedSettings with internal channels and gain 1
        /// </summary>
        public HAdc750Settings()
        {
            Adc750ChannelAdc1 = Adc750.ADC750Channel1.E_Internal;
            Adc750ChannelAdc2 = Adc750.ADC750Channel2.I_Internal;
            Adc750GainAdc1 = Adc750.ADC750Gain.Gain_1;
            Adc750GainAdc2 = Adc750.ADC750Gain.Gain_1;
        }

        protected override void  GetPropertiesToHide(System.Collections.Generic.List<string> propertiesToHide)
        {
            // These four names hide the typed views, and the base class then adds its own entries.
            propertiesToHide.Add("Adc750ChannelAdc1");
            propertiesToHide.Add("Adc750ChannelAdc2");
            propertiesToHide.Add("Adc750GainAdc1");
            propertiesToHide.Add("Adc750GainAdc2");
            base.GetPropertiesToHide(propertiesToHide);
        }

        public override GainChannelSelector<GainChannelSelector.Channel1SelectUser> GetGainChannel1Selector()
        {
            return new Adc750GainChannel1Selector(Channel1Selection, Channel1Gain);
        }

        public Adc750.ADC750Gain Adc750GainAdc1
        {
            get
            {
                // Only the low byte of Channel1Gain is read, so the stored value must fit in a
                // byte to round-trip.
                return (Adc750.ADC750Gain)((byte)Channel1Gain);
            }
            set
            {
                Channel1Gain = (byte)value;
            }
        }

        public Adc750.ADC750Channel1 Adc750ChannelAdc1
        {
            get
            {
                return (Adc750.ADC750Channel1)((byte)Channel1Selection);
            }
            set
            {
                Channel1Selection = (byte)value;
            }
        }


        public override GainChannelSelector<GainChannelSelector.Channel2SelectUser> GetGainChannel2Selector()
        {
            return new Adc750GainChannel2Selector(Channel2Selection, Channel2Gain);
        }

        public Adc750.ADC750Gain Adc750GainAdc2
        {
            get
            {
                return (Adc750.ADC750Gain)((byte)Channel2Gain);
            }
            set
            {
                Channel2Gain = (byte)value;
            }
        }

        /// <summary>
        /// Channel 2 mirrors the channel-1 pair above, with the same byte narrowing.
        /// </summary>
        public Adc750.ADC750Channel2 Adc750ChannelAdc2
        {
            get
            {
                return (Adc750.ADC750Channel2)((byte)Channel2Selection);
            }
            set
            {
                Channel2Selection = (byte)value;
            }
        }
    }
}
