/*
 * Sequence node for a repeat command that adds one child per inner command, built through the
 * given factory with showDisabledCommands set to true.
 */
using LanvaVan.Utils.Controls.ProcedureTreeview;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureTreeviewExt
{
	public class RepeatCommandTreenode : SequenceTreeNode
	{
		public RepeatCommandTreenode(ExecCommandRepeat2 execCommandRepeat, bool showParameters, bool autoUpdate, ITreenodeFactory treenodeFactory)
			: base(execCommandRepeat, showParameters, autoUpdate, treenodeFactory)
		{
			foreach (IExecCommand execCommand in execCommandRepeat.Commands)
			{
				EcoTreeNodes.Add(treenodeFactory.CreateEcoTreeNode(execCommand, showParameters, true, autoUpdate, treenodeFactory));
			}
		}

		/// <summary>
		/// Casts ExecSequence back, giving null if the sequence is not a repeat command.
		/// </summary>
		public ExecCommandRepeat2 ExecCommandRepeat { get { return ExecSequence as ExecCommandRepeat2; } }
	}
}
