using System;

namespace LanvaVan.Utils.Collections
{
	/// <summary>
	/// Argument object for CollectionBaseWithEvents: the item inserted or removed, or for a set
	/// the new item (Value) and the one it replaced (OldValue).
	/// </summary>
	public class CollectionEventArgs : System.EventArgs
	{
		private readonly object _value;
		private readonly object _oldValue;

		/// <summary>
		/// Leaves both values null, as for a clear.
		/// </summary>
		public CollectionEventArgs()
		{
		}

		public CollectionEventArgs(object value)
		{
			_value = value;
		}

		public CollectionEventArgs(object oldValue, object value)
		{
			_oldValue = oldValue;
			_value = value;
		}

		public object Value
		{
			get { return _value; }
		}

		public object OldValue
		{
			get { return _oldValue; }
		}
	}
}
