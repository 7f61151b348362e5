/*
 * Holds a single ObjectCollectionWithEvents reference, set at construction and replaceable later
 * through Collection.
 */
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Maths.Generators
{
    public class CollectionContainer
    {
        private ObjectCollectionWithEvents _collection;

        public CollectionContainer(ObjectCollectionWithEvents collection)
        {
            _collection = collection;
        }

        public ObjectCollectionWithEvents Collection
        {
            get { return _collection; }
            // No null check is made, so null can be stored.
            set { _collection = value; }
        }

    }
}
