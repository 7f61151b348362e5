/*
 * Checks and simulates an open circuit potential level command. CheckFhLevel warns when the cell
 * is on. It also requires potential to be sampled, averaging time to cover the interval time and a
 * positive dE/dt limit. OnSimulate writes the OCP value into the simulated interface and stores it
 * as "FHRefDetermination" before the base simulation. Later commands, such as SimFHACVoltammetry,
 * look for that key to accept OCP-referenced setpoints.
 */
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Properties;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFHLevelOcp : SimFHLevel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimFHLevelOcp"/> class.
        /// </summary>
        /// <param name="fh">The fh.</param>
        public SimFHLevelOcp(FHLevelOcp fh) : base(fh) { }

        private FHLevelOcp FhLevel { get { return this.ExecCommand as FHLevelOcp; } }

        /// <summary>
        /// Checks the fh level.
        /// </summary>
        /// <param name="simulatorData">The simulator data.</param>
        /// <param name="instr">The instr.</param>
        /// <param name="hei">The hei.</param>
        protected override void CheckFhLevel(SimulatedData simulatorData, InstrumentSimulator instr, HEI hei)
        {
            // Any cell state other than Off gives only a warning.
            if (!instr.GetSetValue_Check<OnOff>(hei, "Cell", OnOff.Off))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_CellIsOn, ExecCommand));
            }

            if (FhLevel.Sampler.SampleSegments.FindSampleSegmentItem("Potential") == null)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringFHRef_PotentialNeeds2BSampled, ExecCommand));
            }

            // Checked only when averaging is used. Example: an averaging time of 1 with an
            // interval time of 2 is an error.
            if (FhLevel.UseAverageOcp && FhLevel.TimeToAverage < FhLevel.IntervalTime)
            {
                string errorMessage = string.Format(Resource.ValidationStringFHLevelOcp_AverageTimeSmallerIntervalTime, FhLevel.TimeToAverage, FhLevel.IntervalTime);
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, errorMessage, ExecCommand));
            }

            // Checked only when the dE/dt limit is used; zero and negative limits also fail.
            if (FhLevel.AcceptOndEdtLimit && FhLevel.dEdtLimit < 1e-16)
            {
                string errorMessage = string.Format(Resource.ValidationStringFHLevelOcp_dEdtLimitTooSmall, FhLevel.dEdtLimit);
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, errorMessage, ExecCommand));
            }
        }

        /// <summary>
        /// Called when simulating.
        /// </summary>
        /// <param name="simulatorData">The simulator data.</param>
        protected override void OnSimulate(SimulatedData simulatorData)
        {
            // The value is pushed through the simulator so the interface state matches, then
            // recorded in simulatorData for the commands that follow.
            InstrumentSimulator instr = GetInstrumentSimulator(simulatorData);
            var ocpValueDescriptor = instr.Instrument.ElectrochemicalInterface.GetGetSetValueDescriptor().CreateGetSetValue("OpenCircuitPotential");
            ocpValueDescriptor.Value = FhLevel.OcpValue;
            instr.SimulateGetSetValue(ocpValueDescriptor);
            simulatorData["FHRefDetermination"] = FhLevel.OcpValue;
            base.OnSimulate(simulatorData);
        }
    }
}
