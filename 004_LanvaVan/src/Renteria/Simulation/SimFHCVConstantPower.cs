/*
 * Validates a constant-power cyclic voltammetry command against the simulated instrument state,
 * recording problems as error results in the simulator data's result list instead of throwing.
 * OnValidate reads the mode and current range the interface will be in at this point of the
 * sequence. It checks that the mode is Constant_Power, hands the interface range to the command,
 * asks the command for its optimal range and compares the two through
 * CheckGalvanostaticCurrentRange. A non-positive stop-crossing count is also reported.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFHCVConstantPower : SimFHCVBase
    {
        public SimFHCVConstantPower(FHCyclicVoltammetryConstantPower cv) : base(cv)
        {
        }

        /// <summary>
        /// Typed view of the base handler; the `as` cast yields null if the handler passed to the
        /// constructor is some other type.
        /// </summary>
        private FHCyclicVoltammetryConstantPower FHCVConstantPower
        {
            get { return FHCyclicVoltammetry2 as FHCyclicVoltammetryConstantPower; }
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
                                                                checkString, FHCVConstantPower));
            }
            //check if the correct CR is used (with CR the Icell is still changing, so
            //this is not allowed)
            CurrentRange currentRangeHei = instrumentSimulator.GetSetValue_Get<CurrentRange>(
                instrumentSimulator.Instrument.ElectrochemicalInterface,
                "CurrentRange").ValueT;
            // The interface range is stored on the command before DetermineOptimalCurrentRange is
            // called on the same object below.
            FHCVConstantPower.SetActualCurrentRange(currentRangeHei);

            // Check CurrentRange
            CurrentRange currentRange = FHCVConstantPower.DetermineOptimalCurrentRange();
            // Whatever results the range comparison yields are appended, which may be none, a
            // too-small error or a not-optimal notice keyed by the two message names.
            simulatorData.ResultInfoList.AddRange(
                CheckGalvanostaticCurrentRange(instrumentSimulator.Instrument.ElectrochemicalInterface,
                                               currentRange, currentRangeHei,
                                               "Check_CurrentRangeTooSmallToApplyCurrent",
                                               "Check_CurrentRangeNotOptimal"));

            // A count of zero or less means the scan would never stop on crossings, so it is an
            // error.
            if (FHCVConstantPower.NrofStopCrossings <= 0)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(
                    ResultInfo.ResultLevel.Error,
                    LanvaVan.Properties.Resource.ValidationStringCVStopCrossingsTooSmall,
                    FHCVConstantPower));
            }
        }
    }
}
