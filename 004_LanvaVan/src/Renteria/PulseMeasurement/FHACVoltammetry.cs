/*
 * Runs an AC voltammetry scan. A stepped base pulse follows Start value, Step, Interval time and
 * Modulation time, while an AC pulse adds a sine whose frequency, amplitude, length and harmonic
 * become DAC data and calculation settings. OnHEIChanged wires the AC pulse to the instrument's
 * current, potential and setpoint properties. SyncHostToEmbedded then calibrates the AC pulse and
 * configures it from those properties. Frequency, amplitude and harmonic have no change handlers,
 * so new values take effect only at the next SyncHostToEmbedded.
 */
using LanvaVan.Renteria.Parameters;
using LanvaVan.Utils.Sequencer;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LanvaVan.Renteria.PulseMeasurement
{
	[Serializable]
	public class FHACVoltammetry : PulseMeasurement, Utils.Sequencer.Simulation.ISimulatable, Utils.Sequencer.IRealtimeParameterUpdates
	{
		/// <summary>
		/// Lower bound on the loop cycles from CalculateLoopCycles, applied even when the
		/// modulation time rounds to 0 or 1 cycles.
		/// </summary>
		private const int LoopCyclesMin = 2;

		public FHACVoltammetry() : this(TheRenteria.DefaultInstance.GetMainElectrochemicalInterface()) { }

		public FHACVoltammetry(HEI ei) : base(ei)
		{
			CommandParameters13.Add(new CommandParameter(@"Frequency", @"Frequency", new ParameterObject(0.0), @"Hz"));
			CommandParameters13.Add(new CommandParameter(@"Modulation amplitude", @"ModulationAmplitude", new ParameterObject(0.0), @"V"));
			CommandParameters13.Add(new CommandParameter(@"Modulation time", @"ModulationTime", new ParameterObject(0.0), @"s"));
			CommandParameters13.Add(new CommandParameter(@"Harmonic", @"Harmonic", new ParameterObject(1)));
			CommandParameters13.SetParent(this);

			// ACPulse reads Pulses[1] as the AC pulse, so the AC pulse must be added second, after
			// this stop pulse.
			StopPulse = AddPulse(@"acvpulse0.{0}");
			StopPulse.DefaultParameterType = ParameterType.Signal;
			AddACPulse(@"acvpulse1.{0}");

			SubscribeToParameterChangeEvents();

			Frequency = 37; // Hz
			ModulationAmplitude = 0.025; // Volt
			ModulationTime = 0.2; // seconds.
			IntervalTime = 0.6; // seconds
			StartValue = -1.2;
			StopValue = 0.05;
			StepValue = 0.005;
			this.Harmonic = 1;
			HEI = ei;
		}

		#region Pulses
		/// <summary>
		/// Returns null while fewer than two pulses exist. Only OnHEIChanged checks for null;
		/// CalibrateACPulse and ConfigureACPulse use the value directly.
		/// </summary>
		private HACPulse ACPulse { get { return Pulses.Count >= 2 ? (HACPulse)Pulses[1] : null; } }
		#endregion

		#region Weergegeven parameters

		[Category(@"aPulse measurement")]
		public double Frequency { get { return CommandParameters13[@"Frequency"].ValueAsDouble; } set { CommandParameters13[@"Frequency"].Value = value; } }
		[Category(@"aPulse measurement")]
		public double ModulationAmplitude { get { return CommandParameters13[@"Modulation amplitude"].ValueAsDouble; } set { CommandParameters13[@"Modulation amplitude"].Value = value; } }
		[Category(@"aPulse measurement")]
		public double ModulationTime { get { return CommandParameters13[@"Modulation time"].ValueAsDouble; } set { CommandParameters13[@"Modulation time"].Value = value; } }
		public int Harmonic { get { return CommandParameters13[@"Harmonic"].ValueAsInt; } set { CommandParameters13[@"Harmonic"].Value = value; } }
		#endregion

		#region Parameternames
		public class ParameterNames
		{
			public const string Frequency = "Frequency";
			public const string ModulationAmplitude = "Modulation amplitude";
			public const string ModulationTime = "Modulation time";
			public const string Harmonic = "Harmonic";
			public const string CalculatedZModulus = "ZModulus";
			public const string CalculatedZReal = "ZReal";
			public const string CalculatedZImaginary = "ZImaginary";
			public const string CalculatedYModulus = "YModulus";
			public const string CalculatedYReal = "YReal";
			public const string CalculatedYImaginary = "YImaginary";
			public const string CalculatedPhase = "Phase";
			public const string CalculatedCapacity = "CapacityS";
			public const string CalculatedIModulus = "IModulus";
			public const string CalculatedIReal = "IReal";
			public const string CalculatedIImaginary = "IImaginary";
			public const string CalculatedHReal = "HReal";
			public const string CalculatedHImaginary = "HImaginary";
		}
		#endregion

		protected override void OnCreateSubcomponents(EFunctionHandler fh, Apk.FunctionCallLayer fcl)
		{
			base.OnCreateSubcomponents(fh, fcl);
		}

		public override void SyncHostToEmbedded()
		{
			base.SyncHostToEmbedded();
			// Calibration runs after the base sync and before ConfigureACPulse loads cycles and
			// sine data.
			CalibrateACPulse();
			ConfigureACPulse();
		}

		protected override void OnHEIChanged(object sender, Utils.ValueChangeEventArgs<HEI> e)
		{
			var ei = e.Value;

			if (ACPulse == null)
				return;

			// Properties come from the instrument bound to the new interface, so the AC pulse
			// follows interface changes.
			var instrument = TheRenteria.FindInstance(ei).GetInstrument();
			var getSetValues = ei.GetGetSetValueDescriptor().GetSetValues();

			ACPulse.GetSetCurrentRange = getSetValues["CurrentRange"];

			// The AC current and AC potential properties replace the plain ones only when the
			// instrument lists them as raw properties.
			var calcCurrentProperty = instrument.Signals.SearchProperty(ei, SystemSignal.Current) as HCalcCurrentProperty;
			if (instrument.Signals.RawProperties.Contains(SystemSignal.ACCurrent.ToString()))
			{
				calcCurrentProperty = instrument.Signals.SearchProperty(SystemSignal.ACCurrent) as HCalcCurrentProperty;
			}
			ACPulse.CalcCurrentProperty = calcCurrentProperty;

			var potentialCalcProperty = instrument.Signals.SearchProperty(SystemSignal.Potential);
			if (instrument.Signals.RawProperties.Contains(SystemSignal.ACPotential.ToString()))
			{
				potentialCalcProperty = instrument.Signals.SearchProperty(SystemSignal.ACPotential);
			}
			ACPulse.PotentialCalcProperty = potentialCalcProperty;

			ACPulse.SetpointCalcProperty = instrument.Signals.SearchProperty(ei, SystemSignal.ACSetpoint);
			// The base handler runs only after the AC pulse is wired; without an AC pulse the
			// method returns before reaching it.
			base.OnHEIChanged(sender, e);
		}

		internal void CalibrateACPulse()
		{
			var dacChannel = ACPulse.DSGS_E.EDSGS.DacChannel;

			// The DAC channel is set to -1 only while Calibrate runs and is then restored.
			// Afterwards the current generator receives a copy of the potential generator's
			// calibration.
			ACPulse.DSGS_E.EDSGS.DacChannel = -1;
			ACPulse.DSGS_E.EDSGS.Calibrate();
			ACPulse.DSGS_E.EDSGS.DacChannel = dacChannel;

			LanvaVan.Renteria.DSGS.EDSGS.CopyCalibration(ACPulse.DSGS_E.EDSGS, ACPulse.DSGS_I.EDSGS);
		}

		internal void ConfigureACPulse()
		{
			ACPulse.EAcPulse.OptionAutomaticCurrentRangingHandle = HObjectBase.GetHandle(OptionAcr);
			// Currents are added only when an ACR option exists and the instrument has a raw AC
			// current.
			ACPulse.EAcPulse.AutomaticCurrentRangingAddCurrents = (OptionAcr != null) && TheRenteria.FindInstance(HEI).GetInstrument().Signals.RawProperties.Contains(SystemSignal.ACCurrent.ToString());

			double frequency = Frequency;
			var sinusCalculator = CreateSinusCalculator(frequency);
			int loopCycles = CalculateLoopCycles(sinusCalculator, ModulationTime);
			// Uses integer division, so 5 loop cycles give 2 stabilisation cycles and the minimum
			// of 2 gives 1.
			int stabCycles = loopCycles / 2;
			// The entered amplitude is divided by the setpoint multiplier and the sine
			// effective-value factor before it drives the DAC. The current calculators below
			// receive the unscaled ModulationAmplitude.
			double modulationAmplitude = ModulationAmplitude / ACPulse.SetpointCalcProperty.Multiplier;
			modulationAmplitude /= LanvaVan.Maths.Generators.SignalGenerator.EffectiveValueFactor_Sine;

			sinusCalculator.Amplitude = modulationAmplitude;

			var sine = sinusCalculator.GetDacValues();

			// Both generators get the same cycles, gain, sine samples and Tstep, so potential and
			// current share one timing.
			ACPulse.DSGS_E.EDSGS.LoopCycles = loopCycles;
			ACPulse.DSGS_E.EDSGS.StabCycles = stabCycles;
			ACPulse.DSGS_E.EDSGS.AdcStartGain = ADCGain.Gain_10;
			ACPulse.DSGS_E.EDSGS.ApplySignalCalculator(sine, sinusCalculator.Tstep);

			ACPulse.DSGS_I.EDSGS.LoopCycles = loopCycles;
			ACPulse.DSGS_I.EDSGS.StabCycles = stabCycles;
			ACPulse.DSGS_I.EDSGS.AdcStartGain = ADCGain.Gain_10;
			ACPulse.DSGS_I.EDSGS.ApplySignalCalculator(sine, sinusCalculator.Tstep);

			ACPulse.EAcPulse.IndexOfInterest = CalculateIndexOfInterest(sinusCalculator, frequency, Harmonic);

			// calcreal, calcimaginary.
			var zMultiplication = ACPulse.PotentialCalcProperty.Multiplier / ACPulse.CalcCurrentProperty.Multiplier;
			((HACPulse.Multiply)ACPulse.CalculatedReBuffer.HCalcProperty.Functions[0]).Multiplier = zMultiplication;
			((HACPulse.Multiply)ACPulse.CalculatedImBuffer.HCalcProperty.Functions[0]).Multiplier = zMultiplication;

			// For H-Calcs
			((HACPulse.CurrentInPhaseCalculator)ACPulse.CalculatedACCurrentInPhase.HCalcProperty.Functions[0]).Amplitude = ModulationAmplitude;
			((HACPulse.CurrentOutOfPhaseCalculator)ACPulse.CalculatedACCurrentOutOfPhase.HCalcProperty.Functions[0]).Amplitude = ModulationAmplitude;

			// and For Capacity calcs
			((HACPulse.CapacityCalculator)ACPulse.CalculatedCapacityBuffer.HCalcProperty.Functions[0]).Frequency = Frequency;
		}

		public static LanvaVan.Renteria.DSGS.SinusCalculator CreateSinusCalculator(double frequency)
		{
			// Only the frequency varies between calls; the other arguments are fixed.
			return LanvaVan.Renteria.DSGS.SinusCalculator.FromN2Sample(frequency, 50, LanvaVan.Renteria.DSGS.SinusCalculator.Points2ToN(1024));
		}

		public static int CalculateLoopCycles(LanvaVan.Renteria.DSGS.SinusCalculator sinusCalculator, double modulationTime)
		{
			// Convert.ToInt32 rounds to nearest with ties to even, and throws OverflowException on
			// NaN or out-of-range quotients. For example, 0.2 s over a 0.05 s loop gives 4, while
			// over 0.15 s it gives 1.33, which rounds to 1 and is raised to 2.
			var loopcycles = Convert.ToInt32(modulationTime / sinusCalculator.ModulationTime);
			return Math.Max(LoopCyclesMin, loopcycles);
		}

		public static double CalculateActualModulationTime(LanvaVan.Renteria.DSGS.SinusCalculator sinusCalculator, int loopCycles)
		{
			// Returns the length actually applied, which can differ from the request through
			// rounding and the minimum; 2 cycles of 0.15 s give 0.3 s.
			return (loopCycles * sinusCalculator.ModulationTime);
		}

		public static int CalculateIndexOfInterest(LanvaVan.Renteria.DSGS.SinusCalculator sinusCalculator, double frequency, int harmonic)
		{
			// Treats Tstep as microseconds, so a Tstep of 20 gives 50,000 samples per second. The
			// index targets harmonic × frequency (2 × 37 = 74 Hz), with the alias frequency
			// divided by the waves per cycle as the averaging frequency.
			double samplesPerSecond = 1e6 / sinusCalculator.Tstep;
			double alias = LanvaVan.Renteria.Impedance.FrequencyToFAlias(frequency, samplesPerSecond);
			double averagingFrequency = alias / Convert.ToDouble(sinusCalculator.NrOfWavesPerCycle);
			return LanvaVan.Renteria.Impedance.FrequencyToIndex(harmonic * frequency, samplesPerSecond, averagingFrequency);
		}

		private void StartValue_ValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{
			BasePulse.StartValue = StartValue;
			BasePulse.StartValueReference = StartValueReference;
		}

		private void StepValue_ValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{
			BasePulse.Step = StepValue;
		}

		private void IntervalTime_ValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{
			BasePulse.IntervalTime = IntervalTime;
		}

		/// <summary>
		/// Modulation time updates the base pulse here; the AC pulse derives its loop cycles from
		/// the same setting in ConfigureACPulse.
		/// </summary>
		private void ModulationTime_ValueChanged(object sender, Utils.ValueChangeEventArgs e)
		{
			BasePulse.ModulationTime = ModulationTime;
		}

		private void SubscribeToParameterChangeEvents()
		{
			CommandParameters13["Start value"].ValueChanged += StartValue_ValueChanged;
			CommandParameters13["Step"].ValueChanged += StepValue_ValueChanged;
			CommandParameters13["Interval time"].ValueChanged += IntervalTime_ValueChanged;
			CommandParameters13["Modulation time"].ValueChanged += ModulationTime_ValueChanged;
		}

		public override void OnDeserialization(object sender)
		{
			base.OnDeserialization(sender);
			SubscribeToParameterChangeEvents();
			// After restoring, rewires the AC pulse to the properties of the current interface.
			OnHEIChanged(this, new Utils.ValueChangeEventArgs<HEI>(HEI));
		}

		public LanvaVan.Utils.Sequencer.Simulation.SimulatorBase GetSimulator()
		{
			return new LanvaVan.Renteria.Simulation.SimFHACVoltammetry(this);
		}

		public IEnumerable<ICommandParameter> GetRealtimeParameters()
		{
			yield return CommandParameters13["Stop value"];
			yield return CommandParameters13["Step"];
			yield return CommandParameters13["Interval time"];
		}

		/// <summary>
		/// Step and Interval time need a hold; Stop value, the only other realtime parameter,
		/// returns false.
		/// </summary>
		public bool RequiresHold(ICommandParameter parameter) { return parameter.Name == "Step" || parameter.Name == "Interval time"; }
	}
}
