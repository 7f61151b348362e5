/*
 * During simulation, copies the command's ReferencePotential into the simulated instrument's
 * ElectrochemicalInterface value named "ReferencePotential". The base simulation step runs after
 * that. Validation adds nothing beyond the base class.
 */
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Properties;
using SetValue = LanvaVan.Renteria.Parameters.HSetpointParameter;
using LanvaVan.Renteria.PulseMeasurement;
using LanvaVan.Utils;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.Simulation
{
    public class SimFHSetReference : SimFHSimulatorBase
    {
        public SimFHSetReference(FHSetReference fhSetReference)
            : base(fhSetReference)
        {
        }

        /// <summary>
        /// Null when ExecCommand is not an FHSetReference.
        /// </summary>
        private FHSetReference FHSetReference
        {
            get
            {
                return ExecCommand as FHSetReference;
            }
        }


        protected override void OnSimulate(SimulatedData simulatorData)
        {
            InstrumentSimulator instrumentSimulator = GetInstrumentSimulator(simulatorData);

            Instrument instrument = instrumentSimulator.Instrument;

            // The typed double holder for the simulated electrochemical interface's
            // ReferencePotential is fetched and its ValueT is overwritten.
            var get = instrumentSimulator.GetSetValue_Get<double>(instrument.ElectrochemicalInterface, "ReferencePotential");
            get.ValueT = FHSetReference.ReferencePotential;

            // The reference potential is stored before the base simulation step runs.
            base.OnSimulate(simulatorData);
        }

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            base.Validate(simulatorData, fix);
        }
    }
}
