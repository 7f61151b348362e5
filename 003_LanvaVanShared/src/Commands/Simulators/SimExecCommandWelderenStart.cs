using System;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Shared.Commands.Simulators
{
    /// <summary>
    /// Simulator that validates whether the Welderen start command is assigned to a running device, that there is not
    /// 2 Welderen commands for the same device, etc
    /// </summary>
    public class SimExecCommandWelderenStart : SimExecCommandSpectroStartBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimExecCommandWelderenStart"/> class.
        /// </summary>
        /// <param name="command">The command.</param>
        public SimExecCommandWelderenStart(ExecCommandWelderenStart command)
            : base(command)
        {
        }

        /// <summary>
        /// Inherited classes may provide their own implementation. Base implementation validates general settings (precondition , breakpoints and timeout).
        /// </summary>
        /// <param name="simulatorData">Object to use to share data between simulators.</param>
        /// <param name="fix">if set to <c>true</c> the simulator is allowed to try fix the broken parts in the execCommand.</param>
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            // The base checks run first, so their results appear before the device-specific ones.
            base.Validate(simulatorData, fix);

            var command = (ExecCommandWelderenStart)ExecCommand;
            // This cast assumes an earlier simulator step put an WelderenDevicesSimulator under
            // "Welderen"; otherwise this cast or lookup fails.
            WelderenDevicesSimulator welderenDevices = (WelderenDevicesSimulator)simulatorData["Welderen"];

            // An unknown device is still marked as started so a following stop does not also
            // report "not started"; all other checks are skipped.
            var device = RalraLio.Welderen.WelderenDevices.Instance.GetWelderenDeviceFromName(command.SerialNumber);
            if (device == null)
            {
                welderenDevices[command.SerialNumber] = true;
                return;
            }

            // Now conclude errors
            if (welderenDevices.ContainsKey(command.SerialNumber) && welderenDevices[command.SerialNumber])
            {
                // A second start on a device already marked started is an error; a stop in between
                // clears the mark.
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resources.SpectroError_DeviceAlreadyStarted, command.SerialNumber), command));
            }

            if (command.OverrideHardwareSetup)
            {
                // error on start, leaves avs lib is very bad state, so validate the parameters
                if (command.IntegrationDelay < 0)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resources.SpectroError_IntegrationDelayOutOfRange, command));
                }
                if (command.DarkCorrectionEnable == 1)
                {
                    if (command.DarkCorrectionForgetPercentage < 0 || command.DarkCorrectionForgetPercentage > 100)
                    {
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resources.SpectroError_DarkCorrectionOutOfRange, command));
                    }
                }

                if (command.SmoothingSmoothModel != 0)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resources.SpectroError_SmoothingModelNotSupported, command));
                }

                int start = 0;
                // Moves forward to the first pixel whose wavelength is at or above
                // StartWaveLength, clamped to the last index.
                for (; device.Lambda[start] < command.StartWaveLength && start < device.LambdaSize - 1; start++);
                int stop = device.LambdaSize;
                stop--;
                // Moves back to the last pixel whose wavelength is at or below StopWaveLength,
                // clamped to 0.
                for (; device.Lambda[stop] > command.StopWaveLength && stop > 0; stop--);

                // Smoothing may cover at most half the selected range; for example, pixels 100 to
                // 300 allow up to 100.
                var maxSmoothingPix = (stop - start) / 2;
                if (command.SmoothingSmoothPix > maxSmoothingPix)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resources.SpectroError_TooManyPixels, command));
                }
            }
            else
            {
                ValidateDevice(simulatorData, device, command);
            }

            // The device is marked started even when errors were added above, so later commands
            // are checked against this start.
            welderenDevices[command.SerialNumber] = true; // this is a valid method to start.

        }
    }
}
