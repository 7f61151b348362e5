using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Shared.Commands
{
    /// <summary>
    /// Impedance analyzer simulator simulator.
    /// </summary>
    public class ImpedanceAnalyzerSimulatorSimulator : SimulatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImpedanceAnalyzerSimulatorSimulator"/> class.
        /// </summary>
        /// <param name="command">The command.</param>
        public ImpedanceAnalyzerSimulatorSimulator(ImpedanceAnalyzerSimulatorCommand command)
            : base(command)
        { }

        private ImpedanceAnalyzerSimulatorCommand ImpedanceAnalyzerSimulatorCommand
        {
            // Typed view of the executing command; this simulator's Validate adds no results, so
            // every configuration of this command passes.
            get { return this.ExecCommand as ImpedanceAnalyzerSimulatorCommand; }
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <param name="simulatorData"></param>
        /// <param name="fix"></param>
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
        }
    }

}
