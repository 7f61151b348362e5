/*
 * Shows a script's commands as one level of ScpiTreeNode children that stays in step with the
 * script's command collection. Setting the script subscribes to the collection's insert, remove
 * and clear events. Each of those events rebuilds every child from scratch and refreshes the
 * hosting TreeView.
 */
using LanvaVan.Utils.Collections;
using System.Windows.Forms;

namespace LanvaVan.Scpi.ScpiViews
{
	/// <summary>
	/// Creates a TreeNode with TreeNodes depending on the ScpiScriptCommand.ScpiCommands 
	/// </summary>
	public class ScpiScriptTreeNode:ScpiNode
	{
		private ScpiScriptCommand _scpiScriptCommand;

		public ScpiScriptTreeNode( ScpiScriptCommand scpiScriptCommand ) : base()
		{
			ScpiScriptCommand = scpiScriptCommand;
		}

		public override object DataSource
		{
			get
			{
				return ScpiScriptCommand;
			}
		}

		public ScpiScriptCommand ScpiScriptCommand
		{
			get
			{
				return _scpiScriptCommand;
			}
			set
			{
				_scpiScriptCommand = value;
				Text = _scpiScriptCommand.Mnemonic;
				_scpiScriptCommand.ScpiCommands.InsertComplete+=new CollectionChangeEventhandler(ScpiCommands_ManageChildNodes);
				_scpiScriptCommand.ScpiCommands.RemoveComplete+=new CollectionChangeEventhandler(ScpiCommands_ManageChildNodes);
				_scpiScriptCommand.ScpiCommands.Cleared+=new CollectionChangeEventhandler(ScpiCommands_ManageChildNodes);
				ManageChildNodes();			
			}
		}
        

		private void ManageChildNodes()
		{
			Nodes.Clear();
			if(_scpiScriptCommand == null)
            {
                return;
            }

			foreach( ScpiCommand scpiCommand in _scpiScriptCommand.ScpiCommands )
			{                        
				// Passing false for addChildren keeps each child a single node with no subcommand
				// nodes beneath it.
				ScpiTreeNode nd = new ScpiTreeNode( scpiCommand, false );                
			    Nodes.Add( nd as TreeNode);
			}
			// New nodes start collapsed, so each rebuild expands the subtree again.
			ExpandAll();
		}

		private void ScpiCommands_ManageChildNodes( object sender, CollectionEventArgs e )
		{
			ManageChildNodes();
			// Refreshes only once the node has been added to a TreeView.
			if( TreeView != null )
			{
				TreeView.Refresh();
			}
		}
    }
}
