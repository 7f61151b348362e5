using LanvaVan.Shared.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using BRILATO;

namespace LanvaVan.Shared.Commands
{
    /// <summary>
    /// Checks before a run that the named thermostat can be found.
    /// </summary>
    internal class SimBrilatoGetTemperatureCommand : SimulatorBase
    {
        public SimBrilatoGetTemperatureCommand(BrilatoGetTemperatureCommand command)
            : base(command)
        {
        }

        /// <summary>
        /// Validates that the thermo controller of the command can be found
        /// </summary>
        /// <param name="simulatorData">Data for simulator to extend or modify</param>
        /// <param name="fix">True if errors should be fixed automatically by adapting the offender</param>
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            // The "as" cast gives null for any other command type, and the next line would then
            // throw.
            var command = this.ExecCommand as BrilatoGetTemperatureCommand;
            // This is the same lookup OnStart uses, so a missing device is caught here before the
            // run.
            if (BrilatoDeviceManager.GetThermoControllerFromDeviceName(command.DeviceName) == null)
            {
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resources.ThermoControllerNotFound, command.DeviceName), command));
            }
            base.Validate(simulatorData, fix);
        }
    }
}
