/*
 * Validates a switch-cell command in the simulator. It warns when the instrument's
 * ManualCellswitch value does not check as On, and adds the booster manual cell switch results
 * when an interface exists. It then runs the inherited get/set value validation.
 */
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation {
  public class SimFHSwitchCell : SimFHGetSetValues {
    public SimFHSwitchCell(FHSwitchCell fhSwitchCell)
      : base(fhSwitchCell) {
    }

    private FHSwitchCell FHSwitchCell {
      get {
        return ExecCommand as FHSwitchCell;
      }
    }

    public override void Validate(SimulatedData simulatorData, bool fix) {
      InstrumentSimulator instrumentSimulator = GetInstrumentSimulator(simulatorData);
      HEI hei = instrumentSimulator.Instrument.ElectrochemicalInterface;

      if (!instrumentSimulator.GetSetValue_Check(hei, "ManualCellswitch", OnOff.On)) {
        simulatorData.ResultInfoList.Add(
          new ResultInfo(
            ResultInfo.ResultLevel.Warning, Properties.Resource.Check_ManualCellswitchIsOff, ExecCommand));
      }
      if (hei != null) {
        simulatorData.ResultInfoList.AddRange(ValidateBoosterManualCellswitch(hei));
      }
      // The inherited validation runs last, so its results follow the switch-cell results in
      // ResultInfoList.
      base.Validate(simulatorData, fix);
    }
  }
}
