/*
 * Captures an object's public property values by reflection into a name-to-value dictionary, then
 * lays several captures side by side in a DataTable. The constructor fills the dictionary through
 * TakeSnapshot. CompareSnapshots builds one column per snapshot and one row per property name
 * found in any of them, writing "-" where a snapshot lacks the name or could not read it. The
 * static Instance dictionary is created on first access.
 */
namespace LanvaVan.Utils.ComponentModel
{
  using System.Linq;
  using System.Collections.Generic;
  using System.Data;

  public class Snapshot
  {
    private static Dictionary<object, List<Snapshot>> _instance;
    public static Dictionary<object, List<Snapshot>> Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new Dictionary<object, List<Snapshot>>();
        }
        return _instance;
      }
    }

    public Snapshot(object obj = null, string name = null)
    {
      this.Name = name;
      if (obj != null)
      {
        this.Pixels = TakeSnapshot(obj);
        // A null or empty name falls back to the object's ToString(), which becomes the column
        // header in comparisons.
        if (string.IsNullOrEmpty(name))
        {
          this.Name = obj.ToString();
        }
      }
      else
      {
        this.Pixels = new Dictionary<string, object>();
      }
    }

    public string Name { get; set; }

    public static Snapshot Create(object obj)
    {
      return new Snapshot(obj);
    }

    protected Dictionary<string, object> Pixels { get; private set; }

    private static object GetValue(object obj, string name)
    {
      try
      {
        // Any failure, such as a missing property, an indexed property read without arguments or a
        // throwing getter, yields "-" instead of an exception.
        return obj.GetType().GetProperty(name).GetValue(obj, null);
      }
      catch
      {
        return "-";
      }
    }

    private object GetValue(string name)
    {
      if (Pixels.ContainsKey(name))
      {
        return Pixels[name];
      }
      return "-";
    }

    public DataTable CompareSnapshot(params Snapshot[] snapshots)
    {
      List<Snapshot> allSnapshots = new List<Snapshot>() { this };
      allSnapshots.AddRange(snapshots);
      return CompareSnapshots(allSnapshots.ToArray());
    }

    public static DataTable CompareSnapshots(params Snapshot[] snapshots)
    {
      IEnumerable<string> allPropertyNames = new List<string>();
      foreach (var item in snapshots)
      {
        // Union drops duplicates and keeps the order of first appearance, so a property shared by
        // all snapshots gets only one row.
        allPropertyNames = allPropertyNames.Union(item.Pixels.Keys);
      }

      DataTable table = new DataTable();
      table.Columns.Add("Names");
      foreach (var s in snapshots)
      {
        if (table.Columns.Contains(s.Name))
        {
          // With two snapshots named "A", the columns are Names and A (count 2), so the second is
          // renamed "A_2"; this also changes that snapshot's Name.
          s.Name = string.Format("{0}_{1}", s.Name, table.Columns.Count);
        }
        table.Columns.Add(s.Name);
      }
      foreach (var name in allPropertyNames)
      {
        List<object> cells = new List<object>();
        cells.Add(name);
        foreach (var s in snapshots)
        {
          cells.Add(s.GetValue(name));
        }
        table.Rows.Add(cells.ToArray());
      }
      return table;
    }

    private static IEnumerable<string> GetAllPropertyNames(params object[] objects)
    {
      IEnumerable<string> allPropertyNames = new List<string>();
      foreach (var obj in objects)
      {
        allPropertyNames = allPropertyNames.Union(from p in obj.GetType().GetProperties() select p.Name);
      }
      return allPropertyNames;
    }

    private static Dictionary<string, object> TakeSnapshot(object obj)
    {
      Dictionary<string, object> snapshot = new Dictionary<string, object>();
      foreach (string name in GetAllPropertyNames(obj))
      {
        // Union already yields each name once, so Add does not meet a duplicate key.
        snapshot.Add(name, GetValue(obj, name));
      }
      return snapshot;
    }
  }
}
