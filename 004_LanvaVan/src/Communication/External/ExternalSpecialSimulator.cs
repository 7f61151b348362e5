/*
 * Checks a special command while a sequence is simulated and records problems as error results. A
 * device already in the repository must list the special among its own specials, and the input,
 * filled in from the command's parameters, must pass that device's validation. Otherwise a device
 * entry recorded in the results by an earlier simulated initialize is checked against the default
 * specials of its type. With neither, the device is reported as not available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Utils.General;

namespace LanvaVan.Communication.External
{
    /// <summary> Simulator for the <see cref="ExternalDeviceCommandSpecial"/> </summary>
    internal class ExternalSpecialSimulator : ExternalSimulator
    {
        /// <summary> Creates a new simulator for an <see cref="ExternalDeviceCommandSpecial"/>. </summary>
        /// <param name="ec"></param>
        public ExternalSpecialSimulator(IExecCommand ec) : base(ec) { }

        /// <summary> Get the <see cref="IExecCommand"/> as internal <see cref="ExternalDeviceCommandSpecial"/> </summary>
        private ExternalDeviceCommandSpecial ExternalDeviceCommandSpecial
        {
            // The as-cast yields null when the wrapped command is not a special command.
            get { return ExecCommand as ExternalDeviceCommandSpecial; }
        }

        /// <summary> Overridden simulation method for the <see cref="ExternalDeviceCommandSpecial"/> </summary>
        /// <param name="simulatorData"></param>
        protected override void OnSimulate(SimulatedData simulatorData)
        {
            // is initialized as defined type
            var device = ExternalDeviceRepository.Find(ExternalDeviceCommandSpecial.DeviceName);
            if (device != null)
            {
                // special unknown
                if (!device.Specials.Contains(ExternalDeviceCommandSpecial.Special))
                {
                    simulatorData.ResultInfoList.Add(
                        new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Properties.Resource.ExternalDeviceNotSupportSpecial, ExternalDeviceCommandSpecial.DeviceName, ExternalDeviceCommandSpecial.Special), ExternalDeviceCommandSpecial));
                }
                else
                {
                    StringParser.Formatters(ExternalDeviceCommandSpecial.Input);
                    List<object> parameters = new List<object>();
                    // Each key from the formatters of the input selects a command parameter, and
                    // the values are collected in the same order.
                    foreach (var k in StringParser.Formatters(ExternalDeviceCommandSpecial.Input))
                    {
                        parameters.Add(ExternalDeviceCommandSpecial.CommandParameters13[k].Value);
                    }
                    // string.Format fills the placeholders by position, so {0} takes the first
                    // collected value and {1} the second.
                    var helpMessage = device.ValidateSpecial(ExternalDeviceCommandSpecial.Special, string.Format(ExternalDeviceCommandSpecial.Input, parameters.ToArray()));
                    // A null or empty help message means the device accepted the special, so
                    // nothing is recorded.
                    if (!string.IsNullOrEmpty(helpMessage))
                    {
                        simulatorData.ResultInfoList.Add(
                            new ResultInfo(ResultInfo.ResultLevel.Error, helpMessage, ExternalDeviceCommandSpecial));
                    }
                }
            }
            // not initialized, but could defined type
            else
            {                    
                // The entry comes from the results of earlier simulated commands in this run, not
                // from the live repository.
                var foundCommand = FindDevice(ExternalDeviceCommandSpecial.DeviceName, simulatorData);
                // DefaultSpecials builds a new device of the recorded type just to read its
                // specials; a found device with a known special records nothing.
                if (foundCommand != null && !ExternalDeviceRepository.DefaultSpecials(foundCommand.DeviceType).Contains(ExternalDeviceCommandSpecial.Special))
                {
                    // special unknown
                    simulatorData.ResultInfoList.Add(
                        new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Properties.Resource.ExternalDeviceNotSupportSpecial, ExternalDeviceCommandSpecial.DeviceName, ExternalDeviceCommandSpecial.Special), ExternalDeviceCommandSpecial));
                }
                else if (foundCommand == null)
                {
                    // not initialized
                    simulatorData.ResultInfoList.Add(
                        new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Properties.Resource.ExternalDeviceNotAvailable, ExternalDeviceCommandSpecial.DeviceName), ExternalDeviceCommandSpecial));
                }
            }

            // The base simulation runs in every branch, whether or not an error was recorded.
            base.OnSimulate(simulatorData);
        }
    }
}
