/*
 * Wraps DictionaryBase with typed access and typed before and after events for insert, remove, set
 * and clear. Typed members go through the base Dictionary view, which calls the overridden hooks.
 * Each hook casts the untyped key and values, wraps them in GenericDictionaryEventArgs and hands
 * them to a protected raiser, which invokes the stored handler when one is attached. Before events
 * run ahead of the base hook and after events follow it, so a throwing before-handler aborts the
 * change. Clear events use plain EventHandler with empty EventArgs.
 */
using System;
using System.Collections;

namespace LanvaVan.Utils.Collections
{
	/// <summary>
	/// Generic DictionaryBase class
	/// </summary>
	public class GenericDictionaryWithEvents<TKey,TValue> :
		DictionaryBase
	{
		public virtual TValue this[TKey key]
		{
			// A missing key reads as null from the table. That comes back as null for a reference
			// TValue but throws NullReferenceException when TValue is a value type.
			get{return (TValue)Dictionary[key];}
			// Going through the Dictionary view raises the set events, even for a key not yet
			// present, so inserting through the indexer never raises the insert events.
			set{Dictionary[key] = value;}
		}

		public virtual void Add(TKey key, TValue value)
		{
			// Routed through the Dictionary view so BeforeInsert and InsertComplete fire.
			// BeforeInsert has already fired by the time a duplicate key makes the add throw
			// ArgumentException.
			Dictionary.Add(key, value);
		}

		public virtual void Remove(TKey key)
		{
			// The Dictionary view ignores a key that is not present, and no remove events are
			// raised for it.
			Dictionary.Remove(key);
		}
        public virtual bool Contains(TKey key)
        {
            return Dictionary.Contains(key);
        }


        public virtual ICollection Keys
		{
			get{return Dictionary.Keys;}
		}

		public virtual ICollection Values
		{
            get { return Dictionary.Values; }
		}

		#region OnInsert event

		protected override void OnInsert(Object key, Object value)
		{
			this.OnBeforeInsert(new GenericDictionaryEventArgs<TKey, TValue>((TKey)key, (TValue)value));
			base.OnInsert(key, value);


		}
		[NonSerialized]
		private GenericDictionaryChangeEventhandler<TKey, TValue> _beforeInsert;

		protected void OnBeforeInsert(GenericDictionaryEventArgs<TKey, TValue> e)
		{
			if (_beforeInsert!= null)
			{
				_beforeInsert(this, e);
			}
		}

		public event GenericDictionaryChangeEventhandler<TKey, TValue> BeforeInsert
		{
			add { _beforeInsert += value; }
			remove { _beforeInsert -= value; }
		}

		#endregion OnInsert event

		#region OnInsertComplete event

		protected override void OnInsertComplete(Object key, Object value)
		{
			base.OnInsertComplete(key, value);
			this.OnInsertComplete(new GenericDictionaryEventArgs<TKey, TValue>((TKey)key, (TValue)value));

		}

		[NonSerialized]
		private GenericDictionaryChangeEventhandler<TKey, TValue> _insertComplete;

		protected void OnInsertComplete(GenericDictionaryEventArgs<TKey, TValue> e)
		{
			if (_insertComplete != null)
			{
				_insertComplete(this, e);
			}
		}

		public event GenericDictionaryChangeEventhandler<TKey, TValue> InsertComplete
		{
			add { _insertComplete += value; }
			remove { _insertComplete -= value; }
		}

		#endregion OnInsertComplete event

		#region OnRemove event

		protected override void OnRemove(Object key, Object value)
		{
			this.OnBeforeRemove(new GenericDictionaryEventArgs<TKey, TValue>((TKey)key, (TValue)value));
			base.OnRemove(key, value);


		}

		[NonSerialized]
		private GenericDictionaryChangeEventhandler<TKey, TValue> _beforeRemove;

		protected void OnBeforeRemove(GenericDictionaryEventArgs<TKey, TValue> e)
		{
			if (_beforeRemove != null)
			{
				_beforeRemove(this, e);
			}
		}

		public event GenericDictionaryChangeEventhandler<TKey, TValue> BeforeRemove
		{
			add { _beforeRemove += value; }
			remove { _beforeRemove -= value; }
		}


		#endregion OnRemove event

		#region OnRemoveComplete event

		protected override void OnRemoveComplete(Object key, Object value)
		{
			base.OnRemoveComplete(key, value);

			this.OnRemoveComplete(new GenericDictionaryEventArgs<TKey, TValue>((TKey)key, (TValue)value));

		}

		[NonSerialized]
		private GenericDictionaryChangeEventhandler<TKey, TValue> _removeComplete;

		protected void OnRemoveComplete(GenericDictionaryEventArgs<TKey, TValue> e)
		{
			if (_removeComplete != null)
			{
				_removeComplete(this, e);
			}
		}

		public event GenericDictionaryChangeEventhandler<TKey, TValue> RemoveComplete
		{
			add { _removeComplete += value; }
			remove { _removeComplete -= value; }
		}


		#endregion OnRemoveComplete event

		#region OnClear event

		protected override void OnClear()
		{
			// Handlers get no information about the entries being cleared.
			this.OnBeforeClear(new EventArgs());
			base.OnClear();
		}

		[NonSerialized]
		private EventHandler _beforeClear;

		protected void OnBeforeClear(EventArgs e)
		{
			if (_beforeClear != null)
			{
				_beforeClear(this, e);
			}
		}

		public event EventHandler BeforeClear
		{
			add { _beforeClear += value; }
			remove { _beforeClear -= value; }
		}

		#endregion OnClear event

		#region OnClearComplete event

		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			this.OnClearComplete(new EventArgs());

		}

		[NonSerialized]
		private EventHandler _clearComplete;

		protected void OnClearComplete(EventArgs e)
		{
			if (_clearComplete != null)
			{
				_clearComplete(this, e);
			}
		}

		public event EventHandler ClearComplete
		{
			add { _clearComplete += value; }
			remove { _clearComplete -= value; }
		}
		#endregion OnClearComplete event

		#region OnSet event

		protected override void OnSet(Object key, Object oldValue, Object newValue)
		{
			// oldValue is null when the key was absent, because the base setter reads the current
			// entry and a missing one reads as null. Mapping null to default(TValue) avoids a cast
			// that would throw for a value-type TValue. Example: setting key 7 for the first time
			// on an int-valued dictionary passes OldValue 0.
			this.OnBeforeSet(new GenericDictionaryEventArgs<TKey, TValue>((TKey)key, oldValue == null ? default(TValue) : (TValue)oldValue, (TValue)newValue));
			base.OnSet(key, oldValue, newValue);


		}
		[NonSerialized]
		private GenericDictionaryChangeEventhandler<TKey, TValue> _beforeSet;

		protected void OnBeforeSet(GenericDictionaryEventArgs<TKey, TValue> e)
		{
			if (_beforeSet != null)
			{
				_beforeSet(this, e);
			}
		}

		public event GenericDictionaryChangeEventhandler<TKey, TValue> BeforeSet
		{
			add { _beforeSet += value; }
			remove { _beforeSet -= value; }
		}

		#endregion OnSet event

		#region OnSetComplete event

		protected override void OnSetComplete(Object key, Object oldValue, Object newValue)
		{
			base.OnSetComplete(key, oldValue, newValue);
			// Uses the same null mapping as OnSet, so both set events report the same OldValue for
			// one assignment.
			this.OnSetComplete(new GenericDictionaryEventArgs<TKey, TValue>((TKey)key, oldValue == null ? default(TValue) : (TValue)oldValue, (TValue)newValue));


		}
		[NonSerialized]
		private GenericDictionaryChangeEventhandler<TKey, TValue> _setComplete;

		protected void OnSetComplete(GenericDictionaryEventArgs<TKey, TValue> e)
		{
			if (_setComplete != null)
			{
				_setComplete(this, e);
			}
		}

		public event GenericDictionaryChangeEventhandler<TKey, TValue> SetComplete
		{
			add { _setComplete += value; }
			remove { _setComplete -= value; }
		}
		#endregion OnSetComplete event
	}

	/// <summary>
	/// Event data for dictionary changes. For inserts and removes, Value is the entry's value and
	/// OldValue stays at default. For sets, Value is the new value and OldValue is the replaced
	/// one.
	/// </summary>
	public class GenericDictionaryEventArgs<TKey,TValue>: EventArgs
	{
		private readonly TKey _key;
		public TKey Key
		{
			get{return _key;}
		}

		private readonly TValue _value;
		public TValue Value
		{
			get{return _value;}
		}

		private readonly TValue _oldValue;
		public TValue OldValue
		{
			get{return _oldValue;}
		}

		public GenericDictionaryEventArgs(TKey key, TValue value)
		{
			_key = key;
			_value = value;
		}

		/// <summary>
		/// Chains to the two-argument constructor so newValue lands in Value; only OldValue is set
		/// here.
		/// </summary>
		public GenericDictionaryEventArgs(TKey key, TValue oldValue, TValue newValue) : this(key, newValue)
		{
			_oldValue = oldValue;
		}
	}
}
