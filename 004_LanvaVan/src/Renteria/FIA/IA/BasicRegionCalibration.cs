/*
 * Applies a two-region correction that does not depend on the channel. The four basic-region
 * polynomials are fetched once from the calibration cache and kept. Every Value call then picks
 * the region-1 or region-2 pair by comparing the sample frequency with RegionSelectionFrequency,
 * and then defers to base.Value.
 */
using System.Collections.Generic;
using LanvaVan.Renteria.FIA.IA;
using static LanvaVan.Renteria.IA;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria.FIA.IA
{
	internal class BasicRegionCalibration : RegionCalibration
	{
		/// <summary>
		/// Keyed by polynomial ID; each ID is stored at most once, so later samples reuse the first
		/// polynomial fetched for it.
		/// </summary>
		private readonly Dictionary<IACalibration.PolynomialID, Polynomial<double>> _calFunctions = new Dictionary<IACalibration.PolynomialID, Polynomial<double>>();

		public BasicRegionCalibration(double regionSelectionFrequency)
			: base(regionSelectionFrequency)
		{
		}

		private void Add(ImpedanceAnalyzerIA ia, IACalibration.PolynomialID id)
		{
			if (!this._calFunctions.ContainsKey(id)) {
				this._calFunctions.Add(id, ia.CalibrationCache.GetPolyNomial(id));
			}
		}

		protected override void OnSample(ImpedanceAnalyzerIA ia, ImpedanceCalculationIA snapshot)
		{
			this.Add(ia, IACalibration.PolynomialID.BasicRegion1Modulus);
			this.Add(ia, IACalibration.PolynomialID.BasicRegion1Phase);
			this.Add(ia, IACalibration.PolynomialID.BasicRegion2Modulus);
			this.Add(ia, IACalibration.PolynomialID.BasicRegion2Phase);
			this.PerformCalibration = true;
			base.OnSample(ia, snapshot);
		}

		private Polynomial<double> GetFunction(IACalibration.PolynomialID id)
		{
			if (this._calFunctions.ContainsKey(id)) {
				return this._calFunctions[id];
			}

			return null;
		}

		protected override ComplexFreq Value(ComplexFreq x)
		{
			if (x.Frequency == 0.0) {
				return new ComplexFreq(x.Frequency, x.Complex);
			}

			// The boundary itself belongs to region 1: with a limit of 1000000, a sample at
			// 1000000 Hz uses region 1 and one at 1000001 Hz uses region 2.
			if (x.Frequency <= this.RegionSelectionFrequency) {
				this.ModulusFunction = this.GetFunction(IACalibration.PolynomialID.BasicRegion1Modulus);
				this.PhaseFunction = this.GetFunction(IACalibration.PolynomialID.BasicRegion1Phase);
			}
			else {
				this.ModulusFunction = this.GetFunction(IACalibration.PolynomialID.BasicRegion2Modulus);
				this.PhaseFunction = this.GetFunction(IACalibration.PolynomialID.BasicRegion2Phase);
			}

			return base.Value(x);
		}
	}
}
