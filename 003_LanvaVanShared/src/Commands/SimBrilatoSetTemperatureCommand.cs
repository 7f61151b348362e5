/*
 * Validates a BrilatoSetTemperatureCommand before a run. It reports an error when the device name
 * resolves to no thermo controller, and otherwise checks the setpoint against that controller's
 * limits.
 */
using LanvaVan.Shared.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using BRILATO;

namespace LanvaVan.Shared.Commands
{
    internal class SimBrilatoSetTemperatureCommand : SimulatorBase
    {
        public SimBrilatoSetTemperatureCommand(BrilatoSetTemperatureCommand command)
            : base(command)
        {
        }

        /// <summary>
        /// Validates command for correct boundries of parameter Value
        /// </summary>
        /// <param name="simulatorData">Data for simulator to extend or modify</param>
        /// <param name="fix">True if errors should be fixed automatically by adapting the offender</param>
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            var command = this.ExecCommand as BrilatoSetTemperatureCommand;
            // This is the same lookup the command performs at start, so a name that fails here
            // also does nothing at run time.
            var thermoController = BrilatoDeviceManager.GetThermoControllerFromDeviceName(command.DeviceName);
            if (thermoController == null)
            {
                simulatorData.ResultInfoList.Add(
                    new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resources.ThermoControllerNotFound, command.DeviceName), command));
            }
            else
            { 
                // Both bounds are inclusive, so a setpoint equal to MinimumTemperature or
                // MaximumTemperature passes. Example: with limits 5 and 80, a setpoint of 90 adds
                // one TemperatureTooHigh error that cites 80.
                if (command.Temperature < thermoController.MinimumTemperature)
                {
                    simulatorData.ResultInfoList.Add(
                        new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resources.TemperatureTooLow, thermoController.MinimumTemperature), command));
                }
                if (command.Temperature > thermoController.MaximumTemperature)
                {
                    simulatorData.ResultInfoList.Add(
                        new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resources.TemperatureTooHigh, thermoController.MaximumTemperature), command));
                }
            }
            
            // The base validation runs in every case, including when no controller was found.
            base.Validate(simulatorData, fix);
        }
    }
}
