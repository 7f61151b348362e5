/*
 * Chooses the ADC750 channel-1 input path and gain from an expected signal range, and supplies
 * ADC750 multipliers and limits to the base HighSpeedSettingsConverter. CalculateGainChannel1
 * starts from the default selector of a new HAdc750Settings and records the user's channel choice.
 * For the external channel it then picks only a gain; otherwise it picks a channel and gain
 * together through DetermineGainAndChannel1. Both pickers take the larger absolute bound, add 5%
 * and compare the result with fixed thresholds.
 */
using System;

namespace LanvaVan.Renteria
{
    internal class Adc750SettingsConverter : HighSpeedSettingsConverter
    {
        internal Adc750SettingsConverter(double minAdFrequency) : base(minAdFrequency) { }

        /// <summary>
        /// Example for an internal request of -0.3 to 0.2: max is 0.3 * 1.05 = 0.315, which selects
        /// Gain_10 with E_GainHalf.
        /// </summary>
        public override GainChannelSelector CalculateGainChannel1(double upperValue, double lowerValue, GainChannelSelector.Channel1SelectUser channel)
        {
            Adc750GainChannel1Selector res = new HAdc750Settings().GetGainChannel1Selector() as Adc750GainChannel1Selector;
            res.UserChannel = channel;
            if (res.UserChannel == GainChannelSelector.Channel1SelectUser.External)
            {
                res.DriverGainT = DetermineGain(upperValue, lowerValue);
                return res;
            }
            // Determine channel and gain
            ChannelAndGainStructure channelAndGain = DetermineGainAndChannel1(upperValue, lowerValue);
            res.DriverChannelT = channelAndGain.channelSelection;
            res.DriverGainT = channelAndGain.gainSelection;
            return res;
        }
        struct ChannelAndGainStructure
        {
            public Adc750.ADC750Channel1 channelSelection;
            public Adc750.ADC750Gain gainSelection;
        }

        /// <summary>
        /// Thresholds are checked from the top and the first match wins: 1.0 and up gives Gain_1 on
        /// E_Internal, 0.4 gives Gain_10 on E_GainQuarter, 0.2 gives Gain_10 on E_GainHalf, 0.1
        /// gives Gain_10 on E_Internal, and anything lower gives Gain_100. With the 5% margin an
        /// input of 0.96 already reaches 1.008 and takes Gain_1.
        /// </summary>
        private ChannelAndGainStructure DetermineGainAndChannel1(double upperValue, double lowerValue)
        {
            ChannelAndGainStructure channelAndGain = new ChannelAndGainStructure();

            double  max = Math.Max(Math.Abs(upperValue), Math.Abs(lowerValue));
            max *= 1.05; // Add 5% for safety.

            // HighSpeedGain.Gain1 
            if (max >= 1.0)
            {
                channelAndGain.gainSelection = Adc750.ADC750Gain.Gain_1;
                channelAndGain.channelSelection = Adc750.ADC750Channel1.E_Internal;
                return channelAndGain;
            }
            if (max >= 0.4)
            {
                channelAndGain.gainSelection = Adc750.ADC750Gain.Gain_10;
                channelAndGain.channelSelection = Adc750.ADC750Channel1.E_GainQuarter;
                return channelAndGain;
            }
            if (max >= 0.2)
            {
                channelAndGain.gainSelection = Adc750.ADC750Gain.Gain_10;
                channelAndGain.channelSelection = Adc750.ADC750Channel1.E_GainHalf;
                return channelAndGain;
            }
            if (max >= 0.1)
            {
                channelAndGain.channelSelection = Adc750.ADC750Channel1.E_Internal;
                channelAndGain.gainSelection = Adc750.ADC750Gain.Gain_10;
                return channelAndGain;
            }
            channelAndGain.channelSelection = Adc750.ADC750Channel1.E_Internal;
            channelAndGain.gainSelection = Adc750.ADC750Gain.Gain_100;
            return channelAndGain;
        }

        /// <summary>
        /// Used for the external channel, where only the three gain steps apply; for example, 0.5
        /// becomes 0.525, which gives Gain_10.
        /// </summary>
        private Adc750.ADC750Gain DetermineGain(double upperValue, double lowerValue)
        {
            double max = Math.Max(Math.Abs(upperValue), Math.Abs(lowerValue));
            max *= 1.05; // Add 5% for safety.

            if (max >= 1.0) 
            {
                return Adc750.ADC750Gain.Gain_1;
            }
            if (max >= 0.1)
            {
                return Adc750.ADC750Gain.Gain_10;
            }
            return Adc750.ADC750Gain.Gain_100;
        }

        internal override double MaxAdFrequencyForAddition(Adc750.AdcAddsPerPoint addsPerPoint)
        {
            // Returns 750 kHz whatever the addsPerPoint value.
            return 750000.0;
        }

        protected override bool IsValid(Adc750.AdcAddsPerPoint addsPerPoint)
        {
            // Every addsPerPoint value is accepted.
            return true;
        }

        protected override double MultiplierForGain(int gainAdc)
        {
            // The int is narrowed to byte before the enum cast, so only its low 8 bits select the
            // gain; values without a case throw ArgumentException.
            Adc750.ADC750Gain _gainAdc = (Adc750.ADC750Gain)(byte)gainAdc;
            switch (_gainAdc)
            {
                case Adc750.ADC750Gain.Gain_1:
                    return 1.0;

                case Adc750.ADC750Gain.Gain_10:
                    return 0.1;

                case Adc750.ADC750Gain.Gain_100:
                    return 0.01;
            }
            throw new ArgumentException("Invalid adc750 gain");
        }

        protected override double MultiplierForChannel1(int channel_Selection)
        {
            // E_GainHalf and E_GainQuarter, which DetermineGainAndChannel1 picks for the 0.2 and
            // 0.4 ranges, return multipliers 2 and 4; the internal and external inputs return 1.
            Adc750.ADC750Channel1 _channel_Selection = (Adc750.ADC750Channel1)(byte)channel_Selection;
            switch (_channel_Selection)
            {
                case Adc750.ADC750Channel1.E_GainHalf:
                    return 2.0;

                case Adc750.ADC750Channel1.E_GainQuarter:
                    return 4.0;

                case Adc750.ADC750Channel1.E_Internal:
                    return 1.0;

                case Adc750.ADC750Channel1.V_Ext1:
                    return 1.0;
            }
            throw new ArgumentException("Invalid adc750 Channel1");
        }

        protected override double MultiplierForChannel2(int channel_Selection)
        {
            // Only I_NotConnected differs from 1, at 0.25; codes without a case throw
            // ArgumentException.
            Adc750.ADC750Channel2 _channel_Selection = (Adc750.ADC750Channel2)(byte)channel_Selection;
            switch (_channel_Selection)
           {
                case Adc750.ADC750Channel2.I_NotConnected:
                   return .25;

               case Adc750.ADC750Channel2.I_Internal:
                    return 1.00;

                case Adc750.ADC750Channel2.Q_Internal:
                    return 1.0;

                case Adc750.ADC750Channel2.V_Ext2:
                    return 1.0;
            }
            throw new ArgumentException("Invalid adc750 Channel2");
        }
    }
}
