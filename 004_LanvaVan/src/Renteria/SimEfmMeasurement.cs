/*
 * Validates an EFM measurement before simulation. It checks that the instrument has an FRA module
 * with recent enough firmware, that the electrochemical interface is set to potentiostatic mode,
 * and that the two frequency multipliers are usable. Each failed check adds an error ResultInfo,
 * and then the base validation runs.
 */
using LanvaVan.Renteria.Simulation;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Renteria
{
    public class SimEfmMeasurement : SimFIAMeasurement
    {
        public SimEfmMeasurement(EfmMeasurement command) : base(command) { }

        /// <summary>
        /// Casts the base command to EfmMeasurement to reach its multipliers.
        /// </summary>
        private EfmMeasurement Efm
        {
            get
            {
                return (EfmMeasurement)ExecCommand;
            }
        }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            InstrumentSimulator sim = (InstrumentSimulator)simulatorData["Instrument"];

            HIA hia = sim.Instrument.FindModuleWithRole<HIA>(ModuleRole.Fra);
            if (hia == null)
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringEfm_FRA32MRequired, Efm));
            else if (hia.IA?.Version != null && hia.IA.Version < new System.Version(1, 1, 6103, 15875))
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringEfm_FRA32MFirmwareVersion, Efm));

            if (!sim.GetSetValue_Check(sim.Instrument.ElectrochemicalInterface, "Mode", Mode.Potentiostatic))
            {
                string message = string.Format(Resource.Check_ModeNotSet, EcoConvert.ConvertToString(Mode.Potentiostatic));
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, message, ExecCommand));
            }

            // Multiplier2 must exceed twice Multiplier1. With 2 and 4, the 2·f1 harmonic falls on
            // f2 and f2 − 2·f1 is zero, so no HR3 line remains; 2 and 5 pass.
            if (Efm.Multiplier2 <= 2 * Efm.Multiplier1)
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringEfm_Multiplier2, Efm));

            // If Multiplier2 is a multiple of Multiplier1, intermodulation lines coincide with
            // pure harmonics. For example, with 2 and 6, f2 = 3·f1. A zero Multiplier1 is
            // reported with the same error.
            if (Efm.Multiplier1 == 0 || Efm.Multiplier2 % Efm.Multiplier1 == 0)
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resource.ValidationStringEfm_MultipliersMultiple, Efm));

            // Base checks run after the EFM checks, so their results follow these in
            // ResultInfoList.
            base.Validate(simulatorData, fix);
        }
    }
}
