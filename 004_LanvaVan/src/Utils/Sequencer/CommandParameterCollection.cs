/*
 * Holds the parameters of one command and keeps each parameter's Parent link in step with its
 * membership. When the collection is built with an owning command, the insert, set, remove and
 * clear hooks set that command (cast to IExecCommand) as Parent when a parameter enters and reset
 * Parent to null when it leaves. Built without an owner, these hooks leave Parent untouched. Add,
 * Insert, Remove and the position setter write through List. Parameters can be looked up by
 * position, or by name with a linear scan that returns the first match.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Utils.Sequencer
{
    [Serializable]
    [System.ComponentModel.Editor(typeof( LanvaVan.Utils.ComponentModel.CommandParameterCollectionEditor),typeof(System.Drawing.Design.UITypeEditor))]
    public class CommandParameterCollection : GenericCollectionWithEvents<ICommandParameter>
    {
        /// <summary>
        /// The owning command is null when the parameterless constructor is used, and that turns
        /// off all the Parent bookkeeping below.
        /// </summary>
        private readonly ICommand _parent;
        public CommandParameterCollection()
        {
        }

        public CommandParameterCollection(ICommand parent)
            : this()
        {
            _parent = parent;
        }
        /// <summary>
        /// A null parameter is skipped without error, and the result is then the current Count (for
        /// example 3 for a three-item list) rather than the index of a new item.
        /// </summary>
        public virtual int Add(ICommandParameter commandParameter)
        {
            if (commandParameter != null)
                return List.Add(commandParameter);
            return List.Count;
        }
        /// <summary>
        /// Each item is copied through Add, so null entries in the source are dropped, and each
        /// added parameter's Parent becomes this collection's owner when one is set.
        /// </summary>
        public virtual void AddRange(CommandParameterCollection parameterCollection)
        {
            foreach (ICommandParameter item in parameterCollection)
            {
                Add(item);
            }
        }
        /// <summary>
        /// This runs after the item is stored and points the new parameter at the owner before the
        /// base hook runs.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            ICommandParameter parameter = value as ICommandParameter;
            if (_parent != null)
            {
                parameter.Parent = _parent as IExecCommand;
            }
            base.OnInsertComplete(index, value);
        }

        /// <summary>
        /// The getter turns any exception, such as an out-of-range index, into null, so callers
        /// can't tell a bad index from a null entry.
        /// </summary>
        public virtual ICommandParameter this[int index]
        {
            get
            {
                try
                {

                    return List[index] as ICommandParameter;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            set { List[index] = value; }
        }
        /// <summary>
        /// Returns the first item whose Name equals the given name, compared case-sensitively by
        /// string.Equals, or null when none matches.
        /// </summary>
        public virtual ICommandParameter this[string commandParameterName]
        {
            get
            {
                foreach (ICommandParameter item in this)
                {
                    if (commandParameterName.Equals(item.Name))
                    {
                        return item;
                    }
                }
                return null;

            }
        }
        /// <summary>
        /// The outgoing parameter is detached before the incoming one is attached, so a parameter
        /// set back into its own slot ends up attached.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            ICommandParameter parameter = oldValue as ICommandParameter;
            if (_parent != null)
            {

                if (parameter != null)
                    parameter.Parent = null;

                parameter = newValue as ICommandParameter;
                if (parameter != null)
                    parameter.Parent = _parent as IExecCommand;
            }
            base.OnSetComplete(index, oldValue, newValue);
        }


        public virtual void Remove(ICommandParameter commandParameter)
        {
            List.Remove(commandParameter);
        }
        protected override void OnRemoveComplete(int index, object value)
        {
            if (_parent != null)
            {
                (value as ICommandParameter).Parent = null;
            }
            base.OnRemoveComplete(index, value);
        }
        /// <summary>
        /// Every item is detached before the base clear runs, while the items can still be
        /// enumerated.
        /// </summary>
        protected override void OnClear()
        {
            if (_parent != null)
            {

                foreach (ICommandParameter item in this)
                {
                    item.Parent = null;
                }
            }
            base.OnClear();
        }

        public virtual void Insert(int index, ICommandParameter commandParameter)
        {
            List.Insert(index, commandParameter);
        }

        public virtual int IndexOf(ICommandParameter commandParameter)
        {
            return List.IndexOf(commandParameter);
        }

        public virtual bool Contains(ICommandParameter commandParameter)
        {
            return List.Contains(commandParameter);
        }
        /// <summary>
        /// Uses the same name match as the string indexer but returns a flag instead of the item.
        /// </summary>
        public virtual bool Contains(string commandParameterName)
        {
            foreach (ICommandParameter item in this)
            {
                if (commandParameterName.Equals(item.Name))
                {
                    return true;
                }
            }
            return false;
        }
        public virtual ICommand Parent
        {
            get { return _parent; }
        }

    }

}
