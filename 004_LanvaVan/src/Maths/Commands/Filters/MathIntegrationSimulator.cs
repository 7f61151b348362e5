/*
 * Validates a MathIntegration command for simulation. The constructor hands the command to
 * SimulatorBase. Validate then appends the link checks for the InputX and InputY parameters to the
 * shared ResultInfoList, passes the fix flag through, and runs the base validation last.
 */
using System.Collections.Generic;
using LanvaVan.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Maths.Commands.Filters
{
    /// <summary>
    /// MathIntegration simulator.
    /// </summary>
    public class MathIntegrationSimulator : SimulatorBase
    {
        public MathIntegrationSimulator(MathIntegration cmd)
            : base(cmd)
        {
        }
        /// <summary>
        /// Validate the commain instance and set its GeneratedList.
        /// </summary>
        /// <param name="simulatorData">Simulation data.</param>
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            // These lookups use the same name strings that MathIntegration registers in its
            // constructor, so the two sets of names must stay in step.
            simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked(ExecCommand.CommandParameters13[MathIntegration.ParameterNames.InputX], Resource.ValidationStringInputXNotLinked, fix));
            simulatorData.ResultInfoList.AddRange(ValidateCommandParameterIsLinked(ExecCommand.CommandParameters13[MathIntegration.ParameterNames.InputY], Resource.ValidationStringInputYNotLinked, fix));
            base.Validate(simulatorData, fix);
        }
    }
}
