/*
 * Validates a square wave command during simulation. It first checks the requested frequency
 * against a limit derived from the computed pulse-measurement duration. It then checks the start
 * and stop potentials with the pulse amplitude added on the side away from the other end of the
 * scan. Failures are handled by correcting, flagging a combined-setpoint problem, or reporting a
 * range narrowed by the amplitude. Interval time, underload and bandwidth checks all work with
 * half the command's IntervalTime.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.AutolabHardware;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Renteria.PulseMeasurement;
using LanvaVan.Renteria.Simulation.Analyzers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
	public class SimSquareWave : SimPulseMeasurement
	{
		public SimSquareWave(SquareWave squareWave) : base(squareWave)
		{
		}

		/// <summary>
		/// Halves the interval: for example, an IntervalTime of 0.02 gives 0.01.
		/// </summary>
		protected override double GetIntervalTime()
		{
			return ((SquareWave) this.ExecCommand).IntervalTime/2;
		}

		public override void Validate(SimulatedData simulatorData, bool fix)
		{
			base.Validate(simulatorData, fix);

			var squareWave = (SquareWave)this.ExecCommand;

			// If no instance or connection is found, the null-conditional chain yields null. The
			// comparisons below are then all false, so the 0.00024 clock is used.
			var processor = TheRenteria.FindInstance(((InstrumentSimulator)simulatorData["Instrument"]).Instrument)?.Connection?.RenteriaConnectionInfo.Processor;

			// Three processor types select the smaller clock value. Every other processor, and a
			// null processor, uses the larger one.
			var clock = (processor == ProcessorType.USB_IF040 || processor == ProcessorType.USB_IF041 || processor == ProcessorType.USB_IF050) ? 0.00002 : 0.00024d;

			var analyzerSimulator = new DurationCalculator(this.ExecCommand, clock);
			// The analyzer duration is added to the sampler duration, which is multiplied by the
			// pulse count and scaled by 1e-6.
			var pmDuration = analyzerSimulator.CalculateTotalDuration(true, false, true) + this.PulseMeasurement.Sampler.Duration * this.PulseMeasurement.Pulses.Count * 1e-6;
			// The maximum frequency is rounded down. For example, a pmDuration of 0.003 gives
			// 1/0.003 = 333.3, which floors to 333, so a requested frequency of 400 is reported.
			var frequency = Math.Floor(1 / pmDuration);
			if (frequency < squareWave.Frequency)
			{
				var message =
					String.Format(
						Properties.Resource.ValidationStringVA_FrequencyTooLarge,
						squareWave.Frequency,
						frequency);
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, this.ExecCommand));
			}

			var simulator = this.GetSetpointSimulator(simulatorData);

			simulator.Mode = Mode.Potentiostatic;

			var heiSetpoint = simulator.FindHEISetpoint(this.PulseMeasurement.HEISetpoint);

			var isSetpointsWithinRange = true;


			// The pulse offset points away from the stop value. For example, with PulseValue 0.05,
			// start 0 and stop 1, the start is checked at 0 + (-0.05) = -0.05.
			var otherValue = Math.Abs(squareWave.PulseValue);
			if (squareWave.StartValue < squareWave.StopValue)
				otherValue *= -1;
			var startValueParameter = this.GetSetpointParameter("Start value");
			var ocpDependent = startValueParameter.RelativeTo == SetpointReference.OpenCircuitPotential;
			if (!simulator.CanApply(heiSetpoint, startValueParameter.ValueAsDouble + otherValue, startValueParameter.RelativeTo))
			{
				if (simulator.CanFix(heiSetpoint, startValueParameter.ValueAsDouble + otherValue, startValueParameter.RelativeTo, 0.00229d, 3))
				{
					// Fix returns a corrected combined value, so the offset is subtracted again to
					// store an unmodulated start value.
					var newSetpoint = simulator.Fix(heiSetpoint, startValueParameter.ValueAsDouble + otherValue, startValueParameter.RelativeTo) - otherValue;
					if (fix)
						squareWave.StartValue = newSetpoint;
				}
				else
				{
					// A reachable value only clears the combination flag; unreachable values get a
					// range message whose bound depends on the sign of the extreme.
					if (simulator.CanReach(startValueParameter.ValueAsDouble + otherValue, startValueParameter.RelativeTo))
						isSetpointsWithinRange = false;
					else if (simulator.GetAbsoluteSetpoint(startValueParameter) + otherValue > 0)
					{
						var message =
							String.Format(
								Properties.Resource.ValidationStringVA_CannotApplyStartValueWithModulation,
								SI.GetSIString(
									simulator.GetMinimumSetpoint(startValueParameter.RelativeTo),
									"V",
									1,
									3),
								SI.GetSIString(
									simulator.GetMaximumSetpoint(startValueParameter.RelativeTo) - Math.Abs(otherValue),
									"V",
									1,
									3),
								SI.GetSIString(
									Math.Abs(simulator.GetMaximumSetpoint(startValueParameter.RelativeTo) - squareWave.StartValue),
									"V",
									1,
									3));

						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, squareWave));
					}
					else
					{
						var message =
							String.Format(
								Properties.Resource.ValidationStringVA_CannotApplyStartValueWithModulation,
								SI.GetSIString(
									simulator.GetMinimumSetpoint(startValueParameter.RelativeTo) + Math.Abs(otherValue),
									"V",
									1,
									3),
								SI.GetSIString(
									simulator.GetMaximumSetpoint(startValueParameter.RelativeTo),
									"V",
									1,
									3),
								SI.GetSIString(
									Math.Abs(squareWave.StartValue - simulator.GetMinimumSetpoint(startValueParameter.RelativeTo)),
									"V",
									1,
									3));

						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, squareWave));

					}
				}
			}

			// For the stop value the sign rule is reversed. With start 0 and stop 1, the stop is
			// checked at 1 + 0.05 = 1.05.
			otherValue = Math.Abs(squareWave.PulseValue);
			if (squareWave.StartValue > squareWave.StopValue)
				otherValue *= -1;
			var stopValueParameter = this.GetSetpointParameter("Stop value");
			ocpDependent |= stopValueParameter.RelativeTo == SetpointReference.OpenCircuitPotential;
			if (!simulator.CanApply(heiSetpoint, stopValueParameter.ValueAsDouble + otherValue, stopValueParameter.RelativeTo))
			{
				if (simulator.CanFix(heiSetpoint, stopValueParameter.ValueAsDouble + otherValue, stopValueParameter.RelativeTo, 0.00229d, 3))
				{
					var newSetpoint = simulator.Fix(heiSetpoint, stopValueParameter.ValueAsDouble + otherValue, stopValueParameter.RelativeTo) - otherValue;
					if (fix)
						squareWave.StopValue = newSetpoint;
				}
				else
				{
					if (simulator.CanReach(stopValueParameter.ValueAsDouble + otherValue, stopValueParameter.RelativeTo))
						isSetpointsWithinRange = false;
					else if (simulator.GetAbsoluteSetpoint(stopValueParameter) + otherValue > 0)
					{
						var message =
							String.Format(
								Properties.Resource.ValidationStringVA_CannotApplyStopValueWithModulation,
								SI.GetSIString(
									simulator.GetMinimumSetpoint(stopValueParameter.RelativeTo),
									"V",
									1,
									3),
								SI.GetSIString(
									simulator.GetMaximumSetpoint(stopValueParameter.RelativeTo) - Math.Abs(otherValue),
									"V",
									1,
									3),
								SI.GetSIString(
									Math.Abs(simulator.GetMaximumSetpoint(stopValueParameter.RelativeTo) - squareWave.StopValue),
									"V",
									1,
									3));

						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, squareWave));
					}
					else
					{
						var message =
							String.Format(
								Properties.Resource.ValidationStringVA_CannotApplyStopValueWithModulation,
								SI.GetSIString(
									simulator.GetMinimumSetpoint(stopValueParameter.RelativeTo) + Math.Abs(otherValue),
									"V",
									1,
									3),
								SI.GetSIString(
									simulator.GetMaximumSetpoint(stopValueParameter.RelativeTo),
									"V",
									1,
									3),
								SI.GetSIString(
									Math.Abs(squareWave.StopValue - simulator.GetMinimumSetpoint(stopValueParameter.RelativeTo)),
									"V",
									1,
									3));

						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, squareWave));

					}
				}
			}
			// Only one combination message is added, even if both start and stop failed.
			if (!isSetpointsWithinRange)
			{
				var message =
					String.Format(
						Properties.Resource.ValidationString_SetpointCombination,
						simulator.VoltageToSetpoint(heiSetpoint.MaxVoltageRange),
						ModeTypeConverter.ToUnit(simulator.Mode));
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, squareWave));
			}

			if (ocpDependent && !simulatorData.ContainsKey("FHRefDetermination"))
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, global::LanvaVan.Properties.Resource.ValidationStringNoOcpCommand, this.ExecCommand));
		}

		protected override string GenerateBandwidthWarning(string moduleName, List<CurrentRangeProperties> errorBandwidth, CurrentRange lowestCr, double minIntervalTime)
		{
			// The frequency is half the inverse of the shortest interval. For example, a
			// minIntervalTime of 0.01 gives 0.5 / 0.01 = 50.
			double freq = 0.5 / minIntervalTime;
			return MakeMessage(Properties.Resource.ValidationStringSQW_CurrentRangeBandwidthTooSmall, Properties.Resource.ValidationStringSQW_CurrentRangeBandwidthTooSmallMultiple,
								errorBandwidth, moduleName, lowestCr, freq);
		}

		public override void PostValidate(SimulatedData simulatorData)
		{
			// Half the interval is used here, consistent with GetIntervalTime.
			ValidateUnderload(simulatorData, this.PulseMeasurement.IntervalTime / 2);

			base.PostValidate(simulatorData);
		}
	}
}
