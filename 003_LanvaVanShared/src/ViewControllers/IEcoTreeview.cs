using LanvaVan.Utils.Controls.ProcedureTreeview;

namespace LanvaVan.Shared.ViewControllers
{
	/// <summary>
	/// The procedure tree as the realtime behaviors see it: the node showing a command.
	/// </summary>
	public interface IEcoTreeview
	{
		/// <summary>
		/// The node bound to <paramref name="dataSource"/> (a command of the procedure).
		/// </summary>
		IEcoTreeNode FindTreeNode(object dataSource);
	}
}
