/*
 * Contract for a growable array of plot values. It can be filled from a DataTable column, from a
 * typed or untyped list, or one point at a time, and LockObject is the object to lock on when
 * sharing it.
 */
using System.Collections.Generic;
using System.Collections;
using System.Data;

namespace LanvaVan.Graphics
{
    public interface IDataArray<T>
    {
        void Clear();
        void AddFromTable(DataTable table, string columnName);
        IList<T> Values { get; set;}
        void AddRange(IList<T> dataRange);
        void AddRange(IList<T> dataRange,int count);
        void AddRange(IList dataRange);
        void AddPoint(T value);
        object LockObject { get;}        
    }
}
