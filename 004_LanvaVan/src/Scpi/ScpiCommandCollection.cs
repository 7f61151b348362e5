using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LanvaVan.Scpi
{
	#region Documentation
	/// <summary>
	/// ScpiCommandCollection: Class implements a collection for ScpiCommand objects
	/// </summary>
	#endregion
	[
		Serializable,
		Editor( typeof( ScpiCommandCollectionEditor ), typeof( System.Drawing.Design.UITypeEditor ) )
	]
	public class ScpiCommandCollection : Utils.Collections.CollectionBaseWithEvents
	{
		private readonly ScpiCommand _owner;

		// constructor
		public ScpiCommandCollection( ScpiCommand owner ) : base()
		{
			_owner = owner;
		}

		public int Add( ScpiCommand scpiCommand )
		{
			OnAdd( scpiCommand );
			return List.Add( scpiCommand );
		}

		public void Remove( ScpiCommand scpiCommand )
		{
			List.Remove( scpiCommand );
		}

		/// <summary>
		/// This runs for every insert through List, including Add. A command that already has a
		/// parent keeps it; only one without a parent gets the owner. A value that is not a
		/// ScpiCommand leaves sc null and throws.
		/// </summary>
		protected override void OnInsertComplete( int index, object value )
		{
			ScpiCommand sc = value as ScpiCommand;

			// If we create a command from a library we already set the parant of the command.
			// If we want to add a command from the library, we have to change the parent afterwards again.
			if ( sc.Parent == null )
				sc.Parent = _owner;

			base.OnInsertComplete( index, value ); 
		}

		/// <summary>
		/// Add overwrites any existing parent with the owner, unlike the null-only check in
		/// OnInsertComplete.
		/// </summary>
		protected virtual void OnAdd( ScpiCommand scpiCommand )
		{
			scpiCommand.Parent = _owner;
		}

		public ScpiCommand this[int index]
		{
			get { return List[ index ] as ScpiCommand; }
			set { List[ index ] = value; }
		}
	}
}
