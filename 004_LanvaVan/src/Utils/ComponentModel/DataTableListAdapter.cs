/*
 * Builds a DataTable from named lists, one column per list and one row per index, after AddList
 * has registered each list under its column name. CreateDataTable makes as many rows as the
 * longest list has items, and CreateDataRow pads shorter lists with empty strings.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

#endregion

namespace LanvaVan.Utils.ComponentModel
{
  public class DataTableListAdapter
  {
    private Dictionary<string, IList> Lists
    {
      get { return _lists; }
      set { _lists = value; }
    }

    /// <summary>
    /// Throws on a name that was already added, because Dictionary.Add rejects duplicate keys.
    /// </summary>
    public void AddList(string uniqueColumnName, IList list)
    {
      Lists.Add(uniqueColumnName, list);
    }

    public IList GetList(string uniqueColumnName)
    {
      return Lists[uniqueColumnName];
    }

    public IList<T> GetList<T>(string uniqueColumnName)
    {
      // Returns null when the stored list does not implement IList<T>.
      return Lists[uniqueColumnName] as IList<T>;
    }

    public DataTable CreateDataTable()
    {
      var result = new DataTable();
      foreach (string key in Lists.Keys)
      {
        result.Columns.Add(key);
      }

      int maxCount = 0;
      foreach (var list in Lists.Values)
      {
        maxCount = Math.Max(maxCount, list.Count);
      }

      for (int i = 0; i < maxCount; i++)
      {
        result.Rows.Add(CreateDataRow(i));
      }

      return result;
    }

    private object[] CreateDataRow(int index)
    {
      var result = new List<object>();
      // Values enumerate in the same order as Keys, so each value lands under the column that
      // CreateDataTable added for its list.
      foreach (IList item in Lists.Values)
      {
        if (index < item.Count)
        {
          result.Add(item[index]);
        }
        else
        {
          result.Add("");
        }
      }
      return result.ToArray();
    }

    private Dictionary<string, IList> _lists = new Dictionary<string, IList>();
  }
}
