/*
 * Validates a sampled DC command during simulation by checking its start and stop potentials
 * against the simulator's HEI setpoint limits. After base validation it puts the setpoint
 * simulator in potentiostatic mode. Each setpoint that cannot be applied is either corrected
 * (stored only when fix is true), recorded as a combined-setpoint problem, or reported with its
 * allowed range. An OCP-relative setpoint also needs an "FHRefDetermination" entry in the
 * simulated data. PostValidate runs the underload check with the command's interval time before
 * the base post-validation.
 */
using System;
using System.Windows;
using LanvaVan.Renteria.AutolabHardware;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Renteria.PulseMeasurement;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
	public class SimSampledDC : SimPulseMeasurement
	{
		public SimSampledDC(SampledDC sampledDC) : base(sampledDC)
		{
		}

		public override void Validate(SimulatedData simulatorData, bool fix)
		{
			base.Validate(simulatorData, fix);

			var sampledDC = this.ExecCommand as SampledDC;

			var simulator = this.GetSetpointSimulator(simulatorData);

			// The mode is set before the HEI setpoint is looked up and before any range query on
			// this simulator.
			simulator.Mode = Mode.Potentiostatic;

			var heiSetpoint = simulator.FindHEISetpoint(this.PulseMeasurement.HEISetpoint);

			var isSetpointsWithinRange = true;

			var startValueParameter = this.GetSetpointParameter("Start value");
			// Tracks whether either setpoint is relative to the open circuit potential; the stop
			// check ORs its own result into this flag.
			var ocpDependent = startValueParameter.RelativeTo == SetpointReference.OpenCircuitPotential;

			if (!simulator.CanApply(heiSetpoint, startValueParameter))
			{
				// A fixable setpoint adds no message; the corrected value replaces StartValue only
				// when fix is true, otherwise the entered value is left unchanged.
				if (simulator.CanFix(heiSetpoint, startValueParameter, 0.00229d, 3))
				{
					var newSetpoint = simulator.Fix(heiSetpoint, startValueParameter);
					if (fix)
						sampledDC.StartValue = newSetpoint;
				}
				else
				{
					// A value that is reachable but not applicable with this HEI setpoint gets no
					// message of its own; it clears the flag, and one combined message is added
					// after both checks.
					if (simulator.CanReach(startValueParameter))
						isSetpointsWithinRange = false;
					else
					{
						// Unreachable values are reported with the minimum and maximum setpoint
						// for the same reference, formatted in volts.
						var message =
							String.Format(
								Properties.Resource.ValidationStringVA_CannotApplyStartValue,
								SI.GetSIString(
									simulator.GetMinimumSetpoint(startValueParameter.RelativeTo),
									"V",
									1,
									3),
								SI.GetSIString(
									simulator.GetMaximumSetpoint(startValueParameter.RelativeTo),
									"V",
									1,
									3));

						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, sampledDC));
					}
				}
			}
			var stopValueParameter = this.GetSetpointParameter("Stop value");
			ocpDependent |= stopValueParameter.RelativeTo == SetpointReference.OpenCircuitPotential;

			if (!simulator.CanApply(heiSetpoint, stopValueParameter))
			{
				if (simulator.CanFix(heiSetpoint, stopValueParameter, 0.00229d, 3))
				{
					var newSetpoint = simulator.Fix(heiSetpoint, stopValueParameter);
					if (fix)
						sampledDC.StopValue = newSetpoint;
				}
				else
				{
					if (simulator.CanReach(stopValueParameter))
						isSetpointsWithinRange = false;
					else
					{
						var message =
							String.Format(
								Properties.Resource.ValidationStringVA_CannotApplyStopValue,
								SI.GetSIString(
									simulator.GetMinimumSetpoint(stopValueParameter.RelativeTo),
									"V",
									1,
									3),
								SI.GetSIString(
									simulator.GetMaximumSetpoint(stopValueParameter.RelativeTo),
									"V",
									1,
									3));

						simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, sampledDC));
					}
				}
			}
			// Only one combination message is added, even when both start and stop failed.
			if (!isSetpointsWithinRange)
			{
				var message =
					String.Format(
						Properties.Resource.ValidationString_SetpointCombination,
						simulator.VoltageToSetpoint(heiSetpoint.MaxVoltageRange),
						ModeTypeConverter.ToUnit(simulator.Mode));
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, sampledDC));
			}

			if (ocpDependent && !simulatorData.ContainsKey("FHRefDetermination"))
				simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, global::LanvaVan.Properties.Resource.ValidationStringNoOcpCommand, this.ExecCommand));
		}

		public override void PostValidate(SimulatedData simulatorData)
		{
			var sampledDC = this.ExecCommand as SampledDC;
			
			// Underload is checked against the full IntervalTime; the square wave check uses half
			// of it.
			ValidateUnderload(simulatorData, sampledDC.IntervalTime);

			base.PostValidate(simulatorData);
		}
	}
}
