/*
 * Orders key/value pairs by comparing only their values on a named field through FieldComparer, as
 * used to sort the snapshot from LocationManager.GetCollection.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LanvaVan.Utils.General;

namespace LanvaVan.Shared.Database
{
    internal class FieldComparerValue<Tkey, Tvalue>
        : IComparer<KeyValuePair <Tkey, Tvalue>>
    {
        private readonly FieldComparer<Tvalue> _comparer = new FieldComparer<Tvalue>(null, SortOrder.Ascending);

        public FieldComparerValue(string field, SortOrder sortOrder)
        {
            // Replaces the field's default comparer with one for the given field and order.
            _comparer = new FieldComparer<Tvalue>(field, sortOrder);
        }
        
        public int Compare(KeyValuePair<Tkey, Tvalue> x, KeyValuePair<Tkey, Tvalue> y)
        {
            return _comparer.Compare(x.Value, y.Value);
        }
    }
}
