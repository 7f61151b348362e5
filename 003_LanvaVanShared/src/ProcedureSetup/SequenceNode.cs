using System.Collections.Generic;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureSetup
{
    /// <summary>
    /// Node for a command sequence: after the parameter nodes of the command it lists the nodes of
    /// the sequence's commands, closed by a list-end node onto which commands can be dropped.
    /// </summary>
    internal class SequenceNode : ExecCommandNode
    {
        private readonly ListEndNode _listEndNode;

        public SequenceNode(IExecSequence sequence)
            : base(sequence)
        {
            _listEndNode = new ListEndNode(sequence);
            _listEndNode.Parent = this;
        }

        internal IExecSequence ExecSequence
        {
            get { return Item as IExecSequence; }
        }

        /// <summary>
        /// The command node lists the parameters only for sequences; the commands of the sequence
        /// and the list end follow them here.
        /// </summary>
        internal override List<ItemNodeBase> GetChildren(bool reload)
        {
            List<ItemNodeBase> children = base.GetChildren(reload);
            children.AddRange(GetCommandNodes(reload));
            children.Add(_listEndNode);
            return children;
        }
    }
}
