/*
 * Checks a PeakSearchCommand before it runs. Validate reports whether InputX and InputY are linked
 * and passes the fix flag through, OnSimulate adds a notice for large input signals, and both then
 * defer to SimulatorBase.
 */
using LanvaVan.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using System.Collections.Generic;

namespace LanvaVan.Maths.Commands.PeakSearch
{
  public class PeakSearchSimulator : SimulatorBase 
  {
    public PeakSearchSimulator(PeakSearchCommand cmd)
      : base(cmd)
    {
    }

    private PeakSearchCommand PeakSearchCommand
    {
      get { return ExecCommand as PeakSearchCommand; }
    }

    public override void Validate(SimulatedData simulatorData, bool fix)
    {
      simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked(ExecCommand.CommandParameters13["InputX"], "Input X is not linked.", fix));
      simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked(ExecCommand.CommandParameters13["InputY"], "Input Y is not linked.", fix));
      base.Validate(simulatorData, fix);
    }

    protected override void OnSimulate(SimulatedData simulatorData)
    {
      // Triggers when either input has more than 50000 values, for example 50001 abscissa values
      // with 10 ordinate values. The notice is at Information level, and simulation still
      // continues to base.OnSimulate.
      if (this.PeakSearchCommand.DataAbscissa.Count > 50000 ||
        this.PeakSearchCommand.DataOrdinate.Count > 50000)
      {
        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Information,
                                         Resource.ValidationString_PeakSearch_LargeDataSet,
                                         this.PeakSearchCommand));
      }

      base.OnSimulate(simulatorData);
    }
  }
}
