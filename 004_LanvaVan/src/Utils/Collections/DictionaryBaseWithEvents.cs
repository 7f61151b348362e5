/*
 * Extends DictionaryBase so that each insert, remove, clear and set raises one public event before
 * the change and another after it. Each hook override fires the "before" event and then calls the
 * base hook. Each completion override calls the base hook first and then fires the "after" event.
 * DictionaryBase runs these hooks only for changes made through its IDictionary interface; edits
 * to InnerHashtable directly raise no events.
 */
using System;
using System.Collections;

namespace LanvaVan.Utils.Collections
{

    public abstract class DictionaryBaseWithEvents : DictionaryBase
    {
        /// <summary>
        /// Handlers live in private delegate fields marked NonSerialized, so serializing the
        /// dictionary does not carry subscribers. After deserialization these fields are null and
        /// nothing fires until handlers are added again.
        /// </summary>
        [NonSerialized]
        private DictionaryChangeEventHandler _beforeInsert;
        [NonSerialized]
        private DictionaryChangeEventHandler _insertComplete;
        [NonSerialized]
        private DictionaryChangeEventHandler _beforeRemove;
        [NonSerialized]
        private DictionaryChangeEventHandler _removeComplete;

        [NonSerialized]
        private EventHandler _beforeClear;
        [NonSerialized]
        private EventHandler _clearComplete;

        [NonSerialized]
        private DictionaryChangeEventHandler _beforeSet;
        [NonSerialized]
        private DictionaryChangeEventHandler _setComplete;

        #region Protected Overrides

        protected override void OnInsert(object key, object value)
        {
            // DictionaryBase calls OnInsert before storing the entry, so an exception from a
            // BeforeInsert handler stops the insert.
            OnBeforeInsert(new DictionaryChangeEventArgs(key, value));

            base.OnInsert(key, value);
        }

        protected void OnBeforeInsert(DictionaryChangeEventArgs e)
        {
            if (_beforeInsert != null)
                _beforeInsert(this, e);
        }

        public event DictionaryChangeEventHandler BeforeInsert
        {
            add
            {
                _beforeInsert += value;
            }
            remove
            {
                _beforeInsert -= value;
            }
        }

        protected override void OnInsertComplete(object key, object value)
        {
            base.OnInsertComplete(key, value);
            // DictionaryBase removes the new entry again if this hook throws, so a failing
            // InsertComplete handler undoes the insert.
            OnInsertComplete(new DictionaryChangeEventArgs(key, value));
        }

        protected void OnInsertComplete(DictionaryChangeEventArgs e)
        {
            if (_insertComplete != null)
                _insertComplete(this, e);
        }

        public event DictionaryChangeEventHandler InsertComplete
        {
            add
            {
                _insertComplete += value;
            }
            remove
            {
                _insertComplete -= value;
            }
        }

        protected override void OnRemove(object key, object value)
        {
            // DictionaryBase calls OnRemove only when the key exists, so removing a missing key
            // raises neither remove event. BeforeRemove handlers still see the entry present.
            OnBeforeRemove(new DictionaryChangeEventArgs(key, value));

            base.OnRemove(key, value);
        }

        protected void OnBeforeRemove(DictionaryChangeEventArgs e)
        {
            if (_beforeRemove != null)
                _beforeRemove(this, e);
        }

        public event DictionaryChangeEventHandler BeforeRemove
        {
            add
            {
                _beforeRemove += value;
            }
            remove
            {
                _beforeRemove -= value;
            }
        }

        protected override void OnRemoveComplete(object key, object value)
        {
            base.OnRemoveComplete(key, value);
            // If a RemoveComplete handler throws, DictionaryBase puts the removed entry back.
            OnRemoveComplete(new DictionaryChangeEventArgs(key, value));
        }

        protected void OnRemoveComplete(DictionaryChangeEventArgs e)
        {
            if (_removeComplete != null)
                _removeComplete(this, e);
        }

        public event DictionaryChangeEventHandler RemoveComplete
        {
            add
            {
                _removeComplete += value;
            }
            remove
            {
                _removeComplete -= value;
            }
        }

        protected override void OnClear()
        {
            // Clear events carry an empty EventArgs, so handlers are not told which entries were
            // held. At this point, before base.OnClear, they can still read them through the
            // sender.
            OnBeforeClear(new System.EventArgs());

            base.OnClear();
        }

        protected void OnBeforeClear(System.EventArgs e)
        {
            if (_beforeClear != null)
                _beforeClear(this, e);
        }

        public event EventHandler BeforeClear
        {
            add
            {
                _beforeClear += value;
            }
            remove
            {
                _beforeClear -= value;
            }
        }

        protected override void OnClearComplete()
        {
            base.OnClearComplete();

            OnClearComplete(new System.EventArgs());
        }

        protected void OnClearComplete(System.EventArgs e)
        {
            if (_clearComplete != null)
                _clearComplete(this, e);
        }

        public event EventHandler ClearComplete
        {
            add
            {
                _clearComplete += value;
            }
            remove
            {
                _clearComplete -= value;
            }
        }

        protected override void OnSet(object key, object oldValue, object newValue)
        {
            // DictionaryBase also routes assignment to a new key through OnSet, with a null old
            // value, so such writes raise the set events rather than the insert events. If a
            // SetComplete handler throws, the old value is restored.
            OnBeforeSet(new DictionaryChangeEventArgs(key, oldValue, newValue));

            base.OnSet(key, oldValue, newValue);
        }

        protected void OnBeforeSet(DictionaryChangeEventArgs e)
        {
            if (_beforeSet != null)
                _beforeSet(this, e);
        }

        public event DictionaryChangeEventHandler BeforeSet
        {
            add
            {
                _beforeSet += value;
            }
            remove
            {
                _beforeSet -= value;
            }
        }

        protected override void OnSetComplete(object key, object oldValue, object newValue)
        {
            base.OnSetComplete(key, oldValue, newValue);

            OnSetComplete(new DictionaryChangeEventArgs(key, oldValue, newValue));
        }

        protected void OnSetComplete(DictionaryChangeEventArgs e)
        {
            if (_setComplete != null)
                _setComplete(this, e);
        }

        public event DictionaryChangeEventHandler SetComplete
        {
            add
            {
                _setComplete += value;
            }
            remove
            {
                _setComplete -= value;
            }
        }
        #endregion
    }

    public class DictionaryChangeEventArgs : System.EventArgs
    {
        private readonly object _key;
        private readonly object _value;

        private object _oldValue;

        public DictionaryChangeEventArgs(object key, object value)
        {
            _key = key;
            _value = value;
        }

        /// <summary>
        /// The new value becomes Value, the same property that insert and remove events fill with
        /// the entry's value.
        /// </summary>
        public DictionaryChangeEventArgs(object key, object oldValue, object newValue)
            : this(key, newValue)
        {
            _oldValue = oldValue;
        }

        public object Key
        {
            get
            {
                return _key;
            }
        }

        public object Value
        {
            get
            {
                return _value;
            }
        }
    }

}
