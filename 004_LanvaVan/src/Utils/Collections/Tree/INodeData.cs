namespace LanvaVan.Utils.Collections.Tree
{
	///<summary>Defines a node.</summary>
	public interface INodeData
	{
		///<summary>El Text.</summary>
		string Text{ get; set;}
		///<summary>Additional information.</summary>
		object Tag{ get; set;}
	}
}
