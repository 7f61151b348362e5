/*
 * Checks, during simulation, that the instrument is in a proper end state before the end-status
 * command. It finds the TheRenteria object that owns the simulated instrument and warns if E_Dsg,
 * E_Extern or E_Scangen on its main electrochemical interface is not Off. It then adds the FRA
 * checks for each HFra2 module and runs base validation last. Each problem is added to
 * simulatorData.ResultInfoList as a warning, so validation goes on; only a missing TheRenteria
 * owner stops it.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Renteria.Commands;

namespace LanvaVan.Renteria.Simulation
{
    /// <summary>
    /// Simulation behavior class for <see cref="EndStatusCommand"/>
    /// </summary>
    public class SimEndStatusCommand : SimFHSimulatorBase
    {
        public SimEndStatusCommand(EndStatusCommand endStatusCommand)
            : base(endStatusCommand)
        {
        }

        /// <inheritdoc />
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            InstrumentSimulator client = GetInstrumentSimulator(simulatorData);
            TheRenteria ecType = TheRenteria.FindInstance(client.Instrument);

            // Without a registered TheRenteria instance, the main interface cannot be found, so
            // validation stops with an exception.
            if (ecType == null)
            {
                throw new InvalidOperationException("Instrument of simulator not registered to any TheRenteria object");
            }

            // Each of these three checks only adds a warning when the set value is not Off, so any
            // number of them can fire in one run.
            if (!client.GetSetValue_Check(ecType.GetMainElectrochemicalInterface(), "E_Dsg", OnOff.Off))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Properties.Resource.Check_EDsgIsOn, this.ExecCommand));
            }

            if (!client.GetSetValue_Check(ecType.GetMainElectrochemicalInterface(), "E_Extern", OnOff.Off))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Properties.Resource.Check_EExternIsOn, this.ExecCommand));
            }

            if (!client.GetSetValue_Check(ecType.GetMainElectrochemicalInterface(), "E_Scangen", OnOff.Off))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Properties.Resource.Check_EScangenIsOn, this.ExecCommand));
            }

            // Each HFra2 module on the instance adds its own results; with no such modules this
            // loop adds nothing.
            foreach (HFra2 module in ecType.CollectModules<HFra2>())
            {
                simulatorData.ResultInfoList.AddRange(ValidateFraOff(client, module));
            }

            // Base validation runs after the checks for this command, so its results follow them
            // in the list.
            base.Validate(simulatorData, fix);
        }
    }
}
