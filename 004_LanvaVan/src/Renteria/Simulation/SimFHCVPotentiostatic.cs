/*
 * Validates a potentiostatic cyclic voltammetry command and, after the run, checks its sampled
 * current for underload. OnValidate reports a wrong mode or a non-positive stop-crossing count as
 * errors. PostValidate looks for buffered raw current samples and runs an UnderloadAnalyzer over
 * them. It adds an information result when the analyzer says a different current range would do
 * better, and then defers to the base class.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Simulation.Analyzers;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFHCVPotentiostatic : SimFHCVBase
    {
        public SimFHCVPotentiostatic(FHCyclicVoltammetry2 cv) : base(cv)
        {
        }

        protected override void OnValidate(SimulatedData simulatorData)
        {
            InstrumentSimulator instrumentSimulator = GetInstrumentSimulator(simulatorData);
            // The mode is looked up on the command's own ElectroChemicalInterface rather than
            // through instrumentSimulator.Instrument as the other checks do.
            if (!instrumentSimulator.GetSetValue_Check<Mode>(FHCyclicVoltammetry2.ElectroChemicalInterface, "Mode", Mode.Potentiostatic))
            {
                string checkString = String.Format(LanvaVan.Properties.Resource.Check_ModeNotSet,
LanvaVan.Utils.EcoConvert.ConvertToString<Mode>(Mode.Potentiostatic));
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                    checkString, ExecCommand));
            }
            if (FHCyclicVoltammetry2.NrofStopCrossings <= 0)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(
                    ResultInfo.ResultLevel.Error,
                    LanvaVan.Properties.Resource.ValidationStringCVStopCrossingsTooSmall,
                    FHCyclicVoltammetry2));
            }
        }

        /// <summary>
        /// Runs after validation, when the command's property buffer may hold sampled raw current
        /// values.
        /// </summary>
        public override void PostValidate(SimulatedData simulatorData)
        {
            InstrumentSimulator instrumentSimulator = GetInstrumentSimulator(simulatorData);
            HProperty hProperty = instrumentSimulator.Instrument.ElectrochemicalInterface.HRawPropertyCurrent;
            // Without a buffered entry for the raw current property no underload analysis is done.
            if (FHCyclicVoltammetry2.PropertyBufferContainer.PropertyCommandParameterDictionary.ContainsKey(hProperty))
            {
                ICommandParameter commandParameter = FHCyclicVoltammetry2.PropertyBufferContainer.PropertyCommandParameterDictionary[hProperty];
                // The analysis window is IntervalTime minus the sampler duration divided by
                // 1,000,000; for example an interval of 0.01 and a duration of 2000 give 0.01 −
                // 0.002 = 0.008.
                UnderloadAnalyzer underloadAnalyzer = new UnderloadAnalyzer(FHCyclicVoltammetry2.IntervalTime -
                                                                            Convert.ToDouble(FHCyclicVoltammetry2.Sampler.Duration)/1000000,
                                                                            instrumentSimulator.Instrument
                                                                                               .ElectrochemicalInterface);
                // The `as` cast gives null when the buffered value is not a list of
                // Adc164RawCrSample.
                UnderloadAnalyzer.UnderloadStatus status = underloadAnalyzer.Analyze(commandParameter.Value as IList<Adc164RawCrSample>);
                // Only the UnderloadImproveCr status produces a result, and it is information
                // rather than an error.
                if (status == UnderloadAnalyzer.UnderloadStatus.UnderloadImproveCr)
                {
                    simulatorData.ResultInfoList.Add(new ResultInfo(
                        ResultInfo.ResultLevel.Information,
                        LanvaVan.Properties.Resource.ValidationStringUnderload_ImproveCR,
                        FHCyclicVoltammetry2));
                }
            }
            // The base post-validation runs last, after any underload result is added.
            base.PostValidate(simulatorData);
        }
    }
}
