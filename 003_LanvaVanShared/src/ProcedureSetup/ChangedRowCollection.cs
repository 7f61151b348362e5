/*
 * Collects tree rows in insertion order through Add, which skips nulls and rows already held, and
 * refreshes the children of every held row in one call by passing the same reload and recursion
 * flags to each.
 */
using System;
using System.Collections;
using Infralution.Controls.VirtualTree;

namespace LanvaVan.Shared.ProcedureSetup
{
    internal class ChangedRowCollection : CollectionBase
    {
        //indexer
        public Row this[int index]
        {
            get { return List[index] as Row; }
            // The setter stores any value at that index without the null and duplicate checks that
            // Add makes.
            set { List[index] = value; }
        }

        //methods
        public int Add(Row row)
        {
            //check for nulls
            if (row == null)
                return -1;
            //check if already contains the row
            if (List.Contains(row))
                return List.IndexOf(row);
            return List.Add(row);
        }
        public bool Contains(Row row)
        {
            return List.Contains(row);
        }
        public void UpdateChildren(bool reloadChildren, bool recursive)
        {
            // Rows are refreshed in index order.
            for (int count = 0; count < Count; count++)
                this[count].UpdateChildren(reloadChildren, recursive);
        }
    }
}
