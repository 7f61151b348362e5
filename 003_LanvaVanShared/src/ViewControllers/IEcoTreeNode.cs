namespace LanvaVan.Shared.ViewControllers
{
	/// <summary>
	/// A node of the procedure tree: its text and whether it is highlighted (the running command).
	/// </summary>
	public interface IEcoTreeNode
	{
		bool HighLight { get; set; }

		string Text { get; set; }
	}
}
