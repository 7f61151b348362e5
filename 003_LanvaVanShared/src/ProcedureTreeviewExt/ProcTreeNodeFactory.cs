/*
 * Extends the base node factory with the option, repeat and extended-sequence node types, and
 * falls back to the base factory for anything else. The type checks run in order, so the first
 * match wins.
 */
using LanvaVan.Renteria.Options;
using LanvaVan.Utils.Controls.ProcedureTreeview;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureTreeviewExt
{
	public class ProcTreeNodeFactory : TreenodeFactory
	{
		public override EcoTreeNode CreateEcoTreeNode(
		  object dataSource,
		  bool showParameters,
		  bool showDisabledCommands,
		  bool autoUpdateParameters,
		  ITreenodeFactory treenodeFactory)
		{
			if (dataSource is ICommandParameter)
			{
				ICommandParameter iCommandParameter = dataSource as ICommandParameter;
				if (iCommandParameter.Parameter != null)
				{
					// An option value is shown from the HOption itself, not from the wrapping
					// parameter. A null Parameter or any other value type falls through to
					// ParameterEcoTreeNode.
					if (iCommandParameter.Parameter.Value is HOption)
					{
						return new OptionEcoTreeNode(
									iCommandParameter.Parameter.Value as HOption,
									autoUpdateParameters,
									treenodeFactory
									);
					}
					else if (iCommandParameter.Parameter.Value is CommandParameterCollection)
					{
						return new ParameterCollectionTreeNode(
									iCommandParameter,
									autoUpdateParameters,
									treenodeFactory
									);
					}
				}
				return new ParameterEcoTreeNode(
							dataSource as ICommandParameter,
							autoUpdateParameters,
							treenodeFactory
							);
			}
			else if (dataSource is ExecCommandRepeat2)
			{
				return new RepeatCommandTreenode(
							dataSource as ExecCommandRepeat2,
							showParameters,
							autoUpdateParameters,
							treenodeFactory
							);
			}
			else if (dataSource is ExtendedSequence)
			{
				return new ExtendedSequenceTreenode(
							dataSource as ExtendedSequence,
							showParameters,
							autoUpdateParameters,
							treenodeFactory
							);
			}

			// Only this fallback receives showDisabledCommands; the node types above do not get
			// it.
			return base.CreateEcoTreeNode(
						dataSource,
						showParameters,
						showDisabledCommands,
						autoUpdateParameters,
						treenodeFactory);
		}
	}
}
