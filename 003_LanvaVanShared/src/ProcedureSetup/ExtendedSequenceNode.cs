namespace LanvaVan.Shared.ProcedureSetup
{
    using System.Collections.Generic;
    using System.Linq;
    using LanvaVan.Utils.Sequencer;

    /// <summary>
    /// Node around the sequence node to add more logic
    /// </summary>
    internal class ExtendedSequenceNode : SequenceNode
    {
        public ExtendedSequenceNode(ExtendedSequence extendedSequence)
            : base(extendedSequence)
        {
            this.BreakBefore = new List<IExecCommand>();
        }

        internal ExtendedSequence ExtendedSequence
        {
            get
            {
                return this.Item as ExtendedSequence;
            }
        }

        /// <summary>
        /// Performs memory analysis and returns true if the breaks changed
        /// </summary>
        public bool PerformMemoryAnalysis()
        {
            // The commands used are those that will run, without user prompts, in memory-processor
            // mode. The callback collects each command before which the timed sequence breaks.
            var breaks = new List<IExecCommand>();
            ExecCommandSequence.BuildTimedSequence(
                CommandModel.CollectCommands<IExecCommand>(this.ExtendedSequence, command => command.Type != EnumCommandType.UserPrompt && command.WillBeExecuted(), null).ToList(),
                command => breaks.Add(command),
                false,
                LanvaVan.Renteria.ProcessorType.Memory);
            // The comparison is by order and element, so the same breaks in the same order count
            // as unchanged.
            if (this.BreakBefore.SequenceEqual(breaks))
            {
                return false;
            }
            this.BreakBefore = breaks;
            return true;
        }

        /// <summary>
        /// Starts empty, so the first analysis reports a change only if it finds breaks.
        /// </summary>
        internal IEnumerable<IExecCommand> BreakBefore
        {
            get;
            private set;
        }

        /// <summary>
        /// Don't show summary text in treeview for whole procedure
        /// </summary>
        public override double GetTiming(bool includeChildren)
        {
            // Always 0, so the whole procedure gets no timing summary.
            return 0.0;
        }
    }
}
