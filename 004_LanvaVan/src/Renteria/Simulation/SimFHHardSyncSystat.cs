/*
 * Validates an FHHardSyncSystat command by checking that the simulated electrochemical interface
 * supports an OnOff "SyncBit" get/set value, then runs the base validation.
 */
using LanvaVan.Renteria.Synchronization;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFHHardSyncSystat : SimFHSimulatorBase
    {
        public SimFHHardSyncSystat(FHHardSyncSystat command)
            : base(command)
        { }

        private FHHardSyncSystat FHHardSyncSystat
        { get { return ExecCommand as FHHardSyncSystat; } }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            InstrumentSimulator instr = GetInstrumentSimulator(simulatorData);

            // Only support is tested, not the current value; a failure adds an error against the
            // command and validation continues.
            if (!instr.GetSetValue_Supported<OnOff>(instr.Instrument.ElectrochemicalInterface, "SyncBit"))
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Properties.Resource.SimFHHardSyncSystat_NoSystat, FHHardSyncSystat));

            base.Validate(simulatorData, fix);
        }
    }
}
