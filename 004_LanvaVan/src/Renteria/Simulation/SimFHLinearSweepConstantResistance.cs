/*
 * Adds constant-resistance checks to the linear sweep validation inherited from SimFHLinearSweep.
 * OnValidate reports a wrong interface mode and then stores the simulated current range on the
 * command. It asks the command for its optimal range and appends the range comparison results from
 * CheckGalvanostaticCurrentRange. There is no stop-crossing check, since a sweep runs once from
 * start to stop.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFHLinearSweepConstantResistance : SimFHLinearSweep
    {
        public SimFHLinearSweepConstantResistance(FHLinearSweepConstantResistance lsv) : base(lsv)
        {
        }

        private FHLinearSweepConstantResistance FHLSVConstantResistance
        {
            // Null if the handler is not a constant-resistance sweep.
            get {return FHCyclicVoltammetry2 as FHLinearSweepConstantResistance; }
        }

        protected override void OnValidate(SimulatedData simulatorData)
        {
            InstrumentSimulator instrumentSimulator = GetInstrumentSimulator(simulatorData);
            if (!instrumentSimulator.GetSetValue_Check<Mode>(instrumentSimulator.Instrument.ElectrochemicalInterface,
                                                         "Mode", Mode.Constant_Resistance))
            {
                string checkString = String.Format(LanvaVan.Properties.Resource.Check_ModeNotSet,
LanvaVan.Utils.EcoConvert.ConvertToString<Mode>(Mode.Constant_Resistance));
                // The mode error is attached to the sweep handler itself.
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                checkString, FHLSVConstantResistance));
            }

            //check if the correct CR is used (with CR the Icell is still changing, so
            //this is not allowed)
            CurrentRange currentRangeHei = instrumentSimulator.GetSetValue_Get<CurrentRange>(
                instrumentSimulator.Instrument.ElectrochemicalInterface,
                "CurrentRange").ValueT;
            // Stored before DetermineOptimalCurrentRange is called on the same command.
            FHLSVConstantResistance.SetActualCurrentRange(currentRangeHei);

            // Check CurrentRange
            CurrentRange currentRange = FHLSVConstantResistance.DetermineOptimalCurrentRange();
            // Results from the comparison are appended; none means the range is acceptable.
            simulatorData.ResultInfoList.AddRange(
                CheckGalvanostaticCurrentRange(instrumentSimulator.Instrument.ElectrochemicalInterface,
                                               currentRange, currentRangeHei,
                                               "Check_CurrentRangeTooSmallToApplyCurrent",
                                               "Check_CurrentRangeNotOptimal"));
        }
    }
}
