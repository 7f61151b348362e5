/*
 * Handler signature passing a sender and DictionaryChangeEventArgs through a single delegate.
 */
using LanvaVan.Utils.Collections;

namespace LanvaVan.Utils
{
    public delegate void PassDictionaryEventThreadSafeDelegate(object sender, DictionaryChangeEventArgs e);
}
