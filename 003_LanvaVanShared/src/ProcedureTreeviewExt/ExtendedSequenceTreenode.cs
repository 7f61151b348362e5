/*
 * Sequence node that appends extra children after the base class has handled a new data source. It
 * adds an options subtree when the extended sequence has Options, and a plain node for its
 * Sampler. The sampler node gets false as its second argument, while the options node follows
 * AutoUpdate.
 */
using System.Windows.Forms;
using LanvaVan.Utils.Controls.ProcedureTreeview;

namespace LanvaVan.Shared.ProcedureTreeviewExt
{
	public class ExtendedSequenceTreenode : SequenceTreeNode
	{
		public ExtendedSequenceTreenode(ExtendedSequence extendedSequence, bool showParameters, bool autoUpdate, ITreenodeFactory treenodeFactory)
			: base(extendedSequence, showParameters, autoUpdate, treenodeFactory)
		{
		}

		protected override void OnDataSourceChanged(object dataSource)
		{
			base.OnDataSourceChanged(dataSource);

			ExtendedSequence extendedSequence = dataSource as ExtendedSequence;
			if (extendedSequence != null)
			{
				if (extendedSequence.Options != null)
					base.EcoTreeNodes.Add(new OptionEcoTreeNode(extendedSequence.Options, base.AutoUpdate, base.TreenodeFactory));
				if (extendedSequence.Sampler != null)
					base.EcoTreeNodes.Add(new EcoTreeNode(extendedSequence.Sampler, false, base.TreenodeFactory));
			}
		}
	}
}
