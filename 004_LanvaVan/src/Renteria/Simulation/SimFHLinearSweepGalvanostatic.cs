/*
 * Adds galvanostatic checks to the linear sweep validation inherited from SimFHLinearSweep.
 * OnValidate gives the command the simulated current range, then reports a wrong mode, automatic
 * current ranging in the options and a non-normal operation mode as errors. It then compares the
 * command's optimal current range with the set range. All errors here are attached to ExecCommand.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFHLinearSweepGalvanostatic : SimFHLinearSweep
    {
        #region Constructor

        public SimFHLinearSweepGalvanostatic(FHLinearSweepGalvanostatic cv) : base(cv)
        {
        }

        #endregion Constructor

        #region Properties

        private FHLinearSweepGalvanostatic FHLinearSweepGalvanostatic
        {
            // Null if the handler is not a galvanostatic sweep.
            get { return FHCyclicVoltammetry2 as FHLinearSweepGalvanostatic; }
        }

        #endregion Properties

        #region Simulation

        protected override void OnValidate(SimulatedData simulatorData)
        {
            InstrumentSimulator instrumentSimulator = GetInstrumentSimulator(simulatorData);

            CurrentRange currentRangeHei = instrumentSimulator.GetSetValue_Get<CurrentRange>(
                instrumentSimulator.Instrument.ElectrochemicalInterface,
                "CurrentRange").ValueT;
            // Assigned before the checks and regardless of whether the mode is correct.
            FHLinearSweepGalvanostatic.CurrentRangeToUse = currentRangeHei;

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
                CurrentRange currentRange = FHLinearSweepGalvanostatic.DetermineOptimalCurrentrange();
                simulatorData.ResultInfoList.AddRange(
                    CheckGalvanostaticCurrentRange(instrumentSimulator.Instrument.ElectrochemicalInterface,
                                                   currentRange, currentRangeHei,
                                                   "Check_CurrentRangeTooSmallToApplyCurrent",
                                                   "Check_CurrentRangeNotOptimal"));
            }
            catch (NotSupportedException )
            {
                // The exception's own message is discarded and a fixed no-optimal-range message is
                // reported instead.
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, 
                    LanvaVan.Properties.Resource.Check_NoOptimalCr, ExecCommand));
            }
        }

        #endregion Simulation
    }
}
