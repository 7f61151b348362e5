/*
 * Adds constant-current checks to the potentiometric stripping checks and prepares the interface
 * for a galvanostatic run. Validate runs the base checks first. It then checks that the operation
 * mode is normal, that no automatic current ranging options are set and, with auto range off, that
 * the set current range can carry the constant current. OnSimulate runs the base first, then picks
 * the range when auto range is on, then switches the interface to galvanostatic mode.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria.AutolabHardware;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Properties;
using DSFunctionHandlers = LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Parameters;

namespace LanvaVan.Renteria.Simulation
{
    class SimFHCCPotentiometricStrippingAnalysis : SimFHPotentiometricStrippingAnalysis
    {
        public SimFHCCPotentiometricStrippingAnalysis(DSFunctionHandlers.FHPotentiometricStrippingAnalysis fhPSA) : base(fhPSA) { }
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            base.Validate(simulatorData, fix);
            InstrumentSimulator instr = GetInstrumentSimulator(simulatorData);
            HEI hei = instr.Instrument.ElectrochemicalInterface;
            // Set to true when OperationMode is supported and holds any value other than Normal.
            // Interfaces without OperationMode never trigger the error.
            bool eCDIsNotActive = false; ;
            {
                if (instr.GetSetValue_Supported<OperationMode>(hei, "OperationMode"))
                {
                    eCDIsNotActive = !instr.GetSetValue_Check<OperationMode>(hei, "OperationMode", OperationMode.Mode_Normal);
                }
            }
            if (eCDIsNotActive)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.Check_EcdIsOnGalvanostatic, ExecCommand));
            }

            CurrentRange setPoint = instr.GetSetValue_Get<CurrentRange>(instr.Instrument.ElectrochemicalInterface, "CurrentRange").ValueT;
            double constantCurrent = ExecCommand.CommandParameters13["Constant current"].ValueAsDouble;

            // Automatic current ranging options are an error here, whatever the
            // AutoCurrentRangeOnOff setting.
            if (CheckIfAutomaticCurrentrangingInOptions())
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.Check_AcrNotAllowedInPsa, ExecCommand));
            }

            try
            {
                // Best range for the absolute constant current, so −1 mA and +1 mA need the same
                // range. A NotSupportedException, from this lookup or the check, turns into an
                // error with its message.
                CurrentRange maxRequired = CurrentRangeProperties.FindBestCurrentRange(hei.FindSignalModuleCurrentRangeProperties(), Math.Abs(constantCurrent));
                if ((ExecCommand as DSFunctionHandlers.FHCCPotentiometricStrippingAnalysis).AutoCurrentRangeOnOff == OnOff.Off)
                {
                    simulatorData.ResultInfoList.AddRange(CheckGalvanostaticCurrentRange
                        (instr.Instrument.ElectrochemicalInterface,
                        maxRequired,
                        setPoint,
                        "Check_CurrentRangeTooSmallToApplyCurrent_PSA",
                        "Check_CurrentRangeNotOptimal_PSA"));
                }
            }
            catch (NotSupportedException ex)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, ex.Message, ExecCommand));
            }
        }
        protected override void OnSimulate(SimulatedData simulatorData)
        {
            base.OnSimulate(simulatorData);
            InstrumentSimulator instr = GetInstrumentSimulator(simulatorData);
            HEI hei = instr.Instrument.ElectrochemicalInterface;

            var psa = ExecCommand as DSFunctionHandlers.FHCCPotentiometricStrippingAnalysis;

            // With auto range on, the best range is written into the simulated interface, so later
            // commands see it. The mode is set to galvanostatic in both cases.
            if ((ExecCommand as DSFunctionHandlers.FHCCPotentiometricStrippingAnalysis).AutoCurrentRangeOnOff == OnOff.On)
            {
                // Calculate the necessary current range for the constant current
                CurrentRange maxRequired = CurrentRangeProperties.FindBestCurrentRange(hei.FindSignalModuleCurrentRangeProperties(), Math.Abs(psa.ConstantCurrent));

                instr.GetSetValue_Get<CurrentRange>(hei, "CurrentRange").Value = maxRequired;
            }

            instr.GetSetValue_Set(hei, "Mode", Mode.Galvanostatic);
        }
    }
}
