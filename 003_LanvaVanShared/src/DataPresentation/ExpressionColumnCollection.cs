/*
 * Keeps a list of ExpressionColumn objects with distinct names and raises collection-level events
 * for them. Add skips a column whose name is already present. Otherwise it subscribes to the
 * column's name, expression and unit change events and raises ExpressionColumnAdded. Remove
 * unsubscribes and raises ExpressionColumnRemoved. Each change relayed from a column is raised as
 * ExpressionColumnChanged, carrying that column.
 */
using System;
using System.Collections;

namespace LanvaVan.Shared.DataPresentation
{
  public class ExpressionColumnCollection : CollectionBase
  {
    public event EventHandler ExpressionColumnAdded ;
    public event EventHandler ExpressionColumnRemoved ;
    public event EventHandler ExpressionColumnChanged;
    /// <summary>
    /// The "as" cast yields null for an item that is not an ExpressionColumn.
    /// </summary>
    public ExpressionColumn this [int index]
    {
      get
      {
        return List[index] as ExpressionColumn;
      }
    }
    /// <summary>
    /// Linear search that returns the first column with an exactly equal name, or null if there is
    /// none.
    /// </summary>
    public ExpressionColumn this [string name]
    {
      get
      {
        foreach(ExpressionColumn column in List)
        {
          if (column.Name == name) return column;
        }
        return null;
      }
    }

    public int Add(ExpressionColumn item)
    {
      int result;
      // The name lookup is what keeps names distinct when columns are added.
      if (this[item.Name] == null)
      {
        result = List.Add(item);
      }
      else
      {
        // For a duplicate the caller gets -1, with no subscription and no Added event.
        result = -1;
      }
      if (result != -1)
      {
        item.NameChanged += expressionColumn_Changed;
        item.ExpressionChanged += expressionColumn_Changed;
        item.UnitChanged += expressionColumn_Changed;
        OnExpressionColumnAdded(new ExpressionColumnEventArgs(item));
      }
      return result;
    }
    public void Remove(ExpressionColumn item)
    {
        List.Remove(item);
        item.NameChanged -= expressionColumn_Changed;
        item.ExpressionChanged -= expressionColumn_Changed;
        item.UnitChanged -= expressionColumn_Changed;
      OnExpressionColumnRemoved(new ExpressionColumnEventArgs(item));
    }

    protected void OnExpressionColumnAdded(EventArgs e)
    {
      if (ExpressionColumnAdded != null)
      {
        ExpressionColumnAdded(this,e);
      }
    }

    protected void OnExpressionColumnRemoved(EventArgs e)
    {
      if (ExpressionColumnRemoved != null)
      {
        ExpressionColumnRemoved(this,e);
      }
    }
    protected void OnExpressionColumnChanged(EventArgs e)
    {
        if (ExpressionColumnChanged != null)
        {
            ExpressionColumnChanged(this, e);
        }
    }

    /// <summary>
    /// Shared handler for all three column events; the changed column is taken from sender.
    /// </summary>
    void expressionColumn_Changed(object sender, EventArgs e)
    {
        OnExpressionColumnChanged(new ExpressionColumnEventArgs((ExpressionColumn)sender));
    }
  }
}
