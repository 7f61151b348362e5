/*
 * Builds a tree node for a command, labelled with its mnemonic. It holds one child node per
 * subcommand, built the same way recursively, followed by one node per response parameter.
 */
using System.Windows.Forms;

using LanvaVan.Utils;

namespace LanvaVan.Scpi.ScpiViews
{
	/// <summary>
	/// ScpiCommandTreeView visualizes an ScpiCommand Structure.
	/// </summary>
	public class ScpiCommandTreeNode:ScpiNode
	{
		private ScpiCommand _scpiCommand;
		
		public ScpiCommandTreeNode(ScpiCommand sc):base()
		{	
			ScpiCommand = sc;			
		}		
		public override object DataSource
		{
			get
			{
				return ScpiCommand;
			}
		}
		public ScpiCommand ScpiCommand
		{
			get
			{
				return _scpiCommand;
			}
			set
			{
				_scpiCommand = value;
				this.Text = _scpiCommand.Mnemonic;
				// Nodes is not cleared first, so assigning another command adds to the existing
				// children.
				foreach(ScpiCommand sc in _scpiCommand.ScpiCommands)
				{	
					Nodes.Add(new ScpiCommandTreeNode(sc));
				}
				foreach(ScpiParameter scpiResponseParameter in _scpiCommand.ResponseParameters)
				{
					Nodes.Add(new ScpiParameterNode(scpiResponseParameter));
				}
			}
		}
	}
}
