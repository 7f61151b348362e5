/*
 * Parameter node whose value is a list of command parameters, shown as one child per element. When
 * the data source changes, children are created through CreateChildEcoTreeNode before the base
 * class runs. Before it changes, the old children are disposed and cleared.
 */
using System.Collections.Generic;
using LanvaVan.Utils.Controls.ProcedureTreeview;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureTreeviewExt
{
	public class ParameterCollectionTreeNode : ParameterTreeNode
	{
		public ParameterCollectionTreeNode(
			ICommandParameter parameter,
			bool autoUpdate,
			ITreenodeFactory treenodeFactory)
			: base(parameter, autoUpdate, treenodeFactory)
		{ }

		private IList<ICommandParameter> GetCommandParameterCollection()
		{
			ICommandParameter parameter = CommandParameter;
			if (parameter == null)
				return null;
			if (parameter.Parameter == null)
				return null;
			// Any missing link, or a value that is not an IList<ICommandParameter>, yields null,
			// and the node then gets no children.
			return parameter.Parameter.Value as IList<ICommandParameter>;
		}

		protected override void OnDataSourceChanged(object dataSource)
		{
			AddChildParameterNodes();
			base.OnDataSourceChanged(dataSource);
		}

		private void AddChildParameterNodes()
		{
			IList<ICommandParameter> commandParameterCollection = GetCommandParameterCollection();
			if (commandParameterCollection == null)
				return;

			EcoTreeNode childNode = null;
			// Each element is cast to CommandParameter, so list elements are expected to be of
			// that class.
			foreach (CommandParameter parameter in commandParameterCollection)
			{
				childNode = CreateChildEcoTreeNode(parameter, true, this.AutoUpdate);

				if (childNode != null)
					EcoTreeNodes.Add(childNode);
			}
		}

		protected override void OnDataSourceBeforeChange(object dataSource)
		{
			// Children are disposed here and removed from EcoTreeNodes.
			DisposeChildParameterNodes();
			base.OnDataSourceBeforeChange(dataSource);
		}

		private void DisposeChildParameterNodes()
		{
			foreach (EcoTreeNode childNode in EcoTreeNodes)
			{
				childNode.Dispose();
			}
			EcoTreeNodes.Clear();
		}

		protected override string GetNodeText()
		{
			// Without a parameter the label is an empty string rather than null.
			if (CommandParameter == null)
				return "";

			return CommandParameter.Text;
		}
	}
}
