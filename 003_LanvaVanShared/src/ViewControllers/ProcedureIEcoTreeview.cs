using LanvaVan.Utils.Controls.ProcedureTreeview;

namespace LanvaVan.Shared.ViewControllers
{
	/// <summary>
	/// Eine IEcoTreeview-Implementierung über dem <see cref="ProcedureTreeview"/>.
	/// </summary>
	public class ProcedureIEcoTreeview : ProcedureTreeview, IEcoTreeview
	{
        /// <summary>
        /// Always returns a wrapper, even when no node matches; its members then act as for a null
        /// node.
        /// </summary>
        public IEcoTreeNode FindTreeNode(object dataSource)
		{
			return new EcoTreeNodeController(base.FindTreeNode(dataSource));
		}

	}
}
