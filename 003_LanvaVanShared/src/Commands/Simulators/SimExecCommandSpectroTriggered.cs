/*
 * Validates a triggered spectrometer acquisition, which pairs a start command with a stop command,
 * during sequence simulation and records problems in the simulated data's result list. Validate
 * checks the device's idleness, then compares the time one spectrum needs with the scan interval
 * of the instrument feeding the stop command's Reference_In input. When absorbance is calculated,
 * it follows the dark and reference spectrum inputs back to their source commands and compares
 * acquisition settings through ValidateSpectrumParameters. PostValidate, after the base
 * post-validation, checks that the absorbance length per scan matches the dark and reference
 * spectrum lengths.
 */
using System;
using System.Collections;
using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Options;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using RalraLio.Welderen;

namespace LanvaVan.Shared.Commands.Simulators
{
    public class SimExecCommandSpectroTriggered : SimExecCommandSpectroBase
    {
        public SimExecCommandSpectroTriggered(ExecCommandSpectroTriggered command) : base(command) {   }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            ExecCommandSpectroTriggered execCommand = (ExecCommandSpectroTriggered)ExecCommand;

            // An unknown device here skips only the idle check; the timing and spectrum checks
            // below do not use the device.
            WelderenDevice device = WelderenDevices.Instance.GetWelderenDeviceFromName(execCommand.SerialNumber);            
            
            ValidateSerialNumber(device, simulatorData);

            if (device != null && !device.IsIdle)
            {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                    string.Format(Resources.SpectroError_DeviceNotIdle,
                                                                                  execCommand.SerialNumber), execCommand));
            }

            // Reference_In is the input whose data source decides the scan rate; with no linked
            // provider, providerParam is null and the chain below ends in a warning rather than an
            // error.
            ICommandParameter failActionCommand = execCommand.StopCommand.CommandParameters13["Reference_In"];
            // Only one data providing parameter expected
            ICommandParameter providerParam = CommandModel.FindAllDataProviderCommandParameters(execCommand.StopCommand, failActionCommand).FirstOrDefault();
            // Null when the provider's parent does not support options or no HOptionGetSpectrum
            // options are found; an empty result takes the same warning path.
            var getSpectrumOptions = (providerParam?.Parent as IOptionSupport)?.Options?.Find<HOptionGetSpectrum>();
            if (getSpectrumOptions != null && getSpectrumOptions.Any())
            {
                // Determine Scanrate
                var measuringInstrument = providerParam.Parent as IScanRateSupport;
                // A provider with get-spectrum options but no IScanRateSupport ends validation
                // with a NotImplementedException instead of a result entry.
                if (measuringInstrument != null)
                {
                    // spectrumTime is the time available per spectrum, Step intervals of the
                    // instrument; intTime is the time one averaged spectrum takes, the integration
                    // time divided by 1000 to match the interval scale and multiplied by the
                    // average count. Example: Step 10 at an interval of 0.1 gives 1.0, and
                    // integration 2000 with 2 averages gives 4, which is too long.
                    double spectrumTime = execCommand.StopCommand.Step * measuringInstrument.GetIntervalTime();
                    double intTime = (execCommand.StartCommand.IntegrationTime) / 1000 * execCommand.StartCommand.NrAverages;
                    
                    // Message values for the same example: calcInterval is 1.0 * 1000 / 2 = 500
                    // per average, measureTime is ceil(4 / 0.1) = 40 intervals, and calcStep is
                    // floor(1.0 / 2000 * 1000) = 0 raised to the minimum of 1; calcStep is also 1
                    // when the integration time is not positive.
                    double calcInterval = spectrumTime * 1000 / execCommand.StartCommand.NrAverages; // in miliseconds!
                    int measureTime = Convert.ToInt32(Math.Ceiling(intTime / measuringInstrument.GetIntervalTime()));
                    int calcStep = execCommand.StartCommand.IntegrationTime > 0 ? Convert.ToInt32( Math.Max(Math.Floor(spectrumTime / execCommand.StartCommand.IntegrationTime * 1000), 1)) : 1;
                    // Hack: Check if Average = 1, if so, check differently
                    if (intTime > spectrumTime && execCommand.StartCommand.NrAverages != 1)
                    {
                        simulatorData.ResultInfoList.Add(
                            new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resources.SpectroError_SpectrumTimeTooHigh_NumAverages, measureTime, calcInterval, calcStep), execCommand));
                    }
                    else if (intTime > spectrumTime) {
                        simulatorData.ResultInfoList.Add(
                            new ResultInfo(ResultInfo.ResultLevel.Error, string.Format(Resources.SpectroError_SpectrumTimeTooHigh, measureTime, calcInterval), execCommand));
                    }
                }
                else
                {
                    throw new NotImplementedException("Should this implement IScanRateSupport?");
                }
            }
            else
            {
                // Without get-spectrum options the timing cannot be checked, so only a warning is
                // added.
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning,
                                                                Resources.SpectroWarning_GetSpectrumOptionNotFound, execCommand));
            }


            // Check if the spectrograms exist
            ExecCommandWelderenStop stopCommand = execCommand.StopCommand;
            // Dark and reference inputs are checked the same way, each with three outcomes: linked
            // to a single-shot spectro command, its settings are compared; linked to another
            // command whose value is a list, only an information note is added; otherwise,
            // including no link or a link back to the stop command itself, an error.
            if (stopCommand.CalculateAbsorbance)
            {
                ICommandParameter darkSpecParam = CommandModel.FindAllDataProviderCommandParameters(stopCommand, stopCommand.CommandParameters13["DarkSpectrum"]).FirstOrDefault();
                ExecCommandSpectroSingleShot darkSpectrumCommand = darkSpecParam?.Parent as ExecCommandSpectroSingleShot;
                if (darkSpectrumCommand != null)
                {
                    ValidateSpectrumParameters(darkSpectrumCommand, execCommand.StartCommand, Resources.DarkSpectrumParameter, simulatorData);
                }
                else if (darkSpecParam?.Parent != null && darkSpecParam.Parent != stopCommand && darkSpecParam.Value as IList != null)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Information,
                                                                    string.Format(Resources.ValidationNotSpectroCommandLinked,
                                                                                  Resources.DarkSpectrumParameter), execCommand));
                }
                else
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                    string.Format(Resources.ValidationStringNotLinked,
                                                                                  Resources.DarkSpectrumParameter), execCommand));
                }

                ICommandParameter refSpecParam = CommandModel.FindAllDataProviderCommandParameters(stopCommand, stopCommand.CommandParameters13["ReferenceSpectrum"]).FirstOrDefault();
                ExecCommandSpectroSingleShot refSpectrumCommand = refSpecParam?.Parent as ExecCommandSpectroSingleShot;
                if (refSpectrumCommand != null)
                {
                    ValidateSpectrumParameters(refSpectrumCommand, execCommand.StartCommand, Resources.ReferenceSpectrumParameter, simulatorData);
                }
                else if (refSpecParam?.Parent != null && refSpecParam.Parent != stopCommand && refSpecParam.Value as IList != null)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Information,
                                                                    string.Format(Resources.ValidationNotSpectroCommandLinked,
                                                                                  Resources.ReferenceSpectrumParameter), execCommand));
                }
                else
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                    string.Format(Resources.ValidationStringNotLinked,
                                                                                  Resources.ReferenceSpectrumParameter), execCommand));
                }
            }

            base.Validate(simulatorData, fix);
        }

        /// <summary>
        /// Each mismatch in wavelength window, integration time or average count adds its own
        /// error, attributed to the start command rather than the triggered command.
        /// </summary>
        private void ValidateSpectrumParameters(ExecCommandSpectroSingleShot reference,
            ExecCommandWelderenStart start, string spectrumName,
            SimulatedData simulatorData)
        {            
            if (reference.StartWaveLength != start.StartWaveLength || reference.StopWaveLength != start.StopWaveLength)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                string.Format(Resources.SpectroError_ReferenceWavelength, spectrumName),
                                                                start));
            }

            if (reference.IntegrationTime != start.IntegrationTime)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                string.Format(Resources.SpectroError_ReferenceIntegrationTime, spectrumName),
                                                                start));
            }

            if (reference.NrAverages != start.NrAverages)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                string.Format(Resources.SpectroError_ReferenceNrAverages, spectrumName),
                                                                start));
            }
        }

        public override void PostValidate(SimulatedData simulatorData)
        {            
            base.PostValidate(simulatorData);

            ExecCommandSpectroTriggered execCommand = (ExecCommandSpectroTriggered)ExecCommand;
            ExecCommandWelderenStop stopCommand = execCommand.StopCommand;
            // The last entry of Scan is taken as the scan count; an empty list gives 0, which like
            // 1 makes the whole Absorbance list count as one scan.
            int nrScans = stopCommand.Scan.LastOrDefault();
            
            if (stopCommand.CalculateAbsorbance)
            {
                // Example: 3000 absorbance values over 3 scans give 1000 per scan, which both
                // DarkSpectrum and ReferenceSpectrum must match; a mismatch reuses the
                // wavelength-mismatch message with imported data as the spectrum name.
                int maxLength = nrScans > 1 ? stopCommand.Absorbance.Count / nrScans : stopCommand.Absorbance.Count;
                if (maxLength != stopCommand.DarkSpectrum.Count || maxLength != stopCommand.ReferenceSpectrum.Count)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                    string.Format(Resources.SpectroError_ReferenceWavelength, "imported data"),
                                                                    execCommand));
                }
            }
        }
    }
}
