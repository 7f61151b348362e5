/*
 * Generic handler signature passing a sender and key-typed, value-typed
 * GenericDictionaryEventArgs.
 */
using LanvaVan.Utils.Collections;

namespace LanvaVan.Utils
{
	public delegate void PassGenericDictionaryEventThreadSafeDelegate<TKey, TValue>(object sender, GenericDictionaryEventArgs<TKey, TValue> e);
}
