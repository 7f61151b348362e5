using System;

namespace LanvaVan.Shared.DataPresentation
{
  /// <summary>
  /// A calculated column of the data view: its name, the expression it is calculated with and the
  /// unit of its values. Each of them raises its own changed event when it gets a new value.
  /// </summary>
  [Serializable]
  public class ExpressionColumn
  {
    private string _name;
    private string _expression;
    private string _unit;

    [field: NonSerialized]
    public event EventHandler NameChanged;
    [field: NonSerialized]
    public event EventHandler ExpressionChanged;
    [field: NonSerialized]
    public event EventHandler UnitChanged;

    public ExpressionColumn(string name, string expression, string unit)
    {
      _name = name;
      _expression = expression;
      _unit = unit;
    }

    public string Name
    {
      get { return _name; }
      set
      {
        if (_name == value) return;
        _name = value;
        if (NameChanged != null)
          NameChanged(this, new ExpressionColumnEventArgs(this));
      }
    }

    public string Expression
    {
      get { return _expression; }
      set
      {
        if (_expression == value) return;
        _expression = value;
        if (ExpressionChanged != null)
          ExpressionChanged(this, new ExpressionColumnEventArgs(this));
      }
    }

    public string Unit
    {
      get { return _unit; }
      set
      {
        if (_unit == value) return;
        _unit = value;
        if (UnitChanged != null)
          UnitChanged(this, new ExpressionColumnEventArgs(this));
      }
    }

    public override string ToString()
    {
      return _name;
    }
  }
}
