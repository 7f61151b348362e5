/*
 * Validates a normal pulse command in the simulator on top of the shared pulse measurement checks.
 * The pulse time acts as the interval time for the inherited checks and for the underload check in
 * post-validation. Validate first runs the inherited checks, then requires IntervalTime to be at
 * least PulseTime. It then tests the base, start and stop setpoints against the potentiostatic
 * setpoint range, repairing them when fix is set, and demands an "FHRefDetermination" entry in the
 * simulated data when any of them is relative to the open circuit potential.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.PulseMeasurement;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Utils.Sequencer;
using System.Windows;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Utils;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.Simulation {
  public class SimNormalPulse : SimPulseMeasurement {

    public SimNormalPulse(NormalPulse normalPulse)
      : base(normalPulse) {
    }


    /// <summary>
    /// Returns PulseTime rather than IntervalTime, so inherited checks that call this work on the
    /// pulse duration.
    /// </summary>
    protected override double GetIntervalTime() {
      return (ExecCommand as NormalPulse).PulseTime;
    }

    /// <summary>
    /// Gives MakeMessage a normal-pulse text for a single too-slow current range and a general text
    /// for several, along with the failing ranges.
    /// </summary>
    protected override string GenerateBandwidthWarning(string moduleName, List<CurrentRangeProperties> errorBandwidth,
                                                      CurrentRange lowestCR, double minIntervalTime) {
      return MakeMessage(Properties.Resource.ValidationStringNPV_CurrentRangeBandwidthTooSmall,
                          Properties.Resource.ValidationStringCR_CurrentRangeBandwidthTooSmallMultiple,
                          errorBandwidth, moduleName, lowestCR, minIntervalTime);
    }

    public override void Validate(SimulatedData simulatorData, bool fix) {
      base.Validate(simulatorData, fix);

      var data = ExecCommand as NormalPulse;

      // An interval shorter than the pulse is an error, while equal times pass, for example 0.05 s
      // pulse with 0.05 s interval.
      if (data.IntervalTime < data.PulseTime) {
        string msg = String.Format(Properties.Resource.ValidationStringVA_IntervalSmallerThanPulse, data.PulseTime);
        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, msg, data));
      }

      #region Check setpoints
      SetpointCalculator setpointSimulator = GetSetpointSimulator(simulatorData);
      // Potentiostatic mode is set before FindHEISetpoint and every range query below, so the
      // setpoints are handled as potentials.
      setpointSimulator.Mode = Mode.Potentiostatic;
      Setpoint currentSetpoint = setpointSimulator.FindHEISetpoint(PulseMeasurement.HEISetpoint);

      // Cleared when a setpoint is reachable but can be neither applied nor fixed. Such cases then
      // share one combination error at the end.
      bool check = true;
      #region Base value
      HSetpointParameter p = GetSetpointParameter("Base value");
      bool checkOcp = p.RelativeTo == SetpointReference.OpenCircuitPotential;
      // Each setpoint follows the same ladder. If it applies as is, nothing happens. Otherwise, if
      // it can be fixed, the fixed value is stored only when fix is set. Failing that, a reachable
      // setpoint counts toward the combination error, and any other setpoint gets an error with
      // the minimum and maximum for its reference in volts.
      if (!setpointSimulator.CanApply(currentSetpoint, p)) {
        // check if the base value does not exceed the limitations (in terms of scaling)
        if (setpointSimulator.CanFix(currentSetpoint, p, 0.00229, 3)) {
          double newSetpoint = setpointSimulator.Fix(currentSetpoint, p);
          if (fix) {
            data.BaseValue = newSetpoint;
          }
        } else {
          // check if the base value is useless
          if (setpointSimulator.CanReach(p)) {
            check = false;
          } else {
            string msg = String.Format(Properties.Resource.ValidationStringVA_CannotApplyBaseValue,
              SI.GetSIString(setpointSimulator.GetMinimumSetpoint(p.RelativeTo), "V", 1, SI.SIFormat.Value),
              SI.GetSIString(setpointSimulator.GetMaximumSetpoint(p.RelativeTo), "V", 1, SI.SIFormat.Value)
              );
            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, msg, data));
          }
        }
      }
      #endregion
      #region Start value
      p = GetSetpointParameter("Start value");
      // The OCP flag accumulates, so after the stop value it is true when any of the three
      // setpoints is relative to the open circuit potential.
      bool checkocps = checkOcp || p.RelativeTo == SetpointReference.OpenCircuitPotential;
      if (!setpointSimulator.CanApply(currentSetpoint, p)) {
        // check if the start value does not exceed the limitations (in terms of scaling)
        if (setpointSimulator.CanFix(currentSetpoint, p, 0.00229, 3)) {
          double newSetpoint = setpointSimulator.Fix(currentSetpoint, p);
          if (fix) {
            data.StartValue = newSetpoint;
          }
        } else {
          // check if the start value is useless
          if (setpointSimulator.CanReach(p)) {
            check = false;
          } else {
            string msg = String.Format(Properties.Resource.ValidationStringVA_CannotApplyStartValue,
              SI.GetSIString(setpointSimulator.GetMinimumSetpoint(p.RelativeTo), "V", 1, SI.SIFormat.Value),
              SI.GetSIString(setpointSimulator.GetMaximumSetpoint(p.RelativeTo), "V", 1, SI.SIFormat.Value)
              );
            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, msg, data));
          }
        }
      }
      #endregion
      #region Stop value
      p = GetSetpointParameter("Stop value");
      bool checkocpss = checkocps || p.RelativeTo == SetpointReference.OpenCircuitPotential;
      if (!setpointSimulator.CanApply(currentSetpoint, p)) {
        // check if the stop value does not exceed the limitations (in terms of scaling)
        if (setpointSimulator.CanFix(currentSetpoint, p, 0.00229, 3)) {
          double newSetpoint = setpointSimulator.Fix(currentSetpoint, p);
          if (fix) {
            data.StopValue = newSetpoint;
          }
        } else {
          // check if the stop value is useless
          if (setpointSimulator.CanReach(p)) {
            check = false;
          } else {
            string msg = String.Format(Properties.Resource.ValidationStringVA_CannotApplyStopValue,
              SI.GetSIString(setpointSimulator.GetMinimumSetpoint(p.RelativeTo), "V", 1, SI.SIFormat.Value),
              SI.GetSIString(setpointSimulator.GetMaximumSetpoint(p.RelativeTo), "V", 1, SI.SIFormat.Value)
              );
            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, msg, data));
          }
        }
      }
      #endregion

      // The combination error gives the current setpoint's maximum voltage range as a setpoint
      // value, with the unit of the calculator's mode.
      if (!check) {
        string msg = String.Format(Properties.Resource.ValidationString_SetpointCombination,
          setpointSimulator.VoltageToSetpoint(currentSetpoint.MaxVoltageRange), ModeTypeConverter.ToUnit(setpointSimulator.Mode));
        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, msg, data));
      }
      if (checkocpss && !simulatorData.ContainsKey("FHRefDetermination")) {
        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
          Properties.Resource.ValidationStringNoOcpCommand, ExecCommand));
      }
      #endregion
    }

    /// <summary>
    /// Runs the underload check with the pulse time before the inherited post-validation.
    /// </summary>
    public override void PostValidate(SimulatedData simulatorData) {
      NormalPulse normalPulse = ExecCommand as NormalPulse;
      this.ValidateUnderload(simulatorData, normalPulse.PulseTime);
      base.PostValidate(simulatorData);
    }
  }
}
