/*
 * Checks a DAC voltage command against the DAC's SetVoltage limits. With fix set, the voltage is
 * first corrected with FixValue using precision 3. A supported value is written back to the
 * command. An unsupported one adds an error naming the command text and the value. The base checks
 * then run.
 */
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.Simulation
{
    internal class SimFHSetDac : SimFHSimulatorBase
    {
        #region Constructors

        /// <summary>
        /// The default class constructor.
        /// </summary>
        /// <param name="fh">Function handler to simulate by this object</param>
        public SimFHSetDac(FHSetVoltageDac164 fh)
            : base(fh)
        {
			
        }
		
        #endregion

        private FHSetVoltageDac164 FHSetVoltageDac164 { get { return ExecCommand as FHSetVoltageDac164; } }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            InstrumentSimulator instr = SimFHSimulatorBase.GetInstrumentSimulator(simulatorData);

            // Check setvalue range of the older Dac 
            HDac164 dac = instr.Instrument.FindDac164();
            double voltage = FHSetVoltageDac164.Voltage;

            // Limits come from the DAC's SetVoltage value through IValueLimitsSupport.
            ValueLimits<double> rangeLimits = ((IValueLimitsSupport)(instr.GetSetValue_Get(dac, "SetVoltage") as GetSetValueDac)).GetValueLimits() as ValueLimits<double>;

            // The fix runs before the check, so the fixed value is the one tested and written
            // back.
            if (fix)
            {
                // Fix the value to conform to the Precision
                voltage = ValueLimits<double>.FixValue(rangeLimits, voltage, 3);
            }

            // Writing back also runs when fix is off, which stores the unchanged value.
            if (rangeLimits.SupportsValue(voltage))
            {
                FHSetVoltageDac164.Voltage = voltage;
            }
            else
            {
                string valueString = voltage.ToString();

                string errorMessage = string.Format(Resource.ValidationStringGeneral_ValueNotSupported, FHSetVoltageDac164.Text, valueString);
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, errorMessage, FHSetVoltageDac164));
            }

            // Do all default validations
            base.Validate(simulatorData, fix);
        }
    }
}
