using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Collections.Images;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Datastore;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;

using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Levels;
using LanvaVan.Maths.Commands.Filters;

namespace LanvaVan.Shared.DataPresentation
{
	/// <summary>
	/// TreeView which displays the nodes of a imbedded structure
	/// </summary>
	public class CommandDataTreeView : TreeView
	{
		#region Member variables

		private readonly IContainer components ;

		/// <summary>
		/// Maps each root CommandData to the node built for it. Only roots that produced a node are
		/// stored, so removing a filtered-out root finds nothing and returns early.
		/// </summary>
		private readonly Hashtable _commandDataHashTable ;

		#endregion Member variables

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandDataTreeView"/> class.
		/// </summary>
		public CommandDataTreeView( )
		{
			// InitializeComponent is empty, so components is never assigned and the null check in
			// Dispose always skips it.
			InitializeComponent();
			_commandDataHashTable = new Hashtable() ;

			// The collection and its three handlers must be set up before any item is added; roots
			// added before subscription would never get a node or a hash entry.
			CommandDataCollection   = new GenericCollectionWithEvents<CommandData>() ;
			CommandDataCollection.InsertComplete += new GenericCollectionChangeEventhandler<CommandData>( _commandData_InsertComplete );
			CommandDataCollection.RemoveComplete += new GenericCollectionChangeEventhandler<CommandData>( _commandData_RemoveComplete );
			CommandDataCollection.Cleared        += new GenericCollectionChangeEventhandler<CommandData>( _commandData_Cleared );
			// The control repaints on every resize, so the owner-drawn backgrounds in OnDrawNode
			// stay in step with the control's width.
			this.SetStyle( ControlStyles.ResizeRedraw, true ) ;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose() ;
			}
			base.Dispose( disposing ) ;
		}

		private void InitializeComponent()
		{
		}

		#endregion Constructors

		#region Events

		/// <summary>
		/// This event is raised, when an item in the tree is selected
		/// </summary>
		public event EventHandler	CommandDataSelected;

		/// <summary>
		/// This event is raised, when a parameter in the tree is selected
		/// </summary>
		public event EventHandler	CommandParameterDataSelected;

		/// <summary>
		/// This event is raised, when a new item was inserted and added to the tree
		/// </summary>
		public event EventHandler<CommandDataEventArgs> CommandDataInserted;

		/// <summary>
		/// This event is raised, when a new item was inserted and removed from the tree
		/// </summary>
		public event EventHandler<CommandDataEventArgs> CommandDataRemoved;

		#endregion Events

		#region Properties

		/// <summary>
		/// Gets all root nodes
		/// </summary>
		public GenericCollectionWithEvents<CommandData> CommandDataCollection { get ; }

		/// <summary>
		/// select the command data within the tree
		/// </summary>
		public CommandData SelectedCommandData
		{
			get
			{
				// get the data tree node
				DataTreeNode dataTreeNode = SelectedNode as DataTreeNode ;
				// Returns null when nothing is selected or when the selection is a parameter node.
				return dataTreeNode == null ? null : dataTreeNode.CommandData ;
			}
			set
			{
				// try to find the node
				DataTreeNode dataTreeNode = FindDataTreeNode( value, Nodes ) ;
				// Setting a value that has no node, including null, does nothing and raises no
				// event.
				if ( dataTreeNode != null )
				{
					// bring into view
					dataTreeNode.EnsureVisible() ;

					// select
					SelectedNode = dataTreeNode ;

					// raise event
					OnCommandDataSelected( EventArgs.Empty ) ;
				}
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Returns null for commands that must not be shown; callers skip a null result, and the
		/// whole subtree under that command is left out with it.
		/// </summary>
		DataTreeNode BuildDataTreeNode( CommandData data )
		{
			// skip math parsers which are not editable
			if ( data.Command is MathParser && ! ( data.Command is IEditable ) )
				return null;

			// allow only the root level container to be added
			if ( data.Command is LevelsContainer )
			{
				// The 'is' test above guarantees the cast succeeds, so the null check here never
				// fires.
				LevelsContainer container = data.Command as LevelsContainer;
				if ( container != null && !container.IsRootLevel )
					return null;
			}

			// Devices such as ST30 which control hardware (chains), as
			// well as as performing processing, have a hidden MathParser type command.
			// This needs to be skipped, since we don't want (naive) users to see this...
			if ( data.Command.ViewDataID!=null && data.Command.ViewDataID.Equals("HiddenMathParser") )
				return null;

			// get the settings
			bool collapseChildren = false ;
			// Settings are read only for ExecCommandBase; any other command keeps collapseChildren
			// false and so is expanded.
			ExecCommandBase execCommand = data.Command as ExecCommandBase ;
			if ( execCommand != null )
			{
				GeneralSettingsTable generalSettingsTable = execCommand.GeneralSettingsTable ;
				if ( generalSettingsTable != null )
				{
					TreeViewSettingsTable treeViewSettingsTable = generalSettingsTable.TreeViewSettingsTable as TreeViewSettingsTable ;
					if ( treeViewSettingsTable != null )
					{
						collapseChildren = treeViewSettingsTable.CollapseChildren ;
					}
				}
			}

			// build the node itself
			DataTreeNode treeNode = null ;

			// The image indexes point into the EcoImagelist 16x16 list that DataPresentation
			// assigns to this tree.
			int nodeImageIndex = (int)EcoImagelist.Image16x16Name.Measurement;

			// A command with both an X and a Y input signal, except MathShrink, gets the
			// data-array node and always starts collapsed, whatever the settings say.
			if( data.Command != null
				&& ! ( data.Command is MathShrink )
				&& data.Command.CommandParameters13 != null
				&& data.Command.CommandParameters13.FindSignal("X","InputX")!=null
				&& data.Command.CommandParameters13.FindSignal("Y","InputY")!=null
				)
			{
				nodeImageIndex = (int)EcoImagelist.Image16x16Name.Blank;
				treeNode = new DataArraySupportDataTreenode(data);
				treeNode.Collapse();
			}
			else
			{
				treeNode = new DataTreeNode(data);
				if (collapseChildren)
				{
					treeNode.Collapse();
				}
				else
				{
					treeNode.Expand();
				}
			}

			treeNode.ImageIndex = treeNode.SelectedImageIndex = nodeImageIndex;

			// attach collection change events
			data.CommandDataCollection.InsertComplete += CommandDataCollection_InsertComplete ;
			data.CommandDataCollection.RemoveComplete += CommandDataCollection_RemoveComplete ;

			// add all child nodes maximum nest all the ExecCommands
			foreach ( CommandData child in data.CommandDataCollection )
			{
				// get the command
				IExecCommand childExecCommand = child.Command as IExecCommand ;

				// Children whose command reports WillBeExecuted() as false are left out here. An
				// insert event later adds them without that check.
				if ( childExecCommand == null || childExecCommand.WillBeExecuted() )
				{
					// create node
					DataTreeNode childDataTreeNode = BuildDataTreeNode( child ) ;
					if ( childDataTreeNode != null )
					{
						// add to node
						treeNode.Nodes.Add( childDataTreeNode ) ;
					}
				}
			}

			// attach collection change events
			data.ParameterDataCollection.InsertComplete += ParameterDataCollection_InsertComplete ;
			data.ParameterDataCollection.RemoveComplete += ParameterDataCollection_RemoveComplete ;

			// add all child parameters only maximum one level
			foreach ( CommandParameterData commandParameter in data.ParameterDataCollection )
			{
				// create node
				ParameterDataTreeNode parameterDataTreeNode = new ParameterDataTreeNode( commandParameter ) ;
				// Input wins when both flags are set. A parameter with neither flag keeps the
				// default image index.
				if ( ( commandParameter.Parameter.ParameterType & ParameterType.Input ) == ParameterType.Input )
				{
					parameterDataTreeNode.ImageIndex = parameterDataTreeNode.SelectedImageIndex = (int)EcoImagelist.Image16x16Name.Signal;
				}
				else if ( (commandParameter.Parameter.ParameterType & ParameterType.Result) == ParameterType.Result )
				{
					parameterDataTreeNode.ImageIndex = parameterDataTreeNode.SelectedImageIndex = (int)EcoImagelist.Image16x16Name.Blank;
				}

				// add to node
				treeNode.Nodes.Add( parameterDataTreeNode ) ;
			}

			// return the built node
			return treeNode ;
		}

		/// <summary>
		/// Depth-first search matching by reference. Parameter nodes and their subtrees are not
		/// searched. Returns null when nothing is found.
		/// </summary>
		DataTreeNode FindDataTreeNode( CommandData data, TreeNodeCollection nodes )
		{
			foreach ( TreeNode node in nodes )
			{
				// try to cast the node to a DataTreeNode
				if ( node is DataTreeNode )
				{
					// is that the node?
					if ( ((DataTreeNode)node).CommandData == data )
						return node as DataTreeNode ;

					// get subnodes
					DataTreeNode result = FindDataTreeNode( data, node.Nodes ) ;
					if ( result != null )
						return result ;
				}
			}
			return null ;
		}

		/// <summary>
		/// Detaches the collection change handlers from the data and all of its children.
		/// </summary>
		private void DetachCommandData( CommandData data )
		{
			data.CommandDataCollection.InsertComplete -= CommandDataCollection_InsertComplete ;
			data.CommandDataCollection.RemoveComplete -= CommandDataCollection_RemoveComplete ;
			data.ParameterDataCollection.InsertComplete -= ParameterDataCollection_InsertComplete ;
			data.ParameterDataCollection.RemoveComplete -= ParameterDataCollection_RemoveComplete ;
			foreach ( CommandData child in data.CommandDataCollection )
				DetachCommandData( child ) ;
		}

		/// <summary>
		/// raise CommandDataSelected-event
		/// </summary>
		/// <param name="e">parameters</param>
		protected void OnCommandDataSelected( EventArgs e )
		{
			if ( CommandDataSelected != null ) 
				CommandDataSelected( this, e ) ;
		}

		/// <summary>
		/// raise CommandParameterDataSelected-event
		/// </summary>
		/// <param name="e">parameters</param>
		protected void OnCommandParameterDataSelected( EventArgs e )
		{
			if ( CommandParameterDataSelected != null ) 
				CommandParameterDataSelected( this, e ) ;
		}

		/// <summary>
		/// raise CommandDataInserted
		/// </summary>
		/// <param name="e">new data</param>
		protected void OnCommandDataInserted( CommandData e )
		{
			if ( CommandDataInserted != null ) 
				CommandDataInserted( this, new CommandDataEventArgs( e ) ) ;
		}

		/// <summary>
		/// raise CommandDataRemoved
		/// </summary>
		/// <param name="e">removed data</param>
		protected void OnCommandDataRemoved( CommandData e )
		{
			if ( CommandDataRemoved != null ) 
				CommandDataRemoved( this, new CommandDataEventArgs( e ) ) ;
		}


		/// <summary>
		/// Mouse down was performed select node
		/// </summary>
		/// <param name="e">parameters</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// The node is selected before base handling, so a right-click also moves the
			// selection. Clicking empty space clears it.
			TreeNode n = GetNodeAt( e.X, e.Y ) ;
			SelectedNode = n ;

			// raise corresponding event
			// The selection is reported before the MouseDown handlers, so it reaches the plots also
			// where their WPF popup cannot be shown (Mono).
			if ( n is DataTreeNode )
				OnCommandDataSelected( EventArgs.Empty ) ;
			if ( n is ParameterDataTreeNode )
				OnCommandParameterDataSelected( EventArgs.Empty ) ;
			base.OnMouseDown(e) ;
		}

		/// <summary>
		/// Key down was performed for selected nodes
		/// </summary>
		/// <param name="e">parameters</param>
		protected override void OnKeyDown( KeyEventArgs e )
		{
			// check for Shift + F9 ( quick watch )
			if ( e.KeyCode.Equals( Keys.F9 ) && e.Shift )
			{
				// Any failure, such as a cast error when the selection is not a DataTreeNode, is
				// caught and shown in a message box instead of propagating.
				try
				{
					// create the watch dialog
					QuickWatch quickWatch = new QuickWatch( ((DataTreeNode)SelectedNode).CommandData.Command ) ;
					quickWatch.ShowDialog( this ) ;

					// Walks the object left in the property grid after the dialog closes and
					// prints its timestamps to the console.
					PrintCommandTimeStamps("", (IExecCommand) quickWatch.ThePropertyGrid.SelectedObject);
				}
				catch ( Exception exception )
				{
					MessageBox.Show( string.Format( "Unable to create QuickWatch dialog\n{0}", exception.Message ) ) ;
				}
			}

			// call base handling
			base.OnKeyDown( e ) ;
		}

		// This function is here for the use to print out the timestamps of all the commands in the tree.
		// It has hardcoded command name strings, so it is clearly meant only to be used temporarily for
		// debugging purposes.
		private void PrintCommandTimeStamps(string indent, IExecCommand c)
		{
			// A year of 1 means the timestamp is still the DateTime default, so commands that were
			// never stamped are skipped. Children are visited whether or not their parent printed.
			if (c.TimeStamp.Year!=1)
				if (! c.Text.Contains("FRA single frequency") )
					if (! c.Text.Contains("FRA frequency scan -") )
					{
						// Pads the text so the timestamp column lines up at 60 characters: indent
						// 2 gives PadRight(58). Once the indent reaches 61 characters the width
						// goes negative and PadRight throws.
						string text = string.Format("{0}{1}:{2}", indent, c.Text.PadRight(60-indent.Length,' '), c.TimeStamp.ToString("dd/MM/yy hh:mm:ss") );
						if ( c is FunctionHandler )
						{
							long ticks = ((FunctionHandler)c).TimeStampEmbedded;
							// Example: ticks 2500000 prints as 2.5.
							text = text + ", embedded=" + ((double)ticks/(1E6)).ToString();
						}
						Console.WriteLine(text);
						// Only printed levels deepen the indent, so skipped commands do not shift
						// their children to the right.
						indent = indent + " ";
					}
			foreach (IExecCommand cc in c.Commands)
			{
				PrintCommandTimeStamps(indent, cc);
			}
		} 

		/// <summary>
		/// Custom implementation of node background painting
		/// </summary>
		/// <param name="e">Parameters</param>
		protected override void OnDrawNode( DrawTreeNodeEventArgs e )
		{
			// we don't need to draw "zero-height-nodes"
			if ( e.Bounds.Height.Equals( 0 ) )
				return ;

			// get the colors
			Boolean     selected        = ( ( e.State & TreeNodeStates.Selected ) != 0 ) ;
			Color       backColorTop    = selected ? SystemColors.GradientActiveCaption : BackColor ;
			Color       backColorBottom = selected ? SystemColors.ActiveCaption : BackColor ;

			// calculate the rect
			Rectangle rect = e.Bounds ;
			// Bold node text is wider than the layout width TreeView reserves, so the background
			// is widened to the measured text plus 10 pixels.
			if ( e.Node.NodeFont != null && e.Node.NodeFont.Bold && ! Font.Bold )
				rect.Width = (int) e.Graphics.MeasureString( e.Node.Text, e.Node.NodeFont ).Width + 10 ;
			// DrawRectangle draws one pixel past the bottom edge; shrinking the height keeps the
			// outline inside the row.
			rect.Height -= 1 ;

			// draw the background
			e.Graphics.FillRectangle( new SolidBrush( backColorTop ), rect ) ;
			// When the node is not selected, the fill and the border are both BackColor, so only
			// the selected row shows a band.
			e.Graphics.DrawRectangle( new Pen( backColorBottom ), rect ) ;

			// try to cast the node to a DataTreeNode
			if ( e.Node is DataTreeNode )
				( (DataTreeNode) e.Node ).DrawNode( e ) ;
			else if ( e.Node is ParameterDataTreeNode )
				( (ParameterDataTreeNode) e.Node ).DrawNode( e ) ;
			else
				e.Graphics.DrawString( e.Node.Text, e.Node.NodeFont ?? this.Font, new SolidBrush( ForeColor ), e.Bounds.Left, e.Bounds.Top + 1 ) ;
		}

		#endregion Methods

		#region CommandData - Event handling

		/// <summary>
		/// handling for Cleared-event of _commandData
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">event parameters</param>
		private void _commandData_Cleared( object sender, GenericCollectionEventArgs<CommandData> e)
		{
			// remove all nodes ; hash table should be cleared ; alternative use the foreach-loop
			foreach ( CommandData root in _commandDataHashTable.Keys )
				DetachCommandData( root ) ;
			Nodes.Clear() ;
			// The hash table must be cleared together with the nodes. Otherwise the root data
			// stays referenced and a later Remove would try to remove nodes that are already gone.
			_commandDataHashTable.Clear() ;
		}


		/// <summary>
		/// handling for RemoveComplete-event of _commandData
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">event parameters</param>
		private void _commandData_RemoveComplete(object sender, GenericCollectionEventArgs<CommandData> e)
		{
			// get the data
			CommandData data = e.Value ;
			// Roots filtered out by BuildDataTreeNode were never hashed and end here.
			if ( data == null )
				return ;

			// check if hash contains data
			if ( ! _commandDataHashTable.Contains( data ) )
				return ;

			// remove the node
			Nodes.Remove( _commandDataHashTable[ data ] as DataTreeNode ) ;

			// remove from hash
			_commandDataHashTable.Remove( data ) ;
			DetachCommandData( data ) ;
		}


		/// <summary>
		/// handling for InsertComplete-event of _commandData
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">event parameters</param>
		private void _commandData_InsertComplete(object sender, GenericCollectionEventArgs<CommandData> e)
		{
			// get the data
			CommandData data = e.Value ;
			if ( data == null )
				return ;

			// add data to node
			DataTreeNode node = BuildDataTreeNode( data ) ;
			// A filtered-out root gets no hash entry and raises no event.
			if ( node == null )
				return ;

			// add the node
			Nodes.Add( node ) ;

			// add to hash
			_commandDataHashTable.Add( data, node ) ;
		}

		#endregion CommandData - Event handling

		#region CommandData - Event handling

		/// <summary>
		/// Handling for the insert command of the collection
		/// </summary>
		/// <param name="sender">Object, which invoked the call</param>
		/// <param name="e">CollectionEventArgs</param>
		private void CommandDataCollection_InsertComplete( object sender, CollectionEventArgs e )
		{
			// get the data to insert
			CommandData inserted = e.Value as CommandData ;
			if ( inserted == null )
				return ;

			// get the parent node
			DataTreeNode parentNode = FindDataTreeNode( ( (CommandDataCollection) sender ).Parent, Nodes ) ;
			if ( parentNode == null )
				return ;

			// create the new node
			DataTreeNode node = BuildDataTreeNode( inserted ) ;
			if ( node == null )
				return ;

			// insert the node
			CommandDataCollection collection = (CommandDataCollection) sender ;
			int insertedIndex = collection.IndexOf( inserted ) ;
			int treeIndex = 0 ;
			foreach ( TreeNode sibling in parentNode.Nodes )
			{
				DataTreeNode siblingNode = sibling as DataTreeNode ;
				if ( siblingNode != null && collection.IndexOf( siblingNode.CommandData ) < insertedIndex )
					treeIndex++ ;
			}
			parentNode.Nodes.Insert( treeIndex, node ) ;

			// raise event
			OnCommandDataInserted( inserted ) ;
		}

		/// <summary>
		/// Handling for the Remove command of the collection
		/// </summary>
		/// <param name="sender">Object, which invoked the call</param>
		/// <param name="e">CollectionEventArgs</param>
		private void CommandDataCollection_RemoveComplete( object sender, CollectionEventArgs e )
		{
			// get the data to insert
			CommandData removed = e.Value as CommandData ;
			if ( removed == null )
				return ;
			DetachCommandData( removed ) ;

			// get the parent node
			DataTreeNode parentNode = FindDataTreeNode( removed, Nodes ) ;
			if ( parentNode == null )
				return ;

			// remove the node
			parentNode.Remove() ;

			// raise event
			OnCommandDataRemoved( removed ) ;
		}

		#endregion CommandData - Event handling

		#region CommandParameterData - Event handling

		/// <summary>
		/// Handling for the insert command of the collection
		/// </summary>
		/// <param name="sender">Object, which invoked the call</param>
		/// <param name="e">CollectionEventArgs</param>
		private void ParameterDataCollection_InsertComplete( object sender, CollectionEventArgs e )
		{
			// get the data to insert
			CommandParameterData inserted = e.Value as CommandParameterData ;
			if ( inserted != null )
			{
				// get the parent node
				DataTreeNode parentNode = FindDataTreeNode( inserted.Parent, Nodes ) ;
				if ( parentNode != null )
				{
					// create the node
					ParameterDataTreeNode node = new ParameterDataTreeNode( inserted ) ;
					if ( ( inserted.Parameter.ParameterType & ParameterType.Input ) == ParameterType.Input )
					{
						node.ImageIndex = node.SelectedImageIndex = (int)EcoImagelist.Image16x16Name.Signal;
					}
					else if ( ( inserted.Parameter.ParameterType & ParameterType.Result ) == ParameterType.Result )
					{
						node.ImageIndex = node.SelectedImageIndex = (int)EcoImagelist.Image16x16Name.Blank;
					}

					// add node as child
					parentNode.Nodes.Add( node ) ;
				}
			}
		}

		/// <summary>
		/// Handling for the Remove command of the collection
		/// </summary>
		/// <param name="sender">Object, which invoked the call</param>
		/// <param name="e">CollectionEventArgs</param>
		private void ParameterDataCollection_RemoveComplete( object sender, CollectionEventArgs e )
		{
			// get the data to remove
			CommandParameterData removed = e.Value as CommandParameterData ;
			if ( removed != null )
			{
				// get the parent node
				DataTreeNode parentNode = FindDataTreeNode( removed.Parent, Nodes ) ;
				if ( parentNode != null )
				{
					// iterate over all nodes and try to remove them
					foreach ( TreeNode node in parentNode.Nodes )
					{
						// check if that is a parameter node
						ParameterDataTreeNode parameterNode = node as ParameterDataTreeNode ;
						if ( parameterNode != null )
						{
							// check the data
							if ( parameterNode.ParameterData == removed )
							{
								// remove the node from parent
								parentNode.Nodes.Remove( node ) ;
								return ;
							}
						}
					}
				}
			}
		}

		#endregion CommandParameterData - Event handling

		#region Static Methods

		/// <summary>
		/// get all DataTreeNode's within a specific hierarchie
		/// </summary>
		/// <param name="treeNode">root</param>
		/// <returns>collection of the DataTreeNode's</returns>
		public static ObjectCollectionWithEvents GetAllDataTreeNodes( TreeNode treeNode )
		{
			// create the collection
			ObjectCollectionWithEvents collection = new ObjectCollectionWithEvents() ;

			// is that a DataTreeNode
			if ( treeNode is DataTreeNode )
				collection.Add( treeNode ) ;
			// A null root gives an empty collection.
			if ( treeNode != null )
				foreach ( Object item in treeNode.Nodes )
					foreach ( DataTreeNode childNode in GetAllDataTreeNodes( item as TreeNode ) )
						collection.Add( childNode ) ;

			// return the data
			return collection ;
		}

		#endregion Static Methods
	}
}
