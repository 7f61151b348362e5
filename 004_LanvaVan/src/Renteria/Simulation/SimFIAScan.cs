/*
 * Simulates an FIAScan as a repeated command. The scan's PreGetSetValues are applied to the
 * instrument simulator before the base pre-simulation step, and its PostGetSetValues after the
 * base post-simulation step. A null list is skipped.
 */
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFIAScan : ExecCommandRepeatSimulator
    {
        public SimFIAScan(FIAScan scan)
            : base(scan)
        { }

        private FIAScan FIAScan
        { get { return ExecCommand as FIAScan; } }

        protected override void OnPreSimulate(SimulatedData simulatorData)
        {
            if (FIAScan.PreGetSetValues != null)
            {
                // The shared instrument simulator is taken by direct cast from the "Instrument"
                // entry, and the values are applied in list order, so later entries override
                // earlier ones on the same setting.
                var instr = (InstrumentSimulator)simulatorData["Instrument"];
                foreach (var getSetValue in FIAScan.PreGetSetValues)
                {
                    instr.SimulateGetSetValue(getSetValue);
                }
            }
            base.OnPreSimulate(simulatorData);
        }
        protected override void OnPostSimulate(SimulatedData simulatorData)
        {
            base.OnPostSimulate(simulatorData);
            if (FIAScan.PostGetSetValues != null)
            {
                var instr = (InstrumentSimulator)simulatorData["Instrument"];
                foreach (var getSetValue in FIAScan.PostGetSetValues)
                {
                    instr.SimulateGetSetValue(getSetValue);
                }
            }
        }
    }
}
