/*
 * Generic handler signature passing a sender and GenericCollectionEventArgs of type T.
 */
using LanvaVan.Utils.Collections;

namespace LanvaVan.Utils
{
	public delegate void PassGenericCollectionEventThreadSafeDelegate<T>(object sender, GenericCollectionEventArgs<T> e);
}
