/*
 * Plain parameter node that clears its child nodes before the base class switches to a new
 * parameter, so no children of the old one remain.
 */
using LanvaVan.Utils.Controls.ProcedureTreeview;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureTreeviewExt
{
	public class ParameterEcoTreeNode : ParameterTreeNode
	{
		public ParameterEcoTreeNode(ICommandParameter parameter,
			bool autoUpdate,
			ITreenodeFactory treenodeFactory)
			: base(parameter, autoUpdate, treenodeFactory)
		{ }

		protected override void OnDataSourceBeforeChange(object dataSource)
		{
			EcoTreeNodes.Clear();
			base.OnDataSourceBeforeChange(dataSource);
		}
	}
}
