using System;
using System.Collections;

namespace LanvaVan.Utils.Collections
{
	/// <summary>
	/// CollectionBase that exposes its insert, remove, clear and set hooks as public events. The
	/// Before and Clearing events fire ahead of the base hook, the Complete, Cleared and Set events
	/// after it.
	/// </summary>
	[Serializable]
	public abstract class CollectionBaseWithEvents : CollectionBase
	{
		/// <summary>
		/// Handlers are excluded from serialization, so subscriptions are lost after deserializing
		/// and must be added again.
		/// </summary>
		[NonSerialized]
		private CollectionChangeEventhandler _insertBefore;
		[NonSerialized]
		private CollectionChangeEventhandler _insertComplete;
		[NonSerialized]
		private CollectionChangeEventhandler _removeComplete;
		[NonSerialized]
		private CollectionChangeEventhandler _clearing;
		[NonSerialized]
		private CollectionChangeEventhandler _cleared;
		[NonSerialized]
		private CollectionChangeEventhandler _set;

		public event CollectionChangeEventhandler InsertBefore
		{
			add { _insertBefore += value; }
			remove { _insertBefore -= value; }
		}

		public event CollectionChangeEventhandler InsertComplete
		{
			add { _insertComplete += value; }
			remove { _insertComplete -= value; }
		}

		public event CollectionChangeEventhandler RemoveComplete
		{
			add { _removeComplete += value; }
			remove { _removeComplete -= value; }
		}

		/// <summary>
		/// Raised before the items are removed, so handlers can still read them.
		/// </summary>
		public event CollectionChangeEventhandler Clearing
		{
			add { _clearing += value; }
			remove { _clearing -= value; }
		}

		public event CollectionChangeEventhandler Cleared
		{
			add { _cleared += value; }
			remove { _cleared -= value; }
		}

		/// <summary>
		/// Raised after an item was replaced; Value is the new item, OldValue the replaced one.
		/// </summary>
		public event CollectionChangeEventhandler Set
		{
			add { _set += value; }
			remove { _set -= value; }
		}

		#region Protected Overrides

		protected override void OnInsert(int index, object value)
		{
			// A handler that throws here aborts the insert, because CollectionBase runs OnInsert
			// before it changes the inner list.
			Raise(_insertBefore, new CollectionEventArgs(value));
			base.OnInsert(index, value);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			Raise(_insertComplete, new CollectionEventArgs(value));
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			Raise(_removeComplete, new CollectionEventArgs(value));
		}

		protected override void OnClear()
		{
			Raise(_clearing, new CollectionEventArgs());
			base.OnClear();
		}

		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			Raise(_cleared, new CollectionEventArgs());
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			Raise(_set, new CollectionEventArgs(oldValue, newValue));
		}

		#endregion

		private void Raise(CollectionChangeEventhandler handler, CollectionEventArgs e)
		{
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
