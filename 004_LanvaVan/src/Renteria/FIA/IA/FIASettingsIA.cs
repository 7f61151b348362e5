using LanvaVan.Renteria.FIA;
using System;
using System.ComponentModel;

namespace LanvaVan.Renteria.FIA.IA
{
	[Serializable]
	public class FIASettingsIA : FIASettings
	{
		private const int _maxNPC = 256;
		private const int _maxNC = 256;

		public FIASettingsIA()
		{
			this.CyclesInRawData = 1;
			this.CyclesOfAppliedFrequency = 1.0;
			this.CyclesInAveragedData = 1;
		}

		#region Module Settings

		/// <summary>
		/// Maximum feasible Adc sampling frequency
		/// </summary>
		[Category("Module settings")]
		[Description("Maximum feasible Adc sampling frequency")]
		public static double AdcSamplingFrequencyMax => Math.Pow(2, 23);

		/// <summary>
		/// Maximum possible raw data points
		/// </summary>
		[Category("Module settings")]
		[Description("Maximum possible raw data points")]
		public static int MaxPointsInRawData => Convert.ToInt32(Math.Pow(2, 20));

		#endregion

		#region Settings based on calculations

		/// <summary>
		/// Extra result from Calculation (2). PCa are calculated ones. PC_Win is fixed later for width of data
		/// </summary>
		[Category("Calculated settings")]
		public int AddsPerPoint
		{
			get;
			private set;
		}

		/// <summary>
		/// Ratio between Cycles in raw data / CyclesInAveragedData
		/// </summary>
		[Category("Calculated settings")]
		[Description("= Cycles in RawData / CyclesInAveragedData")]
		public int Overlays => this.CyclesInRawData / this.CyclesInAveragedData;

		/// <summary>
		/// Total number of points in raw data.
		/// </summary>
		[Category("Calculated settings")]
		[Description("Total number of points in raw data.")]
		public int PointsInRawData
		{
			get;
			private set;
		}

		/// <summary>
		/// Sampling frequency of the adc
		/// </summary>
		[Category("Calculated settings")]
		[Description("Sampling frequency of the adc")]
		public double AdcSamplingFrequency
		{
			get;
			private set;
		}

		/// <summary>
		/// The frequency in the fft of samplind signal (i.e. = applied frequency with oversampling, aliased frequency when undersampling)
		/// </summary>
		[Category("Calculated settings")]
		[Description("The frequency in the fft of samplind signal (i.e. = applied frequency with oversampling, aliased frequency when undersampling)")]
		public double SamplingFrequency
		{
			get;
			private set;
		}

		/// <summary>
		/// Total time of the acquisition
		/// </summary>
		[Category("Calculated settings")]
		[Description("Total time of the acquisition")]
		public override double AcquisitionTime
		{
			get => Convert.ToDouble(this.PointsInRawData) / this.AdcSamplingFrequency;
			protected set => throw new NotSupportedException(nameof(FIASettingsIA) + ".set_" + nameof(FIASettingsIA.AcquisitionTime));
		}

		[Category("Calculated settings")]
		public int SamplingStep
		{
			get;
			private set;
		}

		[Category("Calculated settings")]
		public int InterleavePoints
		{
			get;
			private set;
		}
		#endregion

		/// <summary>
		/// Any step other than 1 means each sample skips whole cycles of the applied signal, so it
		/// counts as undersampling.
		/// </summary>
		protected override bool IsUnderSampled()
		{
			if (this.SamplingStep == 1)
				return false;
			return true;
		}

		public override FIASettings CalculateSettings(double frequencyApplied, int cyclesOfAppliedFrequency, int cyclesInAveragedData, int pointsInAveragedData, int additionsPerPoint)
		{
			return FIASettingsIA.CalculateSettingsStatic(frequencyApplied, cyclesOfAppliedFrequency, cyclesInAveragedData, pointsInAveragedData, AdcSamplingFrequencyMax, MaxPointsInRawData, additionsPerPoint);
		}


		/// <summary>
		/// Checks if calculation of number of cycles is fesible.
		/// </summary>
		/// <param name="frequency">Frequency</param>
		/// <param name="Cr">Cycles in raw data</param>
		/// <param name="PCr">= PCa * NPC points on averaged data per cycle</param>
		/// <returns>True if calulation is OK, False otherwise.</returns>
		private bool Check(double frequency, int Cr, double PCr)
		{
			// Both limits must hold: Cr·PCr points must fit in raw memory, and frequency·PCr must
			// not exceed the maximum ADC rate.
			if ((Convert.ToInt64(Math.Floor(Convert.ToDouble(Cr) * PCr)) <= MaxPointsInRawData) && frequency * PCr <= AdcSamplingFrequencyMax) {
				return true;
			}
			else {
				return false;
			}
		}

		/// <summary>
		/// Maximize NPC from PCa and with respect of maximum allowed NC
		/// </summary>
		private int FitNPC(double frequency, int Cr, double PCa)
		{
			if (Cr <= 0) {
				throw new ArgumentOutOfRangeException("Cr", string.Format("Cr={0}, Cr must be > 0", Cr));
			}

			if (PCa <= 0) {
				throw new ArgumentOutOfRangeException("PCa", string.Format("PCa={0}, PCa must be > 0", PCa));
			}

			int NPC = 1;
			// Grows the multiplier while the next value still passes Check, capped at 256. Returns
			// at least 1 even if that value fails Check.
			while (Check(frequency, Cr, Convert.ToDouble(NPC + 1) * PCa) && NPC < _maxNPC) {
				NPC++;
			}

			return NPC;
		}

		/// <summary>
		/// Cr must be a multiple of Ca. Ca is moved up to the next divisor of Cr that keeps Cr/Ca
		/// within the maximum, or to Cr itself.
		/// NC changes only if Pa/Ca stays at or above the minimum points per cycle; otherwise the
		/// old Cr/Ca is returned, which ends the caller's loop.
		/// </summary>
		private int NextNC(int Cr, int Ca, int Pa, double PCa_minimum)
		{
			if ((Cr % Ca) != 0) {
				throw new Exception("Invalid start parameters");
			}

			int NC = Cr / Ca;

			// fast increment of number of cycles
			// goes to next integer divider
			do {
				Ca++;
			}
			while ((((Cr % Ca) != 0) || ((Cr / Ca) > _maxNC)) && (Ca < Cr));

			if ((Convert.ToDouble(Pa) / Convert.ToDouble(Ca)) >= PCa_minimum) {
				NC = Math.Min(_maxNC, Math.Max(1, Cr / Ca));
			}

			return NC;
		}

		[Obsolete("Calculation (1) old fashion, with prime problem", false)]
		internal override FIASettings CalculateSettings(double frequencyApplied, int cyclesOfAppliedFrequency, int pointsInAveragedData, double minPointsPerCycleInAverageData)
		{
			int Cr = cyclesOfAppliedFrequency;
			int Pa = pointsInAveragedData;

			int Cab = -1;
			int NPCb = -1;
			bool Limit = false;

			int Ca;
			int NC = Cr;
			do {
				Ca = NC;
				int Cai = Cr / Ca;
				double PCai = Convert.ToDouble(Pa) / Convert.ToDouble(Cai);

				int NPCi = this.FitNPC(frequencyApplied, Cr, PCai);
				double PCri = Convert.ToDouble(NPCi) * PCai;

				// The first candidate that passes Check sets Limit, and from then on only passing
				// candidates with a larger NPC replace it. Until then every candidate is kept, so
				// some result always remains.
				if (this.Check(frequencyApplied, Cr, PCri) && NPCi > NPCb) {
					Cab = Cai;
					NPCb = NPCi;
					Limit = true;
				}
				else if (!Limit) {
					Cab = Cai;
					NPCb = NPCi;
				}

				// Next NC
				NC = this.NextNC(Cr, Cai, Pa, minPointsPerCycleInAverageData);
			}
			while (NC != Ca);

			return CalculateSettings(frequencyApplied, Cr, Cab, Pa, NPCb);
		}

		public override FIASettings CalculateSettings(double frequencyApplied, int cyclesOfAppliedFrequency, int cyclesInAveragedData, int pointsInAveragedData)
		{
			// The averaged data cannot hold more cycles than are applied.
			cyclesInAveragedData = Math.Min(cyclesInAveragedData, cyclesOfAppliedFrequency);
			int additionsPerPoint = FitNPC(frequencyApplied, cyclesOfAppliedFrequency, (Convert.ToDouble(pointsInAveragedData) / Convert.ToDouble(cyclesInAveragedData)));

			return CalculateSettings(frequencyApplied, cyclesOfAppliedFrequency, cyclesInAveragedData, pointsInAveragedData, additionsPerPoint);
		}

		#region Calculate settings static

		internal static FIASettingsIA CalculateSettingsStatic(double frequencyApplied, int cyclesOfAppliedFrequency, int cyclesInAveragedData, int pointsInAveragedData,
			// Adc constrains
			double maxAdcFrequency, int maxPointsInMemory,
			 // Extra given
			 int additionsPerPoint)
		{
			FIASettingsIA settings = new FIASettingsIA();

			// Make the number of points per cycle a divider of the points in averaged data
			int pointsPerCycle = pointsInAveragedData / cyclesInAveragedData;
			if (pointsPerCycle <= 0) {
				throw new ArgumentOutOfRangeException("PCa", string.Format("PCa={0}, PCa must be > 0", pointsPerCycle));
			}

			// Raises points per cycle until it divides Pa exactly, then derives cycles from it.
			// Example: Pa=100, Ca=3 gives 33, which becomes 34 and then 50, so Ca becomes 2.
			while (pointsInAveragedData % pointsPerCycle != 0) {
				pointsPerCycle++;
			}

			cyclesInAveragedData = pointsInAveragedData / pointsPerCycle;

			double dt1 = 1.0 / maxAdcFrequency;              // minimum time difference between points
			double dt2 = 1.0 / frequencyApplied / Convert.ToDouble(pointsPerCycle);  // required time difference between points in averaged data
			double dt3 = dt2 / Convert.ToDouble(additionsPerPoint); // upsampling
			double dt4 = 1e-06;

			// Check if points can be measured; if not lower the number of additions
			while (additionsPerPoint > 1 && dt3 < dt1) {
				additionsPerPoint--;
				dt3 = dt2 / Convert.ToDouble(additionsPerPoint);
			}

			// Detemine the undersampling factor (odd steps only)
			int samplingStep = 1;
			double dt5 = dt3 * Convert.ToDouble(samplingStep);
			// Only odd steps are used, so DetermineCycleIndex accepts the step.
			while (dt5 < dt1) {
				samplingStep += 2;
				dt5 = dt3 * Convert.ToDouble(samplingStep);
			}

			// Example: 256 / 10 additions gives floor 25, kept at least 1.
			int addsPerPointMax = Math.Max(1, Convert.ToInt32(Math.Floor(Convert.ToDouble(_maxNPC) / Convert.ToDouble(additionsPerPoint))));
			int pointsInRawData = pointsInAveragedData * additionsPerPoint;

			// Is lower N_PC possible because not enough cycles?
			int cyclesInRawData = samplingStep * cyclesInAveragedData * addsPerPointMax;
			// The raw cycles must fit within the applied cycles; the multiplier is reduced until
			// they do or until it reaches 1.
			while (addsPerPointMax > 1 && cyclesInRawData > cyclesOfAppliedFrequency) {
				addsPerPointMax--;
				cyclesInRawData = samplingStep * cyclesInAveragedData * addsPerPointMax;
			}

			// Is lower N_PC possible because not enough memory?
			int REAL_POINTS = pointsInRawData * addsPerPointMax;
			while (addsPerPointMax > 1 && REAL_POINTS > maxPointsInMemory) {
				addsPerPointMax--;
				REAL_POINTS = pointsInRawData * addsPerPointMax;
			}

			// Look for a larger sampling step while enough cycles remain
			do {
				int samplingStep2 = samplingStep;

				// Candidate steps skip any value that divides the raw point count exactly, and a
				// larger step is accepted only while the cycles stay below the applied count and
				// the spacing stays below dt4.
				do {
					samplingStep2 += 2;
				} while ((pointsInRawData % samplingStep2) == 0);

				dt5 = dt3 * Convert.ToDouble(samplingStep2);
				cyclesInRawData = samplingStep2 * cyclesInAveragedData * addsPerPointMax;

				if ((cyclesInRawData < cyclesOfAppliedFrequency) && (dt5 < dt4)) {
					samplingStep = samplingStep2;
				}
			} while ((cyclesInRawData < cyclesOfAppliedFrequency) && (dt5 < dt4));

			// With the new sampling step recalc dt5
			dt5 = dt3 * Convert.ToDouble(samplingStep);

			// Detemine how many cycles we have to throw away to make the number of cycles shorter
			int cycleIndex = DetermineCycleIndex(1, samplingStep, pointsInRawData);
			// Zero means step·0 already gives index 1 mod the point count, which cannot happen for
			// a point count above 1. This guard rejects that case.
			if (cycleIndex >= int.MaxValue || cycleIndex <= 0) {
				throw new ArgumentOutOfRangeException("Pa", string.Format("Pa={0}, Additions {1} Can't find interleave", pointsInAveragedData, additionsPerPoint));
			}

			// Store the sample frequency
			double ADC_SAMPLING_FREQUENCY = 1.0 / dt5;

			// Applied cycles are derived from the interleave index, not from the step, so the
			// value stored can differ from the requested count.
			int REAL_CYCLESofAPPLIEDfrequency = cycleIndex * cyclesInAveragedData * addsPerPointMax;
			REAL_POINTS = pointsInRawData * addsPerPointMax;

			// store settings
			settings.AdcSamplingFrequency = ADC_SAMPLING_FREQUENCY;
			settings.SamplingFrequency = ADC_SAMPLING_FREQUENCY;
			settings.dTBasis = dt2;
			settings.CyclesOfAppliedFrequency = REAL_CYCLESofAPPLIEDfrequency;
			settings.InterleavePoints = cycleIndex;
			settings.CyclesInRawData = cyclesInAveragedData * addsPerPointMax;
			settings.PointsInRawData = REAL_POINTS;
			settings.AddsPerPoint = additionsPerPoint;
			settings.CyclesInAveragedData = cyclesInAveragedData;
			settings.PointsInAveragedData = pointsInAveragedData;
			settings.SamplingStep = samplingStep;

			// Calculate SamplingFrequency in case of under sampling
			if (settings.SamplingStep > 1)
				settings.SamplingFrequency = 1.0 / ((1.0 / frequencyApplied) + settings.dTBasis);

			return settings;
		}
		#endregion

		#region Determine cycles and interleave

		/// <summary>
		/// Find a number of cycles (C2) which will be feasible for interleave method.  C2 * Interleave = C1
		/// C1 = C / GCD(C, N)
		/// C2 with cyclesInAveragedData * c2 / pointsInAveragedData is prime
		/// </summary>
		public static int DetermineCycleIndex(int samplingIndex, int samplingStep, int pointsInAveragedData)
		{
			int samplingIndex2 = -1;

			// An even step is rejected before the search starts.
			if ((samplingStep % 2) == 0)
				throw new ArgumentException(string.Format(nameof(FIASettingsIA) + "." + nameof(DetermineCycleIndex) + ": sampling step (={0}) must be odd", samplingStep));

			if (pointsInAveragedData < 1)
				return 1;

			// smaller Pa make the sampling step
			if (pointsInAveragedData < samplingStep) {
				// Integer division: step 7 with Pa 3 gives 7/3·2 = 4, so Pa becomes 12 and exceeds
				// the step.
				pointsInAveragedData *= Convert.ToInt32(samplingStep / pointsInAveragedData * 2); // times two will definitely fit the sampling step
			}

			int indexResult;
			do {
				samplingIndex2++;
				// Finds the smallest multiple of the step that lands on the given index modulo the
				// point count. Example: step 3, 10 points, index 1 gives 7, since 21 mod 10 = 1.
				// If no such multiple exists an ArgumentException is thrown.
				indexResult = (samplingIndex2 * samplingStep) % pointsInAveragedData;
			} while (indexResult != samplingIndex && samplingIndex2 < pointsInAveragedData);

			if (indexResult != samplingIndex)
				throw new ArgumentException(string.Format(nameof(FIASettingsIA) + "." + nameof(DetermineCycleIndex) + ": sampling step (={0}) has no interleave", samplingStep));

			return samplingIndex2;
		}
		#endregion

		#region Average 2 - real sampling
		private static int DetermineAddsPerPoint(double interleave)
		{
			if (interleave >= 1.0)
				return 1;
			return Convert.ToInt32(Math.Floor(1.0 / interleave));
		}

		public static int DetermineInterleave(double x, int pointsInAveragedData)
		{
			if (x <= 1.0)
				return 1;

			int samplingStep = Convert.ToInt32(Math.Ceiling(x));

			// Smaller Pa gives a ceiling we should not surpass
			if (pointsInAveragedData < samplingStep) {
				pointsInAveragedData *= Convert.ToInt32(samplingStep / pointsInAveragedData * 2);
			}

			// The step must be odd and must not divide the point count. Example: x=4.2 with 20
			// points gives 5, which divides 20, so the result is 7.
			while ((samplingStep % 2 == 0) || (pointsInAveragedData % samplingStep == 0)) {
				samplingStep++;
			}

			return samplingStep;
		}

		#endregion

		#region Calculations and conversions

		private static int MakeNmaalValue(int valueToMakeNmaal, int baseValue)
		{
			int rest = valueToMakeNmaal % baseValue;
			return valueToMakeNmaal - rest;
		}

		private static int MakeNmaalValue(int valueToMakeNmaal, double baseValue)
		{
			return Convert.ToInt32(MakeNmaalValue((double)valueToMakeNmaal, baseValue));
		}

		/// <summary>
		/// Rounds down to a multiple of baseValue, but never below one baseValue.
		/// </summary>
		private static double MakeNmaalValue(double valueToMakeNmaal, double baseValue)
		{
			int factor = Convert.ToInt32(Math.Floor(valueToMakeNmaal / baseValue));
			if (factor < 1)
				factor = 1;

			return (Convert.ToDouble(factor) * baseValue);
		}

		private static double CalcPointsPerCycle(int pointsInData, int cyclesInData)
		{
			return (Convert.ToDouble(pointsInData) / Convert.ToDouble(cyclesInData));
		}

		private static int CalculateAddsPerPoints(int cyclesInAveragedData, int cyclesInRawData, int pointsInAveragedData, int pointsInRawData)
		{
			// The products are done in long to avoid int overflow; the quotient truncates.
			return Convert.ToInt32((Convert.ToInt64(pointsInRawData) * Convert.ToInt64(cyclesInAveragedData)) / (Convert.ToInt64(pointsInAveragedData) * Convert.ToInt64(cyclesInRawData)));
		}

		public static int CalculatePointsInAveragedData(int cyclesInAveragedData, int cyclesInRawData, int addsPerPoint, int pointsInRawData)
		{
			return Convert.ToInt32(Convert.ToInt64(pointsInRawData) * Convert.ToInt64(cyclesInAveragedData) / (Convert.ToInt64(addsPerPoint) * Convert.ToInt64(cyclesInRawData)));
		}

		private static int CalculatePointsInRawData(int cyclesInAveragedData, int cyclesInRawData, int pointsInAveragedData, int addsPerPoint)
		{
			return ((cyclesInRawData * pointsInAveragedData * addsPerPoint) / cyclesInAveragedData);
		}

		private static int CalculateCyclesInRawData(int cyclesInAveragedData, int adds, int pointsInAveragedData, int pointsInRawData)
		{
			return Convert.ToInt32((Convert.ToInt64(pointsInRawData) * Convert.ToInt64(cyclesInAveragedData)) / (Convert.ToInt64(pointsInAveragedData) * Convert.ToInt64(adds)));
		}

		private static int CalculateCyclesInAverageData(int cyclesInRawData, int adds, int pointsInAveragedData, int pointsInRawData)
		{
			return Convert.ToInt32((Convert.ToInt64(pointsInAveragedData) * Convert.ToInt64(adds) * Convert.ToInt64(cyclesInRawData)) / (Convert.ToInt64(pointsInRawData)));
		}

		public static int CalculatePointsInAverageData(int cyclesInAveragedData, int cyclesInRawData, int adds, int pointsInRawData)
		{
			return Convert.ToInt32((Convert.ToInt64(pointsInRawData) * Convert.ToInt64(cyclesInAveragedData)) / (Convert.ToInt64(adds) * Convert.ToInt64(cyclesInRawData)));
		}

		#endregion
	}
}
