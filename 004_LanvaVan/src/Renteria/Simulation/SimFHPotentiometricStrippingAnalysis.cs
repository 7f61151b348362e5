/*
 * Checks and simulates a potentiometric stripping analysis. Validate warns when the cell is off
 * and requires potentiostatic mode. It builds a voltage range from the potential calculation
 * property and checks both the setpoint and the potential limit against that range. It then runs
 * the base checks last. OnSimulate switches the cell off, except in the constant-current subclass.
 * It stores the potential limit as the applied DAC value before running the base simulation.
 * GetInstrumentMemoryUsage sizes the AdcSampleCount buffer.
 */
using System;
using System.Linq;
using LanvaVan.Renteria.AutolabHardware;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using DSFunctionHandlers = LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Properties;
using LanvaVan.Maths.Generators;

namespace LanvaVan.Renteria.Simulation
{
    class SimFHPotentiometricStrippingAnalysis : SimFHSimulatorBase
    {
        public SimFHPotentiometricStrippingAnalysis(DSFunctionHandlers.FHPotentiometricStrippingAnalysis fhPSA) : base(fhPSA) { }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            InstrumentSimulator instr = GetInstrumentSimulator(simulatorData);
            HEI hei = instr.Instrument.ElectrochemicalInterface;
            // This is the only check that tests ResultInfoList for null.
            if (instr.GetSetValue_Check<OnOff>(hei, "Cell", OnOff.Off) && simulatorData.ResultInfoList != null)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resource.Check_CellIsOff, ExecCommand));
            }
            if (!instr.GetSetValue_Check<Mode>(hei, "Mode", Mode.Potentiostatic))
            {
                string message = string.Format(Resource.Check_ModeNotSet, EcoConvert.ConvertToString(Mode.Potentiostatic));
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, ExecCommand));
            }
            // Simulator for the interface setpoint, read below to compare against the measurable
            // range.
            SetpointCalculator setpointSim = instr.GetSetpointSimulator(hei, FHPotentiometricStrippingAnalysis);

            // check if setpoint is within reachable range with the given standard
            HCalcProperty potentialDivProperty = instr.Instrument.Signals.CalcProperties.FindPropertyByRole("EI_0.CalcPotentialDivX");

            /*To comply with the backward compatibility, CalcPotentialDivX might not exist in the module-base. */
            if (potentialDivProperty == null)
            {
                // Falls back to the plain potential property when the divided one is not in the
                // module base.
                potentialDivProperty = instr.Instrument.Signals.CalcProperties.FindPropertyByRole("EI_0.CalcPotential");
            }

            // The range ends come from converting the smallest and largest raw 16-bit samples at
            // Gain_10. Max and Min are used because the conversion may put them in either order.
            double minPotentialValue = potentialDivProperty.CalculateValueFromRawProperty(new Adc164RawSample(ADCGain.Gain_10, UInt16.MinValue));
            double maxPotentialValue = potentialDivProperty.CalculateValueFromRawProperty(new Adc164RawSample(ADCGain.Gain_10, UInt16.MaxValue));

            double maxVoltageRange = Math.Max(minPotentialValue, maxPotentialValue);
            double minVoltageRange = Math.Min(minPotentialValue, maxPotentialValue);

            // A setpoint outside the range is only a warning. The message shows the upper bound
            // formatted with two decimals.
            if (setpointSim.Setpoint > maxVoltageRange || setpointSim.Setpoint < minVoltageRange)
            {
                string message = string.Format(Resource.Check_SetPointValue_PSA, maxVoltageRange.ToString("N2"));
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, message, ExecCommand));
            }

            var descriptor = ExecCommand as DSFunctionHandlers.FHPotentiometricStrippingAnalysis;
            // A potential limit outside the same range is an error, unlike the setpoint.
            if (descriptor.PotentialLimit > maxVoltageRange || descriptor.PotentialLimit < minVoltageRange)
            {
                string message = string.Format(Resource.Check_PotentialLimit_PSA, descriptor.PotentialLimit, maxVoltageRange.ToString("N2"));
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, ExecCommand));
            }

            base.Validate(simulatorData, fix);
        }

        private DSFunctionHandlers.FHPotentiometricStrippingAnalysis FHPotentiometricStrippingAnalysis { get { return ExecCommand as DSFunctionHandlers.FHPotentiometricStrippingAnalysis; } }

        protected override void OnSimulate(SimulatedData simulatorData)
        {
            // The constant-current subclass keeps the cell as set, because its own OnSimulate
            // calls this one first.
            if (!(this is SimFHCCPotentiometricStrippingAnalysis))
            {
                var instrumentSimulator = SimFHSimulatorBase.GetInstrumentSimulator(simulatorData);
                var hei = instrumentSimulator.Instrument.ElectrochemicalInterface;
                instrumentSimulator.GetSetValue_Set(hei, "Cell", OnOff.Off);
            }


            if (FHPotentiometricStrippingAnalysis != null)
            {
                // Add the value with which to apply the DAC
                simulatorData[AppliedDcValue] = FHPotentiometricStrippingAnalysis.PotentialLimit;
            }

            base.OnSimulate(simulatorData);
        }

        public override int GetInstrumentMemoryUsage(ProcessorType processor = ProcessorType.USB_IF030)
        {
            int size = 0;

            // Any missing link gives 0: a command of the wrong type, a parameter that is not a
            // CommandHParameter, or a buffer that is not an HLongBufferParameter. Otherwise the
            // size is the element count times the element size, for example 1000 × 4 = 4000.
            HLongBufferParameter adcSampleCounts = (FHPotentiometricStrippingAnalysis?.CommandParameters13["AdcSampleCount"] as CommandHParameter)?.HParameter as HLongBufferParameter;
            if (adcSampleCounts != null)
            {
                size += adcSampleCounts.SizeRequired * adcSampleCounts.SizeOfElement;
            }

            return size;
        }
    }
}
