/*
 * Event data that carries the ExpressionColumn an ExpressionColumnCollection event refers to; the
 * setter lets a handler replace it.
 */
using System;

namespace LanvaVan.Shared.DataPresentation
{
  public class ExpressionColumnEventArgs : EventArgs
  {
    private ExpressionColumn _expressionColumn;

    public ExpressionColumnEventArgs(ExpressionColumn expressioncolumn)
    {
      _expressionColumn = expressioncolumn;
    }

    public ExpressionColumn ExpressionColumn
    {
      get
      {
        return _expressionColumn;
      }
      set
      {
        _expressionColumn = value;
      }
    }
  }
}
