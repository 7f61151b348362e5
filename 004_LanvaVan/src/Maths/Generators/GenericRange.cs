/*
 * Wraps a generic collection of T and turns it into text. Count reports zero when no collection is
 * set. ToString joins each element's text with "; " in enumeration order, and returns an empty
 * string for a null or empty collection.
 */
using System;

using LanvaVan.Utils;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Maths.Generators
{
    [Serializable()]
    [Obsolete("Wonder if it is used, if not remove",true)]
    public class GenericRange<T>
    {
        private GenericCollection<T> _collection;

        public GenericRange(GenericCollection<T> collection)
        {
            _collection = collection;
        }

        public GenericCollection<T> RangeCollection
        {
            get { return _collection; }
            set { _collection = value; }
        }

        public int Count
        {
            get {
                if (_collection == null)
                {
                    return 0;
                }
                return _collection.Count; 
            }
        }

        public override string ToString()
        {
            string s = string.Empty;
            if (_collection != null)
            {
                foreach (T o in _collection)
                {
                    // An empty s marks the first element, so if the first element's text is empty,
                    // the next one gets no leading separator: "", "b" yields "b".
                    if (s == string.Empty)
                    {
                        s = o.ToString();
                    }
                    else
                    {
                        s = s + "; " + o;
                    }
                }
            }
            return s;
        }
    }
}
