/*
 * Builds the tree for an option. OptionEcoTreeNode shows an option's command parameters, followed
 * by two OptionListEcoTreeNode children for its OnAction and OnNoAction collections. Each list
 * node in turn holds one OptionEcoTreeNode per option, so nested options recurse into a tree as
 * deep as the data. List nodes stay current by listening to their collection: a clear empties the
 * children, and any insert or remove rebuilds them all from DataSource.
 */
using LanvaVan.Renteria.Options;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Controls.ProcedureTreeview;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureTreeviewExt
{
	public class OptionEcoTreeNode : EcoTreeNode
	{
		public OptionEcoTreeNode(HOption option, bool autoUpdate, ITreenodeFactory treenodeFactory)
			: base(option, autoUpdate, treenodeFactory)
		{
			EcoTreeNode childNode = null;
			foreach (CommandParameter parameter in option.CommandParameters13)
			{
				// The factory may return null for a parameter; such parameters are skipped rather
				// than shown as empty nodes.
				childNode = treenodeFactory.CreateEcoTreeNode(parameter, true, true, autoUpdate, treenodeFactory);
				if(childNode != null)
					EcoTreeNodes.Add(childNode);
			}

			EcoTreeNode onActionTree = new OptionListEcoTreeNode(option.OnAction, autoUpdate, treenodeFactory);
			onActionTree.Text = "On action";
			EcoTreeNodes.Add(onActionTree);

			EcoTreeNode noActionTree = new OptionListEcoTreeNode(option.OnNoAction, autoUpdate, treenodeFactory);
			noActionTree.Text = "No action";
			EcoTreeNodes.Add(noActionTree);
		}
	}

	public class OptionListEcoTreeNode : EcoTreeNode
	{
		public OptionListEcoTreeNode(HOptionCollection options, bool autoUpdate, ITreenodeFactory treenodeFactory)
			: base(options, autoUpdate, treenodeFactory)
		{
		}
		protected override void OnSubscribeToDataSourceEvents(object dataSource)
		{
			HOptionCollection options = dataSource as HOptionCollection;
			if (options != null)
			{
				options.Cleared += new CollectionChangeEventhandler(options_Cleared);
				options.InsertComplete += new CollectionChangeEventhandler(options_InsertOrRemoveComplete);
				options.RemoveComplete += new CollectionChangeEventhandler(options_InsertOrRemoveComplete);
			}
			base.OnSubscribeToDataSourceEvents(dataSource);
		}

		protected override void OnUnsubscribeToDataSourceEvents(object dataSource)
		{
			HOptionCollection options = dataSource as HOptionCollection;
			if (options != null)
			{
				// Removing a newly created delegate works because delegates compare equal when
				// their target and method match.
				options.Cleared -= new CollectionChangeEventhandler(options_Cleared);
				options.InsertComplete -= new CollectionChangeEventhandler(options_InsertOrRemoveComplete);
				options.RemoveComplete -= new CollectionChangeEventhandler(options_InsertOrRemoveComplete);
			}
			base.OnUnsubscribeToDataSourceEvents(dataSource);
		}

		protected override void OnDataSourceBeforeChange(object dataSource)
		{
			// Children are dropped before the base class switches source. OnDataSourceChanged then
			// fills them from the new collection before calling the base.
			EcoTreeNodes.Clear();
			base.OnDataSourceBeforeChange(dataSource);
		}
		protected override void OnDataSourceChanged(object dataSource)
		{
			RebuildChildren(dataSource);
			base.OnDataSourceChanged(dataSource);
		}

		private void RebuildChildren(object dataSource)
		{
			EcoTreeNodes.Clear();

			HOptionCollection options = dataSource as HOptionCollection;
			if (options != null)
			{
				foreach (HOption option in options)
				{
					EcoTreeNodes.Add(new OptionEcoTreeNode(option, base.AutoUpdate, base.TreenodeFactory));
				}
			}
		}
		
		private void options_Cleared(object sender, CollectionEventArgs e)
		{
			EcoTreeNodes.Clear();
		}

		private void options_InsertOrRemoveComplete(object sender, CollectionEventArgs e)
		{
			// Insert and remove rebuild the whole child list rather than patching one entry, so
			// child order always follows the collection.
			RebuildChildren(DataSource);
		}
	}
}
