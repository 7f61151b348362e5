/*
 * Wraps an ObjectCollectionWithEvents and renders it as text. ToString joins each element with ";
 * " in enumeration order, and returns an empty string when the collection is null or empty.
 */
using System;

using LanvaVan.Utils;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Maths.Generators
{
    [Serializable]
    public class Range
    {
        
        private ObjectCollectionWithEvents _collection;

        public Range(ObjectCollectionWithEvents collection)
        {
            _collection = collection;
        }

        public ObjectCollectionWithEvents RangeCollection
        {
            get { return _collection; }
            set { _collection = value; }
        }

        public int Count
        {
            get { return _collection.Count; }
        }

        public override string ToString()
        {
            string s = string.Empty;
            if (_collection != null)
            {
                foreach (object o in _collection)
                {
                    if (s == string.Empty)
                    {
                        s = o.ToString();
                    }
                    else
                    {
                        // String concatenation converts o to text itself, so a null element after
                        // the first adds only the separator.
                        s = s + "; " + o;
                    }
                }
            }
            return s;
        }
    }
}
