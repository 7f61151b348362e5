/*
 * Validates an IrDropCorrection before a run by adding errors to the simulator's result list. One
 * error is added when the command's direct parent is an ExecCommandRepeat2. Another is added for
 * each of Potential and Current that no other parameter references.
 */
using System.Collections.Generic;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.Commands
{
    public class SimIrDropCorrection : SimulatorBase
    {
        #region Constructors

        public SimIrDropCorrection(IrDropCorrection command)
            : base(command) { }

        #endregion

        #region Overrides of Simulator

        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            var irdc = (IrDropCorrection)ExecCommand;

            // is it nested in Repeat2 ?
            if (irdc.Parent is ExecCommandRepeat2)
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                    Resources.MathParserResultOutsideRepeat, irdc));

            CheckLink(irdc.CommandParameters13["Potential"], simulatorData);
            CheckLink(irdc.CommandParameters13["Current"], simulatorData);

            base.Validate(simulatorData, fix);
        }

        #endregion

        #region Implementation

        void CheckLink(ICommandParameter cp, SimulatedData simulatorData)
        {
            // CommandModel lists, starting from this command, every command parameter that refers
            // to cp's underlying parameter.
            List<ICommandParameter> referencing = CommandModel.FindAllReferencingCommandParameters(ExecCommand, cp.Parameter);

            // An input counts as unlinked when nothing references it, or when the only reference
            // is cp itself. A single reference from any other parameter is enough to pass.
            if (referencing.Count == 0 || (referencing.Count == 1 && referencing[0].Equals(cp)))
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error,
                    string.Format(Resources.LinkParameter, cp.Name), ExecCommand));
            }
        }

        #endregion
    }
}
