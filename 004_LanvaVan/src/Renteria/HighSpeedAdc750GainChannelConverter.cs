/*
 * Maps the 750 ADC's channel and gain choices to the byte codes of a ChannelAndGainStructure,
 * where gainSelection picks a range and channelSelection picks an internal or external path. The
 * int selection is converted into an Adc750 channel enum by the inherited type converters, and
 * only V_Ext1 or V_Ext2 means External. The allowed gains depend on channel and source: channel 1
 * offers Gain25 and Gain5 only on the internal source, and channel 2 never offers them. Both
 * GetChannel methods throw ArgumentException for the combinations they reject instead of returning
 * a structure.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Renteria
{
    public partial class HighSpeedAdcSettingsEditor : System.Windows.Forms.Form
    {
        public class HighSpeedAdc750GainChannelConverter : HighSpeedGainChannelConverter
        {
            public override HighSpeedAdc.Channel1Select ToChannel1Select(int channel1Selection)
            {
                return (Channel1(channel1Selection) == Adc750.ADC750Channel1.V_Ext1) ? HighSpeedAdc.Channel1Select.External : HighSpeedAdc.Channel1Select.Internal;
            }
            
            public override HighSpeedAdc.Channel2Select ToChannel2Select(int channel2Selection)
            {
                return (Channel2(channel2Selection) == Adc750.ADC750Channel2.V_Ext2) ? HighSpeedAdc.Channel2Select.External : HighSpeedAdc.Channel2Select.Internal;
            }
            
            
            
            public Adc750.ADC750Channel1 Channel1(int channel1Selection)
            {

                return (Adc750.ADC750Channel1)HighspeedChannel1TypeConverter.ConvertToEnum(typeof(Adc750), channel1Selection);

            }

            public Adc750.ADC750Channel2 Channel2(int channel2Selection)
            {
                return (Adc750.ADC750Channel2)HighspeedChannel2TypeConverter.ConvertToEnum(typeof(Adc750), channel2Selection);
            }


            public override List<HighSpeedAdc.GainSelect> AllowableGainsChannel1(HighSpeedAdc.Channel1Select channel1Select)
            {
                // The list comes out as Gain1, Gain25, Gain5, Gain10, Gain100 for Internal and as
                // Gain1, Gain10, Gain100 for External, so the low gains sit between Gain1 and
                // Gain10 only for the internal source.
                List<HighSpeedAdc.GainSelect> l = new List<HighSpeedAdc.GainSelect>();
                l.Add(HighSpeedAdc.GainSelect.Gain1);

                if (channel1Select == HighSpeedAdc.Channel1Select.Internal)
                {
                    l.Add(HighSpeedAdc.GainSelect.Gain25);
                    l.Add(HighSpeedAdc.GainSelect.Gain5);
                }
                l.Add(HighSpeedAdc.GainSelect.Gain10);
                l.Add(HighSpeedAdc.GainSelect.Gain100);
                return l;
            }

            public override List<HighSpeedAdc.GainSelect> AllowableGainsChannel2(HighSpeedAdc.Channel2Select channel2Select)
            {
                // Channel 2 gets the same three gains for either source; the argument is not read.
                return new List<HighSpeedAdc.GainSelect> { HighSpeedAdc.GainSelect.Gain1, HighSpeedAdc.GainSelect.Gain10, HighSpeedAdc.GainSelect.Gain100 };
            }

            public override HighSpeedAdc.ChannelAndGainStructure GetChannel1Gain(HighSpeedAdc.Channel1Select channel1Select, HighSpeedAdc.GainSelect channel1Gain)
            {
                HighSpeedAdc.ChannelAndGainStructure channelAndGain = new HighSpeedAdc.ChannelAndGainStructure();

                // gainSelection encodes the range: 0 for Gain1, 1 for Gain10 and Gain20 and for
                // the internal Gain25 and Gain5 paths, and 2 for Gain100.
                switch (channel1Gain)
                {
                    case HighSpeedAdc.GainSelect.Gain1:
                        channelAndGain.gainSelection = 0; // set 5V Range for internal                
                        break;
                    case HighSpeedAdc.GainSelect.Gain10:
                        channelAndGain.gainSelection = 1; // set 500mV Range for internal, 10 for external. They are different relays
                        break;
                    case HighSpeedAdc.GainSelect.Gain20:
                        channelAndGain.gainSelection = 1; // set 500mV Range for internal, 20 for external. They are different relays
                        break;
                    case HighSpeedAdc.GainSelect.Gain100:
                        channelAndGain.gainSelection = 2; // set 100mV Range for internal, 100 for external. They are different relays
                        break;
                    // Gain25 and Gain5 exist only on the internal source. They set their own
                    // internal path (2 or 1) and return early, so the path block below cannot
                    // overwrite channelSelection with 0.
                    case HighSpeedAdc.GainSelect.Gain25:
                        if (channel1Select == HighSpeedAdc.Channel1Select.External)
                        {
                            throw new System.ArgumentException("Invalid channel/gain combination");
                        }
                        channelAndGain.channelSelection = 2; // set internal path 2V
                        channelAndGain.gainSelection = 1; // set 500mV Range for internal
                        return channelAndGain;
                    // Example: Internal with Gain5 returns channelSelection 1 and gainSelection 1,
                    // while External with Gain5 throws.
                    case HighSpeedAdc.GainSelect.Gain5:
                        if (channel1Select == HighSpeedAdc.Channel1Select.External)
                        {
                            throw new System.ArgumentException("Invalid channel/gain combination");
                        }
                        channelAndGain.channelSelection = 1; // set internal path 700mV
                        channelAndGain.gainSelection = 1; // set 500mV Range for internal
                        return channelAndGain;
                }

                // Reached only for Gain1, Gain10, Gain20, Gain100 or a gain the switch has no case
                // for, and in that last case gainSelection keeps its initial value. External uses
                // path 3 here, not the 1 used by the 10M converter; for example External with
                // Gain100 gives channelSelection 3 and gainSelection 2.
                if (channel1Select == HighSpeedAdc.Channel1Select.External)
                {
                    channelAndGain.channelSelection = 3; // set external 5V path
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

                // Unlike channel 1 this switch has a default, so Gain25, Gain5, none and any other
                // gain throw for both sources.
                switch (channel2Gain)
                {
                    case HighSpeedAdc.GainSelect.Gain1:
                        channelAndGain.gainSelection = 0; // set 5V Range for internal                
                        break;
                    case HighSpeedAdc.GainSelect.Gain10:
                        channelAndGain.gainSelection = 1; // set 500mV Range for internal, 10 for external. They are different relays
                        break;
                    case HighSpeedAdc.GainSelect.Gain20:
                        channelAndGain.gainSelection = 1; // set 500mV Range for internal, 20 for external. They are different relays
                        break;
                    case HighSpeedAdc.GainSelect.Gain100:
                        channelAndGain.gainSelection = 2; // set 100mV Range for internal, 100 for external. They are different relays
                        break;
                    default:
                        throw new System.ArgumentException("Invalid channel/gain combination");
                }

                // Example: Internal with Gain10 gives gainSelection 1 and channelSelection 0.
                if (channel2Select == HighSpeedAdc.Channel2Select.External)
                {
                    channelAndGain.channelSelection = 3; // set external 5V path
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
