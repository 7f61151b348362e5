/*
 * Marks the end of a command list in the tree with a fixed "<..>" row that has no value or
 * tooltip. Its timing decides whether the end of a sequence counts as a time slot, based on the
 * last command in that sequence.
 */
using System.Linq;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria;
using LanvaVan.Renteria.FunctionHandlers;

namespace LanvaVan.Shared.ProcedureSetup
{
    /// <summary>
    /// Node marking the end of a list of commands
    /// </summary>
    internal class ListEndNode : ItemNodeBase
    {
        public ListEndNode(object list)
            : base(list)
        {
        }

        internal override string Text
        {
            get { return "<..>"; }
        }

        internal override bool ReadOnly
        {
            get { return false; }
        }

        internal override string BuildTextToolTip()
        {
            return string.Empty;
        }

        internal override object Value
        {
            get { return string.Empty; }
        }

        public override string ProfileItemID
        {
            // Every end node shares the same profile ID, "<..>".
            get { return Text; }
        }

        public override double GetTiming(bool includeChildren)
        {
            var sequence = Item as IExecSequence;
            if (sequence != null)
            {
                // ExecCommandRepeat2 sequences never add time at their end.
                if (sequence is ExecCommandRepeat2)
                {
                    return 0.0;
                }
                // Signal-set commands are skipped, so the decision rests on the last command of
                // any other kind.
                var lastCommand = CommandModel.CollectCommands<IExecCommand>(sequence, null, null)
                    .Where(command => !(command is SignalSetCommand))
                    .LastOrDefault();
                if (lastCommand != null)
                {
                    var hObject = lastCommand as HObjectBase;
                    var hold = lastCommand as FHHold;
                    // A last command that is an HObjectBase counts as 1.0, except FHHold, which
                    // counts only when it runs in sequence. Any other last command gives 0.0.
                    if (hObject != null && hold == null)
                    {
                        return 1.0;
                    }
                    if (hold != null && hold.RunsInSequence)
                    {
                        return 1.0;
                    }
                    return 0.0;
                }
            }
            // Non-sequence items and sequences with no qualifying command use the base timing.
            return base.GetTiming(includeChildren);
        }
    }
}
