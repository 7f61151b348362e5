/*
 * Adds constant-power checks to the linear sweep validation inherited from SimFHLinearSweep.
 * OnValidate reports an error when the simulated interface mode is not Constant_Power. It stores
 * the simulated current range on the command, asks the command for its optimal range and appends
 * the results of CheckGalvanostaticCurrentRange. Unlike the cyclic form there is no stop-crossing
 * check.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFHLinearSweepConstantPower : SimFHLinearSweep
    {
        public SimFHLinearSweepConstantPower(FHLinearSweepConstantPower lsv) : base(lsv)
        {
        }

        private FHLinearSweepConstantPower FHLSVConstantPower
        {
            // Null if the handler is not a constant-power sweep.
            get { return FHCyclicVoltammetry2 as FHLinearSweepConstantPower; }
        }

        protected override void OnValidate(SimulatedData simulatorData)
        {
            InstrumentSimulator instrumentSimulator = GetInstrumentSimulator(simulatorData);
            if (!instrumentSimulator.GetSetValue_Check<Mode>(instrumentSimulator.Instrument.ElectrochemicalInterface,
                                                         "Mode", Mode.Constant_Power))
            {
                string checkString = String.Format(LanvaVan.Properties.Resource.Check_ModeNotSet,
LanvaVan.Utils.EcoConvert.ConvertToString<Mode>(Mode.Constant_Power));
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                checkString, FHLSVConstantPower));
            }
            //check if the correct CR is used (with CR the Icell is still changing, so
            //this is not allowed)
            CurrentRange currentRangeHei = instrumentSimulator.GetSetValue_Get<CurrentRange>(
                instrumentSimulator.Instrument.ElectrochemicalInterface,
                "CurrentRange").ValueT;
            // Stored before DetermineOptimalCurrentRange is called on the same command.
            FHLSVConstantPower.SetActualCurrentRange(currentRangeHei);

            // Check CurrentRange
            CurrentRange currentRange = FHLSVConstantPower.DetermineOptimalCurrentRange();
            // Any results are appended; an empty result leaves the list unchanged.
            simulatorData.ResultInfoList.AddRange(
                CheckGalvanostaticCurrentRange(instrumentSimulator.Instrument.ElectrochemicalInterface,
                                               currentRange, currentRangeHei,
                                               "Check_CurrentRangeTooSmallToApplyCurrent",
                                               "Check_CurrentRangeNotOptimal"));
        }
    }
}
