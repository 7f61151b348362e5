/*
 * Raises a before and an after event around each insert, remove, clear and set of the base
 * collection. Each override of a base hook builds a GenericCollectionEventArgs from the affected
 * items and passes it to a protected raiser, which invokes the stored handler if one is attached.
 * Before events fire ahead of the base hook, so a handler that throws stops the base hook from
 * running. After events fire once the base hook has returned. The handler fields are not
 * serialized, so a deserialized collection starts with no subscribers.
 */
using System;
using System.Collections;

namespace LanvaVan.Utils.Collections
{
	[Serializable]
	public class GenericCollectionWithEvents<T> :
		GenericCollection<T>
	{
		#region Public methods

		/// <summary>
		/// Shallow copy: the new collection holds the same item references in enumeration order. No
		/// event subscribers are carried over, because the new instance's handler fields start
		/// empty.
		/// </summary>
		public GenericCollectionWithEvents<T> Clone()
		{
			GenericCollectionWithEvents<T> output = new GenericCollectionWithEvents<T>();
			foreach(T item in this)
				output.Add(item);
			return output;
		}

		#endregion

		#region CollectionBase Events

		#region OnInsert event

		[NonSerialized]
		private GenericCollectionChangeEventhandler<T> _insertBefore;

		public event GenericCollectionChangeEventhandler<T> InsertBefore
		{
			add { _insertBefore += value; }
			remove { _insertBefore -= value; }
		}

		protected override void OnInsert(int index, Object value)
		{
			// A value that cannot be cast to T makes this line throw before base.OnInsert runs.
			OnInsertBefore(new GenericCollectionEventArgs<T>((T)value));
			base.OnInsert(index, value);

		}

		protected void OnInsertBefore(GenericCollectionEventArgs<T> e)
		{
			if (_insertBefore != null)
			{
				_insertBefore(this, e);
			}
		}

		#endregion OnInsert event

		#region OnInsertComplete event

		[NonSerialized]
		private GenericCollectionChangeEventhandler<T> _insertComplete;



		/// <summary>
		/// Calls the base hook first, then the overload below. The two OnInsertComplete methods
		/// differ only by parameter list, so the call with event args resolves to the raiser and
		/// not back into this override.
		/// </summary>
		protected override void OnInsertComplete(int index, Object value)
		{
			base.OnInsertComplete(index, value);
			OnInsertComplete(new GenericCollectionEventArgs<T>((T)value));
		}


		protected void OnInsertComplete(GenericCollectionEventArgs<T> e)
		{
			if (_insertComplete != null)
			{
				_insertComplete(this, e);
			}
		}

		public event GenericCollectionChangeEventhandler<T> InsertComplete
		{
			add { _insertComplete += value; }
			remove { _insertComplete -= value; }
		}

		#endregion OnInsertComplete event

		#region OnRemove event

		[NonSerialized]
		private GenericCollectionChangeEventhandler<T> _removeBefore;

		public event GenericCollectionChangeEventhandler<T> RemoveBefore
		{
			add { _removeBefore += value; }
			remove { _removeBefore -= value; }
		}

		protected override void OnRemove(int index, Object value)
		{
			OnRemoveBefore(new GenericCollectionEventArgs<T>((T)value));
			base.OnRemove(index, value);


		}

		protected void OnRemoveBefore(GenericCollectionEventArgs<T> e)
		{
			if (_removeBefore != null)
			{
				_removeBefore(this, e);
			}
		}

		#endregion OnRemove event

		#region OnRemoveComplete event

		[NonSerialized]
		private GenericCollectionChangeEventhandler<T> _removeComplete;

		public event GenericCollectionChangeEventhandler<T> RemoveComplete
		{
			add { _removeComplete += value; }
			remove { _removeComplete -= value; }
		}

		protected override void OnRemoveComplete(int index, Object value)
		{
			base.OnRemoveComplete(index, value);

			OnRemoveComplete(new GenericCollectionEventArgs<T>((T)value));

		}


		protected void OnRemoveComplete(GenericCollectionEventArgs<T> e)
		{
			if (_removeComplete != null)
			{
				_removeComplete(this, e);
			}
		}

		#endregion OnRemoveComplete event

		#region OnClear event

		[NonSerialized]
		private GenericCollectionChangeEventhandler<T> _clear;

		protected override void OnClear()
		{
			// Clearing affects no single item, so the args are built with the parameterless
			// constructor. Handlers learn only that the whole collection is being emptied.
			OnClear(new GenericCollectionEventArgs<T>());
			base.OnClear();

		}

		protected void OnClear(GenericCollectionEventArgs<T> e)
		{
			if (_clear != null)
			{
				_clear(this, e);
			}
		}

		/// <summary>
		/// Raised before the base clear hook runs; Cleared is raised after it.
		/// </summary>
		public event GenericCollectionChangeEventhandler<T> Clearing
		{
			add { _clear += value; }
			remove { _clear -= value; }
		}

		#endregion OnClear event

		#region OnClearComplete event

		[NonSerialized]
		private GenericCollectionChangeEventhandler<T> _clearComplete;

		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			OnClearComplete(new GenericCollectionEventArgs<T>());

		}


		protected void OnClearComplete(GenericCollectionEventArgs<T> e)
		{
			if (_clearComplete != null)
			{
				_clearComplete(this, e);
			}
		}

		public event GenericCollectionChangeEventhandler<T> Cleared
		{
			add { _clearComplete += value; }
			remove { _clearComplete -= value; }
		}
		#endregion OnClearComplete event

		#region OnSet event

		[NonSerialized]
		private GenericCollectionChangeEventhandler<T> _setBefore;

		public event GenericCollectionChangeEventhandler<T> SetBefore
		{
			add { _setBefore += value; }
			remove { _setBefore -= value; }
		}

		protected override void OnSet(int index, Object oldValue, Object newValue)
		{
			// Set args carry both the replaced and the new item, old first. For example, replacing
			// "x" with "y" at index 2 passes ("x", "y"); the index is not passed.
			OnSetBefore(new GenericCollectionEventArgs<T>((T)oldValue, (T)newValue));
			base.OnSet(index, oldValue, newValue);

		}

		protected void OnSetBefore(GenericCollectionEventArgs<T> e)
		{
			if (_setBefore != null)
			{
				_setBefore(this, e);
			}
		}

		#endregion OnSet event

		#region OnSetComplete event

		[NonSerialized]
		private GenericCollectionChangeEventhandler<T> _setComplete;

		protected override void OnSetComplete(int index, Object oldValue, Object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			OnSetComplete(new GenericCollectionEventArgs<T>((T)oldValue, (T)newValue));


		}


		protected void OnSetComplete(GenericCollectionEventArgs<T> e)
		{
			if (_setComplete != null)
			{
				_setComplete(this, e);
			}
		}

		/// <summary>
		/// Raised after a replacement completes, with the same old and new items as SetBefore.
		/// </summary>
		public event GenericCollectionChangeEventhandler<T> Set
		{
			add { _setComplete += value; }
			remove { _setComplete -= value; }
		}

		#endregion OnSetComplete event

		#endregion CollectionBase Events
	}
}
