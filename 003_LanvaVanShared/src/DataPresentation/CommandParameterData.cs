using System;
using System.Collections;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.DataPresentation
{
	/// <summary>
	/// Data management for one parameter of a <see cref="CommandData"/>: the parameter, the
	/// command data it belongs to and the caption shown for it. ParameterChanged is raised when
	/// the parameter's value or text changes.
	/// </summary>
	public class CommandParameterData
	{
		private ICommandParameter _parameter;

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandParameterData"/> class.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		public CommandParameterData( ICommandParameter parameter )
		{
			Parameter = parameter ;
		}

		/// <summary>
		/// gets the parent, set by the collection holding this item
		/// </summary>
		public CommandData Parent { get; set; }

		/// <summary>
		/// gets or sets the parameter; null detaches it
		/// </summary>
		public ICommandParameter Parameter
		{
			get
			{
				return _parameter ;
			}
			set
			{
				if ( _parameter != null )
				{
					_parameter.ValueChanged -= Parameter_Changed ;
					_parameter.TextChanged -= Parameter_Changed ;
				}
				_parameter = value ;
				if ( _parameter != null )
				{
					_parameter.ValueChanged += Parameter_Changed ;
					_parameter.TextChanged += Parameter_Changed ;
				}
			}
		}

		/// <summary>
		/// The caption: the parameter's text, followed by " = " and its value unless the value is
		/// a list (lists are shown item by item below the caption).
		/// </summary>
		public virtual string Text
		{
			get
			{
				if ( _parameter == null )
					return string.Empty ;
				if ( _parameter.Value is ICollection || _parameter.Value == null )
					return _parameter.Text ;
				return _parameter.Text + " = " + _parameter.ValueAsString ;
			}
		}

		/// <summary>
		/// raised when the value or the text of the parameter changes
		/// </summary>
		public event EventHandler ParameterChanged ;

		protected void OnParameterChanged( EventArgs e )
		{
			EventHandler handler = ParameterChanged ;
			if ( handler != null )
				handler( this, e ) ;
		}

		private void Parameter_Changed( object sender, ValueChangeEventArgs e )
		{
			OnParameterChanged( EventArgs.Empty ) ;
		}
	}

	/// <summary>
	/// Parameter data of a signal parameter; the caption names the signal it is linked to.
	/// </summary>
	public class SignalCommandParameterData : CommandParameterData
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SignalCommandParameterData"/> class.
		/// </summary>
		/// <param name="parameter">The signal parameter.</param>
		public SignalCommandParameterData( SignalCommandParameter parameter ) : base( parameter )
		{
		}

		public override string Text
		{
			get
			{
				SignalCommandParameter parameter = Parameter as SignalCommandParameter ;
				if ( parameter == null || parameter.SourceParameter == null )
					return base.Text ;
				return parameter.Text + " = " + parameter.SourceParameter.Text ;
			}
		}
	}

	/// <summary>
	/// CommandParameterDataCollection - CollectionBase for CommandParameterData items
	/// </summary>
	public class CommandParameterDataCollection : CollectionBaseWithEvents
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandParameterDataCollection"/> class.
		/// </summary>
		/// <param name="parent">parent</param>
		public CommandParameterDataCollection( CommandData parent )
		{
			// Every item added or inserted gets this collection's parent.
			Parent = parent ;
		}

		/// <summary>
		/// indexer to access the items
		/// </summary>
		public CommandParameterData this[ int index ]
		{
			get
			{
				return List[ index ] as CommandParameterData ;
			}
			set
			{
				List[ index ] = value ;
			}
		}

		/// <summary>
		/// add an item; null is ignored and gives -1
		/// </summary>
		public int Add( CommandParameterData item )
		{
			if ( item == null )
				return -1 ;
			// The parent is set first, so handlers of InsertComplete find the item's command data.
			item.Parent = Parent ;
			return List.Add( item ) ;
		}

		/// <summary>
		/// remove the specified item
		/// </summary>
		public void Remove( CommandParameterData item )
		{
			if ( item == null )
				throw new ArgumentNullException( @"item", "CommandParameterDataCollection item == null" ) ;
			List.Remove( item ) ;
		}

		public Boolean Contains( CommandParameterData item )
		{
			return List.Contains( item ) ;
		}

		public int IndexOf( CommandParameterData item )
		{
			return List.IndexOf( item ) ;
		}

		public void Insert( int index, CommandParameterData item )
		{
			if ( item == null )
				throw new ArgumentNullException( @"item", "CommandParameterDataCollection item == null" ) ;
			item.Parent = Parent ;
			List.Insert( index, item ) ;
		}

		/// <summary>
		/// gets the parent of the collection
		/// </summary>
		public CommandData Parent { get; }
	}
}
