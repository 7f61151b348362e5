/*
 * Validates a galvanostatic cyclic voltammetry command against the simulated interface state,
 * adding error results rather than throwing. OnValidate first gives the command the simulated
 * current range, then checks the mode, automatic current ranging and the operation mode. Next it
 * compares the command's optimal range with the set range and checks the stop-crossing count.
 * Mode, ranging and operation-mode errors are attached to ExecCommand, while the range-exception
 * and crossing errors are attached to the CV handler.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Simulation.Analyzers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFHCVGalvanostatic : SimFHCVBase
    {
        public SimFHCVGalvanostatic(FHCyclicVoltammetryGalvanostatic cv) : base(cv)
        {
        }

        /// <summary>
        /// Typed view of the base handler; null if the handler is not galvanostatic.
        /// </summary>
        private FHCyclicVoltammetryGalvanostatic FHCyclicVoltammetryGalvanostatic
        {
            get { return FHCyclicVoltammetry2 as FHCyclicVoltammetryGalvanostatic; }
        }

        protected override void OnValidate(SimulatedData simulatorData)
        {
            InstrumentSimulator instrumentSimulator = GetInstrumentSimulator(simulatorData);

            CurrentRange currentRangeHei = instrumentSimulator.GetSetValue_Get<CurrentRange>(
                instrumentSimulator.Instrument.ElectrochemicalInterface,
                "CurrentRange").ValueT;

            // Assigned before any check and whether or not the mode turns out correct, so the
            // command always carries the simulated range for the calls below.
            FHCyclicVoltammetryGalvanostatic.CurrentRangeToUse = currentRangeHei;

            if (!instrumentSimulator.GetSetValue_Check<Mode>(
                    instrumentSimulator.Instrument.ElectrochemicalInterface,
                    "Mode",
                    Mode.Galvanostatic))
            {
                string checkString = String.Format(LanvaVan.Properties.Resource.Check_ModeNotSet,
LanvaVan.Utils.EcoConvert.ConvertToString<Mode>(Mode.Galvanostatic));
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                    checkString, ExecCommand));
            }
            // Check ACR
            if (CheckIfAutomaticCurrentrangingInOptions())
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                    LanvaVan.Properties.Resource.Check_AcrOnlyAllowedInPotentiostaticMode, ExecCommand));
            }

            // Check Hidden Operationmode
            if (!instrumentSimulator.GetSetValue_Check<OperationMode>(
                    instrumentSimulator.Instrument.ElectrochemicalInterface,
                    "OperationMode",
                    OperationMode.Mode_Normal))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                    LanvaVan.Properties.Resource.Check_EcdIsOnGalvanostatic, ExecCommand));
            }

            // Check CurrentRange
            try
            {
                CurrentRange currentRange = FHCyclicVoltammetryGalvanostatic.DetermineOptimalCurrentrange();
                simulatorData.ResultInfoList.AddRange(
                    CheckGalvanostaticCurrentRange(instrumentSimulator.Instrument.ElectrochemicalInterface,
                                                   currentRange, currentRangeHei,
                                                   "Check_CurrentRangeTooSmallToApplyCurrent",
                                                   "Check_CurrentRangeNotOptimal"));
            }
            catch (NotSupportedException nse)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, nse.Message,
                    FHCyclicVoltammetryGalvanostatic));
            }

            // Zero or fewer stop crossings is an error attached to the base CV handler.
            if (FHCyclicVoltammetryGalvanostatic.NrofStopCrossings <= 0)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(
                    ResultInfo.ResultLevel.Error,
                    LanvaVan.Properties.Resource.ValidationStringCVStopCrossingsTooSmall,
                    FHCyclicVoltammetry2));
            }
        }
    }
}
