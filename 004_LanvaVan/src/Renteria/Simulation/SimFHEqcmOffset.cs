/*
 * Validates an EQCM offset command by resolving which EQCM module it targets. The command's own
 * module is used if set. Otherwise the instrument's module with the Eqcm role is used and stored
 * on the command, even when fix is false. With no module at all, an error is recorded. With a
 * module, the results of ValidateEqcmModuleOn are appended. Base validation runs last.
 */
using System.Collections.Generic;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Properties;
using SetValue = LanvaVan.Renteria.Parameters.HSetpointParameter;
using LanvaVan.Renteria.PulseMeasurement;
using LanvaVan.Utils;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFHEqcmOffset : SimFHSimulatorBase
    {
        public SimFHEqcmOffset(IExecCommand execCommand)
            : base(execCommand) { }

        public override void Validate(Utils.Sequencer.Simulation.SimulatedData simulatorData, bool fix)
        {
            // check, if the parameterized eqcm server is built in
            InstrumentSimulator simulator = GetInstrumentSimulator(simulatorData);
            HEqcm eqcm = FHEqcmOffset.Eqcm;

            // try to get the eqcm module from the instrument
            if (null == eqcm)
            {
                eqcm = simulator.Instrument.FindModuleWithRole(ModuleRole.Eqcm) as HEqcm;

                if (null == eqcm)
                {
                    // error
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.Check_EqcmNotSpecified, ExecCommand));
                }
                else
                {
                    // The found module is kept on the command, so later validations skip the role
                    // lookup.
                    FHEqcmOffset.Eqcm = eqcm;
                }
            }

            if (null != eqcm)
            {
                simulatorData.ResultInfoList.AddRange(ValidateEqcmModuleOn(simulator, eqcm));
            }

            base.Validate(simulatorData, fix);
        }

        /// <summary>
        /// Null when ExecCommand is not an FHEqcmOffset.
        /// </summary>
        protected FHEqcmOffset FHEqcmOffset { get { return ExecCommand as FHEqcmOffset; } }
    }
}
