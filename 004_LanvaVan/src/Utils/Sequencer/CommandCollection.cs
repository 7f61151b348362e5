/*
 * Holds an ordered list of ICommand items and keeps each member's Parent in step with the
 * collection's own Parent. The list's insert, set, remove and clear hooks attach or detach
 * members, and setting Parent re-parents every current member. Only members that are IExecCommand
 * take part in parenting; others are stored and enumerated unchanged. Typed enumeration reads the
 * inner list directly, and GetCommands filters that sequence by type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using LanvaVan.Utils.Collections;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Utils.Sequencer
{
    [Serializable]
    [ TypeConverter(typeof(CommandCollectionTypeConverter)) ]
    public class CommandCollection : CollectionBaseWithEvents, IEnumerable<ICommand>
    {
        #region Vars
        private ICommand		_parent			= null;
        #endregion

        #region Constructor
        public CommandCollection(ICommand parent) : this()
        {
            this.Parent = parent;
        }

        public CommandCollection() : base()
        {
        }

        #endregion

        #region Properties
        public ICommand Parent
        {
            get
            {
                return _parent;
            }
            // Assigning null here also pushes null to every member, detaching them all.
            set
            {
                _parent = value;
                foreach(ICommand node in this)
                {
                    SetParent(node, value);
                }
            }
        }

        public ICommand this[ int index ]
        {
            get
            {return((ICommand)this.List[index]);}
            set
            { this.List[index] = value;}
        }

        #endregion

        #region Own Methods
        public virtual int Add(ICommand node)
        {return(this.List.Add(node));}

        public void AddRange(ICollection range)
        {
            // Each item is cast to ICommand by the foreach, so an element of another type throws
            // InvalidCastException partway through, leaving earlier items added.
            foreach(ICommand node in range) 
                this.Add(node);
        }

        public bool Contains(ICommand command)
        {return(this.List.Contains(command));}

        public void Insert(int index, ICommand node)
        {this.List.Insert(index, node);}

        public void InsertRange(int index, ICollection range)
        {
            foreach(ICommand node in range)
            {
                this.Insert(index, node);
                // Advancing the index keeps the range in its original order: inserting [a, b] at 2
                // puts a at 2 and b at 3.
                index++;
            }
        }

        public int IndexOf(ICommand node)
        {return(this.List.IndexOf(node));}
	
        public void Remove(ICommand node)
        {this.List.Remove(node);}
        #endregion

        #region Collection Overrides

        protected override void OnClear()
        {
            // Every member is detached on clear, even when the collection has no parent.
            foreach(ICommand node in this)
            {
                SetParent(node, null);
            }
            base.OnClear();
        }

        protected override void OnInsert(int index, Object value)
        {
            // The one-argument overload only acts when the collection has a parent, so with none
            // an inserted command keeps whatever Parent it already had.
            SetParent(value as ICommand);
            base.OnInsert(index,value);

        }

        protected override void OnRemove(int index, object value)
        {			
            if(_parent != null)
            {
                SetParent(value as ICommand, null);
            }
            base.OnRemove(index, value);
        }

        protected override void OnSet(int index, object oldValue, object newValue)
        {
            if(_parent != null)
            {
                // On replacement the old item is detached before the new one is attached to this
                // collection's parent.
                SetParent(oldValue as ICommand, null);
            }
            SetParent(newValue as ICommand);
            base.OnSet(index, oldValue, newValue);
        }

        #endregion

        #region SetParent
        private void SetParent(ICommand command)
        {
            if(_parent != null)
            {
                SetParent(command, _parent);
            }
        }

        private void SetParent(ICommand command,ICommand parent)
        {
            // Non-IExecCommand items are skipped, and a parent that is not an IExecCommand is
            // assigned as null through the 'as' cast.
            IExecCommand execCommand = command as IExecCommand;
            if(execCommand != null)
            {execCommand.Parent = parent as IExecCommand;}
        }
        #endregion

        #region IEnumerable<ICommand> Members

        public IEnumerator<ICommand> GetEnumerator()
        {
            // InnerList: List is this collection itself, whose IEnumerable.GetEnumerator comes
            // back here.
            foreach (ICommand item in InnerList)
            {
                yield return item;
            }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Returns an enumeration of all commands of type <typeparamref name="T"/>
        /// </summary>
        /// <typeparam name="T">The command type that should be enumerated</typeparam>
        /// <returns>Enumeration of commands of type T</returns>
        public IEnumerable<T> GetCommands<T>()
        {
            foreach (var item in this)
            {
                // Null entries never match 'is T', so they are left out. Matching items keep their
                // list order.
                if (item is T)
                {
                    yield return (T) item;
                }
            }
        }
    }
}
