/*
 * Validates a spectrometer start step during sequence simulation, adding errors and warnings to
 * the simulated data's result list instead of throwing. Validate first makes sure a shared
 * Welderen simulator entry exists and looks the device up by serial number. It checks wavelengths,
 * averaging and idleness only when that device is found, then checks integration time against the
 * device's limits or fixed fallbacks, and hands off to base validation last. ValidateDevice is a
 * static helper that maps the requested wavelength window onto pixel indices and checks a device's
 * delay, dark-correction and smoothing settings.
 */
using System;
using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using RalraLio.Welderen;

namespace LanvaVan.Shared.Commands.Simulators
{
    public class SimExecCommandSpectroStartBase : SimExecCommandSpectroBase
    {
        public SimExecCommandSpectroStartBase(ExecCommandSpectroStartBase command) : base(command) {   }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            ExecCommandSpectroStartBase command = (ExecCommandSpectroStartBase)ExecCommand;

            // Registers one shared Welderen simulator in the simulated data the first time any
            // spectro start step is validated.
            if (!simulatorData.ContainsKey("Welderen"))
            {
                simulatorData.Add("Welderen", new WelderenDevicesSimulator());
            }

            // May be null; the device-specific checks below then skip, while the integration-time
            // check still runs with fallback limits.
            WelderenDevice device = WelderenDevices.Instance.GetWelderenDeviceFromName(command.SerialNumber);

            ValidateSerialNumber(device, simulatorData);

            if (device != null)
            {
                // These branches treat Lambda's first and last entries as the lowest and highest
                // wavelength, so they rely on Lambda being ascending. At most one range message is
                // raised: for a device covering 200 to 1100, start 150 with stop 300 gives a
                // warning, start 1200 gives an error, and start 500 with stop 400 gives the
                // start-wavelength error.
                if (command.StartWaveLength > command.StopWaveLength)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                    Resources.SpectroError_StartWavelength, command));
                }
                else if ((command.StartWaveLength > device.Lambda.Last()) || (command.StopWaveLength < device.Lambda.First()))
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                        string.Format(Resources.SpectroError_WavelengthOutOfRange, device.Lambda.First(),device.Lambda.Last()), command));
                }
                else if ((command.StartWaveLength < device.Lambda.First()) || (command.StopWaveLength > device.Lambda.Last()))
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                        string.Format(Resources.SpectroWarning_WavelengthPartiallyOutOfRange, device.Lambda.First(),
                                      device.Lambda.Last()), command));
                }

                // A device with the listed firmware version or a driver version below the listed
                // one gets the averages-must-be-one error for any count other than one, above or
                // below; other devices only reject counts below one.
                if (command.NrAverages > 1 && (new Version(device.FirmwareVersion) == new Version("009.028.000.000") || new Version(device.DllVersion) < new Version("8.2.0.6")))
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                    Resources.SpectroError_NrAveragesEqualOne, command));
                }
                else if (command.NrAverages < 1 && (new Version(device.FirmwareVersion) == new Version("009.028.000.000") || new Version(device.DllVersion) < new Version("8.2.0.6")))
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                    Resources.SpectroError_NrAveragesEqualOne, command));
                }
                else if (command.NrAverages < 1)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                    Resources.SpectroError_NrAverages, command));
                }

                if (!device.IsIdle)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                    string.Format(Resources.SpectroError_DeviceNotIdle,
                                                                                  command.SerialNumber), command));
                }
            }

            // Without a device the range falls back to 10 to 60000, so an integration time of 5 is
            // still reported when the serial number is unknown.
            double minTime = device?.MinimumIntegrationTime ?? 10;
            double maxTime = device?.MaximumIntegrationTime ?? 60000;

            if ((command.IntegrationTime < minTime) || (command.IntegrationTime > maxTime))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                string.Format(
                                                                    Resources.SpectroError_IntegrationTimeOutOfRange,
                                                                    minTime, maxTime), command));
            }

            base.Validate(simulatorData, fix);
        }

        /// <summary>
        /// Needs a non-null device with a populated Lambda table, and unlike Validate it does not
        /// register the simulator entry.
        /// </summary>
        public static void ValidateDevice(SimulatedData simulatorData, WelderenDevice device, ExecCommandSpectroStartBase command)
        {
            int startPixel = 0;

            // startPixel ends at the first pixel whose wavelength reaches StartWaveLength, capped
            // at the last index; stopPixel below ends at the last pixel not above StopWaveLength,
            // floored at 0. With Lambda 400, 410, 420, 430 and a window of 405 to 425, startPixel
            // is 1 and stopPixel is 2.
            while ((device.Lambda[startPixel] < command.StartWaveLength) && (startPixel < device.LambdaSize - 1))
            {
                startPixel++;
            }

            int stopPixel = device.LambdaSize;

            while ((device.Lambda[--stopPixel] > command.StopWaveLength) && (stopPixel > 0))
            {
            }

            if (device.IntegrationDelay < 0)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                Resources.SpectroError_IntegrationDelayOutOfRange,
                                                                command));
            }

            // The forget-percentage limit is only checked when dark correction is switched on with
            // the value 1.
            if (device.DarkCorrectionEnable == 1 && device.DarkCorrectionForgetPercentage > 100)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                Resources.SpectroError_DarkCorrectionOutOfRange,
                                                                command));
            }

            if (device.SmoothingSmoothModel != 0)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                Resources.SpectroError_SmoothingModelNotSupported,
                                                                command));
            }

            // Half the pixel span, using integer division: the example window gives (2 - 1) / 2 =
            // 0, so any SmoothPix above zero is reported as too many pixels.
            int nrPixels = (stopPixel - startPixel) / 2;

            if (device.SmoothingSmoothPix > nrPixels)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                Resources.SpectroError_TooManyPixels, command));
            }            
        }
    }
}
