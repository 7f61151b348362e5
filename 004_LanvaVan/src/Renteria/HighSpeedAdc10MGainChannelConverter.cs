/*
 * Maps the 10M ADC's channel and gain choices between the editor's generic HighSpeedAdc enums and
 * the byte codes stored in a ChannelAndGainStructure. An int selection is turned into an Adc10M
 * channel enum by the type converters inherited from HighSpeedGainChannelConverter, and only
 * V_Ext1 or V_Ext2 counts as External. Both channels allow the same four gains whatever the
 * source, and each structure is built through GetGain, so any other gain throws.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Renteria {
    public partial class HighSpeedAdcSettingsEditor : System.Windows.Forms.Form {
        public class HighSpeedAdc10MGainChannelConverter : HighSpeedGainChannelConverter {
            public override HighSpeedAdc.Channel1Select ToChannel1Select(int channel1Selection)
            {
                // Every Adc10M channel 1 value other than V_Ext1 is reported as Internal.
                return (Channel1(channel1Selection) == Adc10M.ADC10MChannel1.V_Ext1) ? HighSpeedAdc.Channel1Select.External : HighSpeedAdc.Channel1Select.Internal;
            }

            public override HighSpeedAdc.Channel2Select ToChannel2Select(int channel2Selection)
            {
                return (Channel2(channel2Selection) == Adc10M.ADC10MChannel2.V_Ext2) ? HighSpeedAdc.Channel2Select.External : HighSpeedAdc.Channel2Select.Internal;
            }



            public Adc10M.ADC10MChannel1 Channel1(int channel1Selection)
            {
                // The int selection goes to the channel 1 type converter together with the Adc10M
                // type, and the returned object is cast to the channel enum.
                return (Adc10M.ADC10MChannel1)HighspeedChannel1TypeConverter.ConvertToEnum(typeof(Adc10M), channel1Selection);

            }

            public Adc10M.ADC10MChannel2 Channel2(int channel2Selection)
            {
                return (Adc10M.ADC10MChannel2)HighspeedChannel2TypeConverter.ConvertToEnum(typeof(Adc10M), channel2Selection);
            }


            public override List<HighSpeedAdc.GainSelect> AllowableGainsChannel1(HighSpeedAdc.Channel1Select channel1Select)
            {
                // The channel1Select argument is not read, so internal and external sources get
                // the same list; a new list is built on each call, so a caller may change it.
                return new List<HighSpeedAdc.GainSelect>() { HighSpeedAdc.GainSelect.Gain1, HighSpeedAdc.GainSelect.Gain5, HighSpeedAdc.GainSelect.Gain10, HighSpeedAdc.GainSelect.Gain20 };
            }

            public override List<HighSpeedAdc.GainSelect> AllowableGainsChannel2(HighSpeedAdc.Channel2Select channel2Select)
            {
                return new List<HighSpeedAdc.GainSelect> { HighSpeedAdc.GainSelect.Gain1, HighSpeedAdc.GainSelect.Gain5, HighSpeedAdc.GainSelect.Gain10, HighSpeedAdc.GainSelect.Gain20 };
            }

            /// <summary>
            /// Translates the generic gain into the 10M gain enum, whose numeric value is what both
            /// GetChannel methods store as a byte; Gain25, Gain100, none or any other value throws
            /// ArgumentException.
            /// </summary>
            private Adc10M.ADC10MGain GetGain(HighSpeedAdc.GainSelect channelGain)
            {
                switch (channelGain)
                {
                    case HighSpeedAdc.GainSelect.Gain1:
                        return Adc10M.ADC10MGain.Gain_1;
                    case HighSpeedAdc.GainSelect.Gain10:
                        return Adc10M.ADC10MGain.Gain_10;
                    case HighSpeedAdc.GainSelect.Gain20:
                        return Adc10M.ADC10MGain.Gain_20;
                    case HighSpeedAdc.GainSelect.Gain5:
                        return Adc10M.ADC10MGain.Gain_5;
                    default:
                        throw new System.ArgumentException("Invalid gain");
                }

            }


            public override HighSpeedAdc.ChannelAndGainStructure GetChannel1Gain(HighSpeedAdc.Channel1Select channel1Select, HighSpeedAdc.GainSelect channel1Gain)
            {
                HighSpeedAdc.ChannelAndGainStructure channelAndGain = new HighSpeedAdc.ChannelAndGainStructure();
                // The gain is converted first, so an unsupported gain throws before a path is
                // chosen; for example External with Gain5 gives gainSelection (byte)Gain_5 and
                // channelSelection 1.
                channelAndGain.gainSelection = (byte)GetGain(channel1Gain);

                if (channel1Select == HighSpeedAdc.Channel1Select.External)
                {
                    channelAndGain.channelSelection = 1;
                }
                else
                {
                    channelAndGain.channelSelection = 0; // set internal 5V path
                }

                return channelAndGain;
            }

            public override HighSpeedAdc.ChannelAndGainStructure GetChannel2Gain(HighSpeedAdc.Channel2Select channel2Select, HighSpeedAdc.GainSelect channel2Gain)
            {
                HighSpeedAdc.ChannelAndGainStructure channelAndGain = new HighSpeedAdc.ChannelAndGainStructure();
                // Same mapping as channel 1: External becomes channelSelection 1, any other source
                // 0.
                channelAndGain.gainSelection = (byte)GetGain(channel2Gain);

                if (channel2Select == HighSpeedAdc.Channel2Select.External)
                {
                    channelAndGain.channelSelection = 1;
                }
                else
                {
                    channelAndGain.channelSelection = 0; // set internal 5V path
                }

                return channelAndGain;
            }
        }
    }
}
