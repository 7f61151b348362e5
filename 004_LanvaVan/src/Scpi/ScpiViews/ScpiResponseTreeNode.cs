/*
 * Builds a node for a command that shows only its query subcommands and its response parameters,
 * for viewing results.
 */
using System.Windows.Forms;

using LanvaVan.Utils;

namespace LanvaVan.Scpi.ScpiViews
{
	public class ScpiResponseTreeNode:ScpiNode
	{
		private ScpiCommand _scpiCommand;
		
		public ScpiResponseTreeNode(ScpiCommand sc):base()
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
				foreach(ScpiCommand sc in _scpiCommand.ScpiCommands)
				{	
					if(sc.IsQuery)
					{
						// Only this level is filtered; each query child becomes a
						// ScpiCommandTreeNode, which lists all of its own subcommands.
						Nodes.Add(new ScpiCommandTreeNode(sc));
					}
				}
				foreach(ScpiParameter scpiResponseParameter in _scpiCommand.ResponseParameters)
				{
					Nodes.Add(new ScpiParameterNode(scpiResponseParameter));
				}
			}
		}	
	}
}
