using LanvaVan.Shared.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;

namespace LanvaVan.Shared
{
    /// <summary>
    /// Simulator for the indexer command.
    /// </summary>
    public class SimIndexerCommand : SimulatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimIndexerCommand"/> class.
        /// </summary>
        /// <param name="sb">The sb.</param>
        public SimIndexerCommand(IndexerCommand sb) : base(sb) { }

        /// <summary>
        /// Gets the indexer command.
        /// </summary>
        /// <value>The indexer command.</value>
        private IndexerCommand IndexerCommand
        {
            get { return ExecCommand as IndexerCommand; }
        }

        /// <summary>
        /// Validates the specified command.
        /// </summary>
        /// <param name="simulatorData">The simulator data.</param>
        /// <param name="fix">If true, the route is automatically changed to the first possible route.</param>
        public override void Validate(SimulatedData simulatorData, bool fix)
        {
            // A missing parent or parameter collection is an error because OnStart writes the
            // index into the parent's parameters.
            if (IndexerCommand.Parent == null || IndexerCommand.Parent.CommandParameters13 == null)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Error, Resources.IndexerInvalidParent, IndexerCommand));
            }
            else if (IndexerCommand.Parent is ExecCommandRepeat2)
            {
                simulatorData.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, Resources.IndexerResultOutsideRepeat, IndexerCommand));
            }

            base.Validate(simulatorData, fix);
        }
    }
}
