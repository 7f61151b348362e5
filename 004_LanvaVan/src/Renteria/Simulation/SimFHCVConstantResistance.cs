/*
 * Validates a constant-resistance cyclic voltammetry command against the simulated instrument,
 * appending error results to the simulator data instead of throwing. OnValidate checks that the
 * interface mode is Constant_Resistance. It then takes the current range the interface will hold,
 * stores it on the command and asks the command for its optimal range. Both ranges go to
 * CheckGalvanostaticCurrentRange, and a stop-crossing count of zero or less is reported as an
 * error.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFHCVConstantResistance : SimFHCVBase
    {
        public SimFHCVConstantResistance(FHCyclicVoltammetryConstantResistance cv) : base(cv)
        {
        }

        /// <summary>
        /// Typed view of the base handler; null if the handler given to the constructor is not a
        /// constant-resistance CV.
        /// </summary>
        private FHCyclicVoltammetryConstantResistance FHCVConstantResistance
        {
            get { return FHCyclicVoltammetry2 as FHCyclicVoltammetryConstantResistance; }
        }

        protected override void OnValidate(SimulatedData simulatorData)
        {
            InstrumentSimulator instrumentSimulator = GetInstrumentSimulator(simulatorData);
            // The mode is checked against the value the simulated interface holds at this point of
            // the sequence, not against the live instrument.
            if (!instrumentSimulator.GetSetValue_Check<Mode>(instrumentSimulator.Instrument.ElectrochemicalInterface,
                                                         "Mode", Mode.Constant_Resistance))
            {
                string checkString = String.Format(LanvaVan.Properties.Resource.Check_ModeNotSet,
LanvaVan.Utils.EcoConvert.ConvertToString<Mode>(Mode.Constant_Resistance));
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                                                                checkString, FHCVConstantResistance));
            }

            //check if the correct CR is used (with CR the Icell is still changing, so
            //this is not allowed)
            CurrentRange currentRangeHei = instrumentSimulator.GetSetValue_Get<CurrentRange>(
                instrumentSimulator.Instrument.ElectrochemicalInterface,
                "CurrentRange").ValueT;
            // Stored before DetermineOptimalCurrentRange is called on the same command below.
            FHCVConstantResistance.SetActualCurrentRange(currentRangeHei);

            // Check CurrentRange
            CurrentRange currentRange = FHCVConstantResistance.DetermineOptimalCurrentRange();
            // Range comparison results, possibly none, are appended so every other check still
            // runs.
            simulatorData.ResultInfoList.AddRange(
                CheckGalvanostaticCurrentRange(instrumentSimulator.Instrument.ElectrochemicalInterface,
                                               currentRange, currentRangeHei,
                                               "Check_CurrentRangeTooSmallToApplyCurrent",
                                               "Check_CurrentRangeNotOptimal"));

            // Zero or negative crossings gives an error but does not stop validation.
            if (FHCVConstantResistance.NrofStopCrossings <= 0)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(
                    ResultInfo.ResultLevel.Error,
                    LanvaVan.Properties.Resource.ValidationStringCVStopCrossingsTooSmall,
                    FHCVConstantResistance));
            }
        }
    }
}
