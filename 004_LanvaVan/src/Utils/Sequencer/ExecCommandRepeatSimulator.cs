/*
 * Lets validation account for a repeat step. Before the children are simulated, it tells each
 * repeat-aware simulator value that a repeat is entered and raises the memory footprint multiplier
 * by the pass count, at least 1. Afterwards it undoes both in reverse order, and a count of 0 or
 * less adds a warning to the results.
 */
using System.Linq;

using LanvaVan.Properties;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Utils.Sequencer
{
    public class ExecCommandRepeatSimulator : SimulatorBase
    {
        public ExecCommandRepeatSimulator(ExecCommandRepeat2 command)
            : base(command)
        {
        }

        private ExecCommandRepeat2 Repeat
        {
            get { return this.ExecCommand as ExecCommandRepeat2; }
        }

        protected override void OnPreSimulate(SimulatedData simulatorData)
        {
            simulatorData.Values
                .OfType<IRepeatSimulator>()
                .ToList()
                .ForEach(sim => sim.EnterRepeat(this.Repeat));

            // With NrOfRepeats 4 the increase call gets 4, while counts of 1, 0 or below use 1;
            // OnPostSimulate passes the same value to the decrease call.
            simulatorData.IncreaseMemoryFootPrintMultiplier((ulong)(this.Repeat.NrOfRepeats > 1 ? this.Repeat.NrOfRepeats : 1));

            base.OnPreSimulate(simulatorData);
        }

        protected override void OnSimulate(SimulatedData simulatorData)
        {
            if (this.Repeat.NrOfRepeats <= 0)
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.ValidationStringRepeat_NoRepeats, Repeat));

            base.OnSimulate(simulatorData);
        }

        protected override void OnPostSimulate(SimulatedData simulatorData)
        {
            simulatorData.DecreaseMemoryFootPrintMultiplier((ulong)(this.Repeat.NrOfRepeats > 1 ? this.Repeat.NrOfRepeats : 1));

            simulatorData.Values
                .OfType<IRepeatSimulator>()
                .ToList()
                .ForEach(sim => sim.LeaveRepeat(this.Repeat));

            base.OnPostSimulate(simulatorData);
        }
    }
}
