namespace LanvaVan.Utils.Controls.ProcedureTreeview
{
	///<summary>A node of a tree view that shows a text and can be highlighted.</summary>
	public interface IEcoTreeNode
	{
		///<summary>Gets or sets whether the node is shown highlighted (e.g. while its command runs).</summary>
		bool HighLight { get; set; }
		///<summary>Gets or sets the text of the node.</summary>
		string Text { get; set; }
	}
}
