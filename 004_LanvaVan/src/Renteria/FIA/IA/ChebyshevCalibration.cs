/*
 * Corrects a sample for the gain stage of one channel, using fitted functions of two inputs:
 * frequency and VGA gain. OnSample records the channel's current VGA gain and caches the four
 * region functions for that channel from the calibration cache. Value then picks the region by
 * frequency, divides the modulus by the fitted modulus and subtracts the fitted phase. Unlike the
 * polynomial calibrations, Value builds its result itself and never calls base.Value.
 */
using System.Collections.Generic;
using LanvaVan.Renteria.FIA.IA;
using static LanvaVan.Renteria.IA;
using LanvaVan.Maths;
using LanvaVan.Maths.Fit3D;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.IA
{
	internal class ChebyshevCalibration : RegionCalibration
	{
		public int Channel
		{
			get;
		}

		/// <summary>
		/// Filled lazily per ID and never replaced, so a function fetched on the first sample is
		/// reused for later ones. GetFunction returns null for IDs not yet added.
		/// </summary>
		private readonly Dictionary<IACalibration.PolynomialID, IFittingFunction3D> _calFunctions = new Dictionary<IACalibration.PolynomialID, IFittingFunction3D>();

		public ChebyshevCalibration(int channel, double regionSelectionFrequency)
			: base(regionSelectionFrequency)
		{
			this.Channel = channel;
		}

		/// <summary>
		/// Captured in OnSample and used as the second argument of both fitted functions, so Value
		/// uses the gain that was current at the last sample.
		/// </summary>
		public double VgaGain
		{
			get;
			private set;
		}

		private void Add(ImpedanceAnalyzerIA ia, IACalibration.PolynomialID id)
		{
			if (!this._calFunctions.ContainsKey(id)) {
				this._calFunctions.Add(id, ia.CalibrationCache.GetChebyShev(id));
			}
		}

		private IFittingFunction3D GetFunction(IACalibration.PolynomialID id)
		{
			if (this._calFunctions.ContainsKey(id)) {
				return this._calFunctions[id];
			}
			else {
				return null;
			}
		}

		private void OnSampleChannel1(ImpedanceAnalyzerIA ia)
		{
			this.VgaGain = ia.VGAGainChannel1;
			this.Add(ia, IACalibration.PolynomialID.GainRegion1Channel1Modulus);
			this.Add(ia, IACalibration.PolynomialID.GainRegion1Channel1Phase);
			this.Add(ia, IACalibration.PolynomialID.GainRegion2Channel1Modulus);
			this.Add(ia, IACalibration.PolynomialID.GainRegion2Channel1Phase);
		}

		private void OnSampleChannel2(ImpedanceAnalyzerIA ia)
		{
			this.VgaGain = ia.VGAGainChannel2;
			this.Add(ia, IACalibration.PolynomialID.GainRegion1Channel2Modulus);
			this.Add(ia, IACalibration.PolynomialID.GainRegion1Channel2Phase);
			this.Add(ia, IACalibration.PolynomialID.GainRegion2Channel2Modulus);
			this.Add(ia, IACalibration.PolynomialID.GainRegion2Channel2Phase);
		}

		protected override void OnSample(ImpedanceAnalyzerIA ia, ImpedanceCalculationIA snapshot)
		{
			// Channel 1 is matched exactly; any other number uses the channel 2 gain and
			// functions.
			if (this.Channel == 1) {
				this.OnSampleChannel1(ia);
			}
			else {
				this.OnSampleChannel2(ia);
			}

			this.PerformCalibration = true;
			base.OnSample(ia, snapshot);
		}

		public IFittingFunction3D ModulusFunction3D
		{
			get;
			protected set;
		}

		public IFittingFunction3D PhaseFunction3D
		{
			get;
			protected set;
		}

		private void SelectFunctionsChannel1(double frequency)
		{
			// Frequencies at or below RegionSelectionFrequency use region 1; frequencies above it
			// use region 2.
			if (frequency <= this.RegionSelectionFrequency) {
				this.ModulusFunction3D = this.GetFunction(IACalibration.PolynomialID.GainRegion1Channel1Modulus);
				this.PhaseFunction3D = this.GetFunction(IACalibration.PolynomialID.GainRegion1Channel1Phase);
			}
			else {
				this.ModulusFunction3D = this.GetFunction(IACalibration.PolynomialID.GainRegion2Channel1Modulus);
				this.PhaseFunction3D = this.GetFunction(IACalibration.PolynomialID.GainRegion2Channel1Phase);
			}
		}

		private void SelectFunctionsChannel2(double frequency)
		{
			if (frequency <= this.RegionSelectionFrequency) {
				this.ModulusFunction3D = this.GetFunction(IACalibration.PolynomialID.GainRegion1Channel2Modulus);
				this.PhaseFunction3D = this.GetFunction(IACalibration.PolynomialID.GainRegion1Channel2Phase);
			}
			else {
				this.ModulusFunction3D = this.GetFunction(IACalibration.PolynomialID.GainRegion2Channel2Modulus);
				this.PhaseFunction3D = this.GetFunction(IACalibration.PolynomialID.GainRegion2Channel2Phase);
			}
		}

		protected override ComplexFreq Value(ComplexFreq x)
		{
			if (x.Frequency == 0.0) {
				return new ComplexFreq(x.Frequency, x.Complex);
			}

			if (this.Channel == 1) {
				this.SelectFunctionsChannel1(x.Frequency);
			}
			else {
				this.SelectFunctionsChannel2(x.Frequency);
			}

			double modulus = x.Complex.Modulus;
			// A missing function leaves that part of the value untouched. Example: a modulus of
			// 2.0 with a fitted value of 0.5 becomes 4.0, and a phase of 0.3 with a fitted value
			// of 0.1 becomes 0.2.
			if (this.ModulusFunction3D != null) {
				modulus /= this.ModulusFunction3D.Value(x.Frequency, this.VgaGain);
			}

			double phase = x.Complex.Phase;
			if (this.PhaseFunction3D != null) {
				phase -= this.PhaseFunction3D.Value(x.Frequency, this.VgaGain);
			}

			return new ComplexFreq(x.Frequency, Complex.FromModulusPhase(modulus, phase));
		}
	}
}
