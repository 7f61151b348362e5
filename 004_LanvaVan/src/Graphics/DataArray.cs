using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace LanvaVan.Graphics
{
  public class DataArray : List<double>, IDataArray<double>
  {
    public DataArray()
    {
    }

    public DataArray(IList<double> value)
    {
      AddRange(value);
    }

    public DataArray(IList value)
    {
      AddRange(value);
    }

    /// <summary>
    /// Keeps at most nrOfPoints values. Items that are not already doubles are converted one by
    /// one, stopping at value.Count, so a short list gives fewer values. The result still passes
    /// through the validating AddRange.
    /// </summary>
    public DataArray(IList value, int nrOfPoints)
    {
      var listValue = value as IList<double>;
      if (listValue != null)
      {
        AddRange(listValue, nrOfPoints);
      }
      else
      {
        // if value can not be directly casted to list, do the conversion manually.
        IList<double> list = new List<double>();
        for (int i = 0; i < nrOfPoints; i++)
        {
          if (i < value.Count)
            list.Add(Convert.ToDouble(value[i]));
        }
        AddRange(list);
      }
    }

    /// <summary>
    /// The getter returns this same instance, not a copy. The setter replaces the contents without
    /// locking, and null leaves the array empty.
    /// </summary>
    public IList<double> Values
    {
      get
      {
        return this;
      }
      set
      {
        Clear();
        if (value != null)
          AddRange(value);
      }
    }

    public void AddFromTable(DataTable table, string columnName)
    {
      lock (LockObject)
      {
        Clear();

        foreach (DataRow row in table.Rows)
        {
          Add(ValidateValues(row[columnName]));
        }
      }
    }

    /// <summary>
    /// Values are validated into a private array before the lock is taken. Count is clamped, so
    /// asking for 100 of 30 values adds 30.
    /// </summary>
    public void AddRange(IList<double> dataRange, int count)
    {
      count = Math.Min(dataRange.Count, count);
      double[] data = new double[count];

      for (int i = 0; i < count; i++)
        data[i] = ValidateValues(dataRange[i]);

      lock (LockObject)
        base.AddRange(data);
    }

    public void AddRange(IList<double> dataRange)
    {
      AddRange(dataRange, dataRange.Count);
    }

    public void AddRange(IList dataRange)
    {
      double[] data = new double[dataRange.Count];

      // if data range is array of doubles do it faster...
      if (dataRange is double[])
      {
        int i = 0;
        foreach (double d in dataRange)
        {
          data[i++] = ValidateValues(d);
        }
      }
      else
      {
        for (int i = 0; i < dataRange.Count; i++)
          data[i] = ValidateValues(dataRange[i]);
      }

      lock (LockObject)
        base.AddRange(data);
    }

    public void AddPoint(double v)
    {
      lock (LockObject)
        Add(ValidateValues(v));
    }

    private double ValidateValues(object input)
    {
      if (input is DBNull)
        return double.NaN;

      try
      {
        double p = Convert.ToDouble(input);
        return double.IsInfinity(p) ? double.NaN : p;
      }
      catch
      { }

      return double.NaN;
    }

    private double ValidateValues(double input)
    {
      return double.IsInfinity(input) ? double.NaN : input;
    }

    private Object _lockObject;
    public Object LockObject
    {
      get
      {
        if (_lockObject == null)
          _lockObject = new object();

        return _lockObject;
      }
    }

    /// <summary>
    /// The array is sized and filled under the source's lock, so a locking writer cannot change the
    /// count between those two steps.
    /// </summary>
    public static T[] Copy<T>(IDataArray<T> dataArray)
    {
      T[] values;
      lock (dataArray.LockObject)
      {
        values = new T[dataArray.Values.Count];
        dataArray.Values.CopyTo(values, 0);
      }
      return values;
    }


    internal static List<double> MakeList(int count)
    {
      List<double> list = new List<double>(count);
      for (int i = 0; i < count; i++)
        list.Add((double)i);
      return list;
    }

    /// <summary>
    /// Returns v itself when it is already an IList&lt;double&gt; of exactly count items. Otherwise
    /// it converts the first count items, so v must hold at least that many.
    /// </summary>
    internal static IList<double> MakeList(IList v, int count)
    {
      if (v is IList<double> && v.Count == count)
        return (IList<double>)v;

      List<double> list = new List<double>(count);
      for (int i = 0; i < count; i++)
        list.Add(Convert.ToDouble(v[i]));

      return list;
    }
  }
}
