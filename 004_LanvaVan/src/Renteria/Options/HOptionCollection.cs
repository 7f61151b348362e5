/*
 * Holds the HOption items of one command and keeps each item's Parent in step with its membership.
 * The typed wrappers forward to the inherited List. Overridden insert, remove, set and clear hooks
 * give an item the owning IExecCommand when it enters and set its Parent to null when it leaves.
 * Attributes attach a design-time editor and a type converter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Options
{
    [Editor(typeof (HOptionCollectionEditor), typeof (UITypeEditor))]
    [TypeConverter(typeof (HOptionCollectionTypeConverter))]
    [Serializable]
    public class HOptionCollection : CollectionBaseWithEvents
    {
        /// <summary>
        /// The command given as Parent to every option while it is in this collection; set once by
        /// the constructor.
        /// </summary>
        private readonly IExecCommand _parent;

        internal HOptionCollection(IExecCommand parent)
        {
            _parent = parent;
        }

        #region Collection manipulation

        public int Add(HOption option)
        {
            return List.Add(option);
        }

        public HOption this[int index]
        {
            // Uses `as`, so an element that is not an HOption yields null instead of throwing.
            get { return List[index] as HOption; }
            set { List[index] = value; }
        }

        public bool Contains(HOption option)
        {
            return List.Contains(option);
        }

        public int IndexOf(HOption option)
        {
            return List.IndexOf(option);
        }

        public void Remove(HOption option)
        {
            List.Remove(option);
        }

        public void Insert(int index, HOption option)
        {
            List.Insert(index, option);
        }

        protected override void OnInsertComplete(int index, Object value)
        {
            base.OnInsertComplete(index, value);
            ((HOption) value).Parent = _parent;
        }


        protected override void OnRemoveComplete(int index, Object value)
        {
            base.OnRemoveComplete(index, value);
            ((HOption) value).Parent = null;
        }

        protected override void OnSetComplete(int index, Object oldValue, Object newValue)
        {
            // The old item is detached before the new one is attached, so setting an option at its
            // own index leaves its Parent as _parent.
            base.OnSetComplete(index, oldValue, newValue);
            ((HOption) oldValue).Parent = null;
            ((HOption) newValue).Parent = _parent;
        }

        protected override void OnClear()
        {
            // Runs before the base clears the items, so the enumeration still sees every item and
            // detaches each one.
            foreach (object o in this)
            {
                ((HOption) o).Parent = null;
            }
            base.OnClear();
        }

        #endregion

        /// <summary>
        /// Matches by runtime type, so subclasses of T are included, in collection order; returns
        /// an empty list when none match.
        /// </summary>
        public List<T> CollectOptions<T>() where T : HOption
        {
            List<T> options = new List<T>();
            foreach (HOption opt in this)
            {
                if (opt is T)
                {
                    options.Add((T) opt);
                }
            }
            return options;
        }
    }
}
