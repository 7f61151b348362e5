/*
 * Adc10MSettingsConverter adapts Adc750SettingsConverter to the 10M device. It picks a gain from
 * an expected signal range and caps the AD frequency for each adds-per-point count. It also
 * rejects 2048 and 4096 adds and turns gain register codes into scale multipliers, while channel
 * selection leaves scaling unchanged.
 */
using System;
using LanvaVan.Renteria;

namespace LanvaVan.Renteria
{
	internal class Adc10MSettingsConverter : Adc750SettingsConverter
	{
		public Adc10MSettingsConverter()
			: this(91.554)
		{
		}

		internal Adc10MSettingsConverter(double minAdFrequency) : base(minAdFrequency)
		{}


		/// <summary>
		/// Starts from a default HAdc10MSettings selector, whose GetGainChannel1Selector returns an
		/// Adc10MGainChannel1Selector, so the as cast yields that type. It then overwrites the
		/// channel with the caller's choice and the gain with DetermineGain's result.
		/// </summary>
		public override GainChannelSelector CalculateGainChannel1(double upperValue, double lowerValue, GainChannelSelector.Channel1SelectUser channel)
		{
			Adc10MGainChannel1Selector ret = new HAdc10MSettings().GetGainChannel1Selector() as Adc10MGainChannel1Selector;
			ret.UserChannel = channel;
			ret.DriverGainT = DetermineGain(upperValue, lowerValue);
			return ret;
		}

		/// <summary>
		/// Takes the larger magnitude of the two limits plus 5% headroom and picks the highest gain
		/// whose range still fits. Example: upper 0.48 and lower -0.3 give 0.504, which misses the
		/// 0.5 limit, so Gain_10 is returned; upper 2 gives 2.1 and Gain_1.
		/// </summary>
		private Adc10M.ADC10MGain DetermineGain(double upperValue, double lowerValue)
		{
			double toLimit = Math.Max(Math.Abs(upperValue), Math.Abs(lowerValue));
			toLimit *= 1.05;

			if (toLimit < 0.5) return Adc10M.ADC10MGain.Gain_20;
			if (toLimit < 1) return Adc10M.ADC10MGain.Gain_10;
			if (toLimit < 2) return Adc10M.ADC10MGain.Gain_5;
			return Adc10M.ADC10MGain.Gain_1;
		}


		internal override double MaxAdFrequencyForAddition(Adc750.AdcAddsPerPoint addsPerPoint)
		{

            // The allowed frequency falls as the adds count grows, and the Adds_0001 entry equals
            // HAdc10M.MaxConversionFrequency. Adds_2048 and above throw, in line with IsValid and
            // Adc10M.GetMaxAddsPerPoint.
            switch (addsPerPoint)
            {
                case Adc750.AdcAddsPerPoint.Adds_0001:
                    return 1e7;
                case Adc750.AdcAddsPerPoint.Adds_0002:
                    return 7.5e6;
                case Adc750.AdcAddsPerPoint.Adds_0004:
                    return 6.6666667e6;
                case Adc750.AdcAddsPerPoint.Adds_0008:
                    return 5.45454545e6;
                case Adc750.AdcAddsPerPoint.Adds_0016:
                    return 4.6153846e6;
                case Adc750.AdcAddsPerPoint.Adds_0032:
                    return 4e6;
                case Adc750.AdcAddsPerPoint.Adds_0064:
                    return 3.529411e6;
                case Adc750.AdcAddsPerPoint.Adds_0128:
                    return 3.157894e6;
                case Adc750.AdcAddsPerPoint.Adds_0256:
                    return 2.727272e6;
                case Adc750.AdcAddsPerPoint.Adds_0512:
                    return 2.5e6;
                case Adc750.AdcAddsPerPoint.Adds_1024:
                    return 2.4e6;
                default:
                    throw new ArgumentException("Adc10MSettingsConverter.MaxAdFrequencyForAddition. Invalid AddsPerpoint");
            }
		}

		protected override bool IsValid(Adc750.AdcAddsPerPoint addsPerPoint)
		{
			if (addsPerPoint == Adc750.AdcAddsPerPoint.Adds_2048 || addsPerPoint == Adc750.AdcAddsPerPoint.Adds_4096)
				return false;
			return true;
		}

		/// <summary>
		/// gain is equal for both sides
		/// </summary>
		protected override double MultiplierForGain(int gainAdc)
		{
			// Returns the reciprocal of the gain, keyed by register code. For example, code 3
			// (Gain_5) gives 0.2 and code 2 (Gain_20) gives 0.05.
			switch (gainAdc)
			{
				case (int)Adc10M.ADC10MGain.Gain_1: return 1;
				case (int)Adc10M.ADC10MGain.Gain_5: return 0.2;
				case (int)Adc10M.ADC10MGain.Gain_10: return 0.1;
				case (int)Adc10M.ADC10MGain.Gain_20: return 0.05;
				default: throw new ArgumentException("Invalid adc10M gain");
			}
		}

		protected override double MultiplierForChannel1(int channel_Selection)
		{
			// Channel selection does not affect scaling for this device, so both channels use a
			// multiplier of 1 whatever the selection.
			return 1;
		}
		protected override double MultiplierForChannel2(int channel_Selection)
		{
			return 1;
		}

	}
}
