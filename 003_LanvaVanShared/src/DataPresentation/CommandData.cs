using System;
using System.Collections;

using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Editing;

using LanvaVan.Renteria.Levels;

namespace LanvaVan.Shared.DataPresentation
{
	/// <summary>
	/// EventArgs, which will transfer a CommandData
	/// </summary>
	public class CommandDataEventArgs : EventArgs
	{
		/// <summary>
		/// creates the EventArgs
		/// </summary>
		/// <param name="data">data transfered by the eventargs</param>
		public CommandDataEventArgs( CommandData data )
		{
			_data = data ;
		}

		readonly CommandData _data ;

		/// <summary>
		/// gets the transfered data
		/// </summary>
		public CommandData CommandData
		{
			get
			{
				return _data ;
			}
		}
	}

	/// <summary>
	/// Data management to hold parameter data
	/// </summary>
	public class CommandData
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandData"/> class.
		/// </summary>
		/// <param name = "command">The command.</param>
		/// <param name="text">The text.</param>
		public CommandData( ICommand command, String text )
		{
			// store values
			_text     	 = text ;
			Command		 = command ;
			_commandDataCollection = new CommandDataCollection( this ) ; 
			_parameterDataCollection = new CommandParameterDataCollection( this ) ;

			// add insert trigger to maintain CommandParameterDataCollection
			Command.CommandParameters13.InsertComplete += CommandParameters13_InsertComplete ;
			Command.CommandParameters13.RemoveComplete += CommandParameters13_RemoveComplete ;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandData"/> class.
		/// </summary>
		/// <param name = "command">The command.</param>
		public CommandData( ICommand command ) : this( command, command.Text )
		{
		}

		#endregion Constructors

		#region Member variables

		readonly CommandParameterDataCollection _parameterDataCollection;

		readonly CommandDataCollection _commandDataCollection;

		CommandData _parent ;

		String _text ;
		#endregion Member variables

		#region Properties

		/// <summary>
		/// get/set the parent
		/// </summary>
		public CommandData Parent
		{
			get
			{
				return _parent ;
			}
			set
			{
				_parent = value ;
			}
		}

		/// <summary>
		/// gets the command
		/// </summary>
		public ICommand Command
		{
			get;
			set;
		}

		/// <summary>
		/// gets the command as IExecCommand
		/// </summary>
		public IExecCommand ExecCommand
		{
			get
			{
				return Command as IExecCommand ;
			}
		}

		/// <summary>
		/// gets or sets the text of the command data
		/// </summary>
		public String Text
		{
			get
			{
				return _text ;
			}
			set
			{
				_text = value ;
			}
		}

		/// <summary>
		/// gets the CommandData childs
		/// </summary>
		public CommandDataCollection CommandDataCollection
		{
			get
			{
				return _commandDataCollection ;
			}
		}

		/// <summary>
		/// gets the CommandParameterData childs
		/// </summary>
		public CommandParameterDataCollection ParameterDataCollection
		{
			get
			{
				return _parameterDataCollection ;
			}
		}

		#endregion Properties

		#region Event handler

		/// <summary>
		/// handle the CommandParameters13.InsertComplete event ( add CommandParameterData )
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">event parameters</param>
		private void CommandParameters13_InsertComplete( GenericCollectionWithEvents<ICommandParameter> sender, GenericCollectionEventArgs<ICommandParameter> e )
		{
			// Only output parameters are mirrored into ParameterDataCollection; input parameters
			// never get a CommandParameterData here.
			if ( ( e.Value.ParameterType & ParameterType.Result ) == ParameterType.Result )
				ParameterDataCollection.Add( new CommandParameterData( e.Value ) ) ;
		}

		/// <summary>
		/// handle the CommandParameters13.RemoveComplete event ( remove related CommandParameterData )
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">event parameters</param>
		private void CommandParameters13_RemoveComplete( GenericCollectionWithEvents<ICommandParameter> sender, GenericCollectionEventArgs<ICommandParameter> e )
		{
			// remove parameter data
			if ( ( e.Value.ParameterType & ParameterType.Result ) == ParameterType.Result )
			{
				// Breaking right after Remove keeps the enumeration from continuing over a changed
				// collection. Only the first match is removed.
				foreach ( CommandParameterData child in ParameterDataCollection )
				{
					if ( child.Parameter == e.Value )
					{
						// avoid deleting it
						child.Parameter = null ;

						// remove from the collection
						ParameterDataCollection.Remove( child ) ;

						// done
						break ;
					}
				}
			}
		}

		#endregion Event handler
	}

	/// <summary>
	/// CommandDataCollection - CollectionBase for CommandData items
	/// </summary>
	public class CommandDataCollection : CollectionBaseWithEvents
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandDataCollection"/> class.
		/// </summary>
		/// <param name="parent">parent</param>
		public CommandDataCollection( CommandData parent )
		{
			// Parent is fixed at construction. Every item added or inserted gets this collection's
			// parent.
			Parent = parent ;
		}

		/// <summary>
		/// indexer to access the items
		/// </summary>
		public new CommandData this[ int index ]
		{
			get
			{
				return List[ index ] as CommandData ;
			}
			set
			{
				// The indexer setter does not update Parent, unlike Add and Insert.
				List[ index ] = value ;
			}
		}

		/// <summary>
		/// add an item
		/// </summary>
		/// <param name="item">item to add</param>
		/// <returns>new index</returns>
		public int Add( CommandData item )
		{
			// Add ignores null and returns -1, while Remove and Insert throw on null.
			if ( item == null ) 
				return -1 ;
			int index = List.Add( item ) ;
			item.Parent = Parent ;

			return index ;
		}

		/// <summary>
		/// remove the specified item
		/// </summary>
		/// <param name="item">item to remove</param>
		public void Remove( CommandData item )
		{
			if ( item == null ) 
				throw new ArgumentNullException( @"item", "CommandDataCollection item == null" ) ;
			List.Remove( item ) ;
			// Parent is cleared even when the item was not in the list.
			item.Parent = null ;
		}

		/// <summary>
		/// check for containing an item
		/// </summary>
		/// <param name="item">item to check for</param>
		/// <returns>true/false</returns>
		public Boolean Contains( CommandData item )
		{
			return List.Contains( item ) ;
		}

		/// <summary>
		/// get the index for a specified item
		/// </summary>
		/// <param name="item">item to check for</param>
		/// <returns>index of the item; -1 when not found</returns>
		public int IndexOf( CommandData item )
		{
			return List.IndexOf( item ) ;
		}

		/// <summary>
		/// insert an item
		/// </summary>
		/// <param name="index">index to insert the item</param>
		/// <param name="item">item to insert</param>
		public void Insert( int index, CommandData item )
		{
			if ( item == null ) 
				throw new ArgumentNullException( @"item", "CommandDataCollection item == null" ) ;
			List.Insert( index, item ) ;
			item.Parent = Parent ;
		}

		/// <summary>
		/// gets the parent of the collection
		/// </summary>
		public CommandData Parent { get; }
	}
}
