namespace LanvaVan.Utils.Controls.ProcedureTreeview
{
	///<summary>Creates tree nodes for data sources.</summary>
	public interface ITreenodeFactory
	{
		///<summary>Creates a tree node for the given data source.</summary>
		EcoTreeNode CreateEcoTreeNode(object dataSource);
		///<summary>Creates a tree node for the given data source with the given display options.</summary>
		EcoTreeNode CreateEcoTreeNode(object dataSource, bool showParameters, bool showDisabledCommands, bool autoUpdateParameters);
		///<summary>Creates a tree node for the given data source with the given display options and factory for child nodes.</summary>
		EcoTreeNode CreateEcoTreeNode(object dataSource, bool showParameters, bool showDisabledCommands, bool autoUpdateParameters, ITreenodeFactory treenodeFactory);
	}
}
