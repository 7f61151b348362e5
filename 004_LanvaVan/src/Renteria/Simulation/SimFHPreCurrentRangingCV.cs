/*
 * Validates a pre-current-ranging CV handler before a simulated run. It collects the handler's
 * automatic current ranging options. If there are none, it gives a warning. Otherwise it checks
 * each option's module by type and checks the booster's manual cellswitch and the order of the
 * range limits. It then checks module settings, configures the AD mean times, and validates
 * IntervalTime as a sample time. With fix set, it recalculates IntervalTime instead of reporting
 * those sample time results.
 */
using System.Collections.Generic;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.Commands;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Renteria.Simulation.Analyzers;

namespace LanvaVan.Renteria.Simulation
{
    internal class SimFHPreCurrentRangingCV : SimFHSimulatorBase
    {
        public SimFHPreCurrentRangingCV(Renteria.FunctionHandlers.FHPreCurrentRangingCV fh)
            : base(fh)
        {
        }
        /// <summary>
        /// Casts the executed command with "as", so a command of another type yields null and the
        /// member accesses in Validate would throw NullReferenceException.
        /// </summary>
        private LanvaVan.Renteria.FunctionHandlers.FHPreCurrentRangingCV FHPreCurrentRangingCV
        {
            get
            {
                return this.ExecCommand as Renteria.FunctionHandlers.FHPreCurrentRangingCV;
            }
        }

        /// <inheritdoc />
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            InstrumentSimulator client = GetInstrumentSimulator(simulatorData);

            // Starts as an empty list, so a handler with null Options takes the "no automatic
            // current ranging" warning path instead of failing.
            List<LanvaVan.Renteria.Options.HOptionAutomaticCurrentRanging> optionAutomaticCurrentRanging = new List<LanvaVan.Renteria.Options.HOptionAutomaticCurrentRanging>();
            if (this.FHPreCurrentRangingCV.Options != null)
            {
                optionAutomaticCurrentRanging = this.FHPreCurrentRangingCV.Options.Find<LanvaVan.Renteria.Options.HOptionAutomaticCurrentRanging>();
            }

            if (optionAutomaticCurrentRanging.Count == 0)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Properties.Resource.Check_NoAutomaticCurrentrangingSpecified, this.ExecCommand));
            }
            else
            {
                foreach (LanvaVan.Renteria.Options.HOptionAutomaticCurrentRanging optAc in optionAutomaticCurrentRanging)
                {
                    // The first matching type wins: HEI, then HBAModule, then HBipotArray. Any
                    // other module type gets the generic Cell and ManualCellswitch checks below.
                    if (optAc.RenteriaModule is HEI)
                    {
                        simulatorData.ResultInfoList.AddRange(CheckEcnCellOnOff(client, (HEI)optAc.RenteriaModule, this.FHPreCurrentRangingCV.Sampler));
                    }
                    else if (optAc.RenteriaModule is HBAModule)
                    {
                        simulatorData.ResultInfoList.AddRange(ValidateBaModuleEcn(client, (HBAModule)optAc.RenteriaModule, this.FHPreCurrentRangingCV.Sampler));
                    }
                    else if (optAc.RenteriaModule is HBipotArray)
                    {
                        simulatorData.ResultInfoList.AddRange(ValidateBipotModuleEcn(client, (HBipotArray)optAc.RenteriaModule, this.FHPreCurrentRangingCV.Sampler));
                    }
                    else
                    {
                        if (!client.GetSetValue_Check(optAc.RenteriaModule, "Cell", OnOff.On))
                        {
                            // The module's display name is appended in parentheses so the warning
                            // says which module has its cell off, e.g. the resource text followed
                            // by " (name)".
                            string errorString = Properties.Resource.Check_CellIsOff + string.Format(" ({0})", optAc.RenteriaModule.GetDisplayName());
                            
                            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, errorString, this.ExecCommand));
                        }

                        // ManualCellswitch is only checked when the module has that set value, so
                        // modules without it give no warning here.
                        if (client.GetSetValues_Contains(optAc.RenteriaModule, "ManualCellswitch") && !client.GetSetValue_Check(optAc.RenteriaModule, "ManualCellswitch", OnOff.On))
                        {
                            simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Properties.Resource.Check_ManualCellswitchIsOff, this.ExecCommand));
                        }
                    }

                    // This sits inside the option loop, so with two options the booster results
                    // are added twice.
                    if (client.Instrument.ElectrochemicalInterface != null)
                    {
                        simulatorData.ResultInfoList.AddRange(ValidateBoosterManualCellswitch(client.Instrument.ElectrochemicalInterface.HBooster));
                    }

                    // A reversed range is reported as an Error, while the cell and switch problems
                    // above are only warnings.
                    if (optAc.LowestCurrentRange > optAc.HighestCurrentRange)
                    {
                        simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, "Lowest current range is higher than the highest current range", this.ExecCommand));
                    }
                }
            }

            // Runs whether or not any option was found, with a final argument of 0.
            simulatorData.ResultInfoList.AddRange(CheckModuleSettings(client, this.FHPreCurrentRangingCV.Sampler, this.FHPreCurrentRangingCV.Options, this.FHPreCurrentRangingCV.IntervalTime, 0));

            // This changes the handler before its IntervalTime is validated and perhaps
            // recalculated below.
            this.FHPreCurrentRangingCV.ConfigureADMeanTimes();

            List<ResultInfo> resultList;
            resultList = ValidateSampleTime(this.FHPreCurrentRangingCV.IntervalTime, 0.0006, Properties.Resource.ValidationStringLevel_SampleTime);
            // With fix set and problems found, the problems are dropped and IntervalTime is
            // replaced by the DurationCalculator total. Otherwise the list is added as is, and an
            // empty list adds nothing.
            if (resultList.Count > 0 && fix)
            {
                DurationCalculator dc = new DurationCalculator(this.ExecCommand, 0.0006);
                this.FHPreCurrentRangingCV.IntervalTime = dc.CalculateTotalDuration(true, true, true);
            }
            else
            {
                simulatorData.ResultInfoList.AddRange(resultList);
            }

            base.Validate(simulatorData, fix);
        }
    }
}
