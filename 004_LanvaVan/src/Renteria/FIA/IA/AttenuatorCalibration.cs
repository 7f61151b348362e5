/*
 * Chooses the attenuator correction for one input channel. On each sample it reads that channel's
 * attenuator setting, loads the matching modulus and phase polynomials from the analyzer's
 * calibration cache, and then hands off to the base sampling step. Att2 and Att5 each have their
 * own polynomial pair per channel, while Att1 and any other setting switch calibration off
 * instead. OnSample must run before Value so that the functions match the current setting.
 */
using LanvaVan.Renteria.FIA.IA;
using static LanvaVan.Renteria.IA;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.IA
{
	internal class AttenuatorCalibration : IACalibrationFunction
	{
		public AttenuatorCalibration(int channel)
		{
			this.Channel = channel;
		}

		public IAAttenuatorSelection _attn
		{
			get;
			private set;
		}

		public int Channel
		{
			get;
		}

		private void OnSampleChannel1(ImpedanceAnalyzerIA ia)
		{
			var attn = ia.InputAttenuationChannel1;
			switch (attn) {
			case IAAttenuatorSelection.Att1: {
				this.PerformCalibration = false;
				break;
			}

			case IAAttenuatorSelection.Att2: {
				this.ModulusFunction = ia.CalibrationCache.GetPolyNomial(IACalibration.PolynomialID.Attenuator2Channel1Modulus);
				this.PhaseFunction = ia.CalibrationCache.GetPolyNomial(IACalibration.PolynomialID.Attenuator2Channel1Phase);
				break;
			}

			case IAAttenuatorSelection.Att5: {
				this.ModulusFunction = ia.CalibrationCache.GetPolyNomial(IACalibration.PolynomialID.Attenuator5Channel1Modulus);
				this.PhaseFunction = ia.CalibrationCache.GetPolyNomial(IACalibration.PolynomialID.Attenuator5Channel1Phase);
				break;
			}

			default: {
				this.PerformCalibration = false;
				break;
			}
			}
		}

		private void OnSampleChannel2(ImpedanceAnalyzerIA ia)
		{
			var attn = ia.InputAttenuationChannel2;
			switch (attn) {
			case IAAttenuatorSelection.Att1: {
				this.PerformCalibration = false;
				break;
			}

			case IAAttenuatorSelection.Att2: {
				this.ModulusFunction = ia.CalibrationCache.GetPolyNomial(IACalibration.PolynomialID.Attenuator2Channel2Modulus);
				this.PhaseFunction = ia.CalibrationCache.GetPolyNomial(IACalibration.PolynomialID.Attenuator2Channel2Phase);
				break;
			}

			case IAAttenuatorSelection.Att5: {
				this.ModulusFunction = ia.CalibrationCache.GetPolyNomial(IACalibration.PolynomialID.Attenuator5Channel2Modulus);
				this.PhaseFunction = ia.CalibrationCache.GetPolyNomial(IACalibration.PolynomialID.Attenuator5Channel2Phase);
				break;
			}

			default: {
				this.PerformCalibration = false;
				break;
			}
			}
		}

		protected override void OnSample(ImpedanceAnalyzerIA ia, ImpedanceCalculationIA snapshot)
		{
			// This is set to true first so that the channel method can turn it off. The order
			// matters: setting it after the switch would turn calibration back on for Att1.
			this.PerformCalibration = true;
			// Channel 1 is matched exactly; every other value, not just 2, is treated as channel
			// 2.
			if (this.Channel == 1) {
				this.OnSampleChannel1(ia);
			}
			else {
				this.OnSampleChannel2(ia);
			}

			base.OnSample(ia, snapshot);
		}

		protected override ComplexFreq Value(ComplexFreq x)
		{
			// At zero frequency the sample comes back as a new, unchanged value and base.Value is
			// skipped.
			if (x.Frequency == 0.0) {
				return new ComplexFreq(x.Frequency, x.Complex);
			}

			return base.Value(x);
		}
	}
}
