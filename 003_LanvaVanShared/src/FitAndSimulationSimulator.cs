/*
 * Checks a fit-and-simulation command before it runs. It reports each of the three input
 * parameters that is not linked, then runs the base checks, then warns when the command has no
 * incoming circuit connection or that connection has no elements.
 */
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Shared
{
    public class FitAndSimulationSimulator : SimulatorBase
    {
        public FitAndSimulationSimulator(FitAndSimulationCommand cmd)
            : base(cmd)
        {
        }

        private FitAndSimulationCommand FitAndSimulationCommand
        {
            get { return (FitAndSimulationCommand)ExecCommand; }
        }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            // The fix flag is passed on unchanged, and whatever each check returns is appended to
            // the shared result list.
            simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked(ExecCommand.CommandParameters13["InputFrequency"],
                                                       "InputFrequency is not linked.", fix));
            simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked(ExecCommand.CommandParameters13["InputReal"],
                                                       "InputReal is not linked.", fix));
            simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked(ExecCommand.CommandParameters13["InputImaginary"],
                                                       "InputImaginary is not linked.", fix));
            base.Validate(simulatorData, fix);

            // Null is tested first so that OutElements is never read through a missing connection,
            // and at most one of the two warnings is added.
            if (FitAndSimulationCommand.InConnection == null)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, "The Circuit is not described.", ExecCommand));
            }
            else if(FitAndSimulationCommand.InConnection.OutElements.Count == 0)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, "The Circuit description has no elements.", ExecCommand));
            }
        }
    }
}
