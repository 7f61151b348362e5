/*
 * Shows a command as a tree node whose children mirror its subcommands, rebuilt whenever the
 * subcommand collection reports an insert, remove or clear. With AddChildren true, every child is
 * built the same way, so the whole subtree appears and stays live. With false, the node has no
 * children, though it still listens to the collection.
 */
using System;
using System.Windows.Forms;

using LanvaVan.Utils.Collections;

namespace LanvaVan.Scpi.ScpiViews
{
	public class ScpiTreeNode : ScpiNode
	{
		public ScpiTreeNode(ScpiCommand sc,bool addChildren) : base()
		{
			// AddChildren is set first: its rebuild finds no command yet and only clears, so the
			// ScpiCommand setter then builds the children once with the right flag.
			AddChildren = addChildren;
			ScpiCommand = sc;
		}
        public override object DataSource
        {
            get
            {
                return ScpiCommand;
            }
        }
		private ScpiCommand _scpicommand;
		private bool _addChildren;
		
		public ScpiCommand ScpiCommand
		{
			get
			{
				return _scpicommand;
			}
			set
			{
				_scpicommand = value;
				Text = _scpicommand.Mnemonic;
				_scpicommand.ScpiCommands.InsertComplete+=new CollectionChangeEventhandler(ScpiCommands_InsertComplete);
				_scpicommand.ScpiCommands.RemoveComplete+=new CollectionChangeEventhandler(ScpiCommands_RemoveComplete);
				_scpicommand.ScpiCommands.Cleared+=new CollectionChangeEventhandler(ScpiCommands_Cleared);
				ManageChildNodes();
			}
		}
		
		public bool AddChildren
		{
			get
			{
				return _addChildren;
			}
			set
			{
				_addChildren = value;
				ManageChildNodes();
			}
		}
		private void ManageChildNodes()
		{
			// Rebuilds from empty on every call, so the expansion state of the old child nodes is
			// lost.
			Nodes.Clear();
			if( _scpicommand == null )
			{
				return ;
			}
			if(!AddChildren)
			{
				return;
			}
            foreach( ScpiCommand sc in _scpicommand.ScpiCommands )
            {					
                Nodes.Add( new ScpiTreeNode(sc,true));
            }
		}

		private void ScpiCommands_InsertComplete(object sender, CollectionEventArgs e)
		{
			Console.WriteLine( "ScpiCommands_InsertComplete" );
			ManageChildNodes();
		}

		private void ScpiCommands_RemoveComplete(object sender, CollectionEventArgs e)
		{			
			Console.WriteLine("ScpiCommands_RemoveComplete");
			ManageChildNodes();
			// Only removal refreshes the view; a node that is not in a TreeView skips the refresh.
			if( TreeView != null )
			{
				TreeView.Refresh();
			}
		}

		private void ScpiCommands_Cleared(object sender, CollectionEventArgs e)
		{
			Console.WriteLine("ScpiCommands_Cleared");
			ManageChildNodes();
		}
	}
}
