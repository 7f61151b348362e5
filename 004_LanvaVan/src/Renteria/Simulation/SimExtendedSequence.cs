/*
 * Adds warnings after an ExtendedSequence has been simulated, based on fault flags from a booster
 * power supply. PostValidate takes the instrument simulator stored under the "Instrument" key. It
 * checks whether the interface's booster is a connected HPowerPStat and reads three flags from its
 * EPowerPStat before running the base post-validation.
 */
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    public class SimExtendedSequence : SimulatorBase
    {
        public SimExtendedSequence(ExtendedSequence sequence)
            : base(sequence)
        {}

        public override void PostValidate(SimulatedData simulatorData)
        {
            // Generic tests
            var valInstr = simulatorData["Instrument"] as InstrumentSimulator;
            var psu = valInstr.Instrument.ElectrochemicalInterface.HBooster as HPowerPStat;
            // A missing booster, a booster of another type or a disconnected one skips all flag
            // checks, but base.PostValidate still runs.
            if (psu != null && psu.IsConnected)
            {
                var pdisOverflow = psu.EPowerPStat.Flag_PDISovl;
                var loopError = psu.EPowerPStat.Flag_Loop_Error;
                var noPsuError = psu.EPowerPStat.PSU_NOPSU; 

                // Both warnings are suppressed while PSU_NOPSU is set, so an overflow or
                // loop-error flag is only reported when that flag is clear.
                if(pdisOverflow && !noPsuError)
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.ValidationStringPPSTAT_PdisPsu, ExecCommand));
                if (loopError && !noPsuError)
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.ValidationStringPPSTAT_LoopErrorPsu, ExecCommand));
            }
            base.PostValidate(simulatorData);
        }
    }
}
