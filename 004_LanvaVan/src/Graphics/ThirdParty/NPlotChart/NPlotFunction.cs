/*
 * Builds a line whose x, y and optional z series come from explicit lists, from ranges produced by
 * the function, or from another series fed through the function. Each constructor stores the
 * function, then runs Generate2D or Generate3D. Those resolve the series in dependency order and
 * hand them to the virtual SetInternalDrawable, which creates the line item and pen. Any relation
 * combination that leaves a series unresolved throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Maths;
using System.Collections;
using System.Drawing;
using LanvaVan.NPlot;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
  public class NPlotFunction : NPlotLine
  {
    #region Fields

    private LanvaVan.Maths.ResultFunction<double> _function;

    #endregion

    #region Properties

    public ResultFunction<double> Function
    {
      get { return _function; }
      set { _function = value; }
    }

    #endregion

    #region Constructors

    public NPlotFunction(FunctionRelationX relationX, FunctionRelationY relationY, List<double> xList, List<double> yList, LanvaVan.Maths.ResultFunction<double> function)
      : base("function")
    {
      // Must be set before generating, because the range and derived series read Function.
      _function = function;

      Generate2D(relationX, relationY, xList, yList);
    }

    public NPlotFunction(FunctionRelationX relationX, FunctionRelationY relationY, FunctionRelationZ relationZ, 
      List<double> xList, List<double> yList, List<double> zList, 
      LanvaVan.Maths.ResultFunction<double> function)
      : base("function")
    {
      _function = function;

      Generate3D(relationX, relationY, relationZ, xList, yList, zList);
    }

    #endregion

    #region Methods

    private void Generate2D(FunctionRelationX relationX, FunctionRelationY relationY,IList<double> xList, IList<double> yList) 
    {
      DataArray x = null;
      DataArray y = null;

      // Y is resolved before X so that a FromY x can use it. If x is FromY and y is FromX, neither
      // gets a value and the method throws.
      if (relationY == FunctionRelationY.List)
        y = new DataArray(yList);
      else if (relationY == FunctionRelationY.Range)
        y = new DataRange(Function);

      if (relationX == FunctionRelationX.List)
        x = new DataArray(xList);
      else if (relationX == FunctionRelationX.Range)
        x = new DataRange(Function);

      if (relationX == FunctionRelationX.FromY && y != null)
        x = new DataFunction(Function, y);
      if (relationY == FunctionRelationY.FromX && x != null)
        y = new DataFunction(Function, x);

      if (x == null || y == null)
        throw new Exception("Not supported function relation");

      // Even the 2-D line gets a third series, a DataRange built from 0, 0 and x's count.
      DataArray z = new DataRange(0, 0, x.Count);

      SetInternalDrawable(x, y, z);
    }

    private void Generate3D(FunctionRelationX relationX, FunctionRelationY relationY, FunctionRelationZ relationZ, IList<double> xList, IList<double> yList, IList<double> zList) 
    {
      DataArray x = null;
      DataArray y = null;
      DataArray z = null;

      // Lists and ranges come first, so the derived series below have their inputs.
      if (relationX == FunctionRelationX.List)
        x = new DataArray(xList);
      else if (relationX == FunctionRelationX.Range)
        x = new DataRange(Function);

      if (relationY == FunctionRelationY.List)
        y = new DataArray(yList);
      else if (relationY == FunctionRelationY.Range)
        y = new DataRange(Function);

      if (relationZ == FunctionRelationZ.List)
        z = new DataArray(zList);
      else if (relationZ == FunctionRelationZ.Range)
        z = new DataRange(Function);

      // A one-step chain is allowed. With x FromY, y FromZ and z List, y is computed from z and
      // then x from y.
      if (relationX == FunctionRelationX.FromY)
      {
        if (y == null && relationY == FunctionRelationY.FromZ && z != null)
          y = new DataFunction(Function, z);
        if (y != null)
          x = new DataFunction(Function, y);
      }
      else if (relationX == FunctionRelationX.FromZ)
      {
        if (z == null && relationZ == FunctionRelationZ.FromY && y != null)
          z = new DataFunction(Function, y);
        if (z != null)
          x = new DataFunction(Function, z);
      }

      if (relationY == FunctionRelationY.FromX)
      {
        if (x != null)
          y = new DataFunction(Function, x);
      }
      else if (relationY == FunctionRelationY.FromZ)
      {
        if (z == null && relationZ == FunctionRelationZ.FromX && x != null)
          z = new DataFunction(Function, x);
        if (z != null && y == null)
          y = new DataFunction(Function, z);
      }

      if (relationZ == FunctionRelationZ.FromX)
      {
        if (x != null && z == null)
          z = new DataFunction(Function, x);
      }
      else if (relationZ == FunctionRelationZ.FromY)
      {
        if (y != null && z == null)
          z = new DataFunction(Function, y);
      }

      // Two-input relations are resolved last, after every single-input series they may need.
      // Their point count comes from the first input.
      if (relationX == FunctionRelationX.FromYandZ)
      {
        if (y != null && z != null)
          x = new DataFunction(Function, y, z, y.Count);
      }

      if (relationY == FunctionRelationY.FromXandZ)
      {
        if (x != null && z != null)
          y = new DataFunction(Function, x, z, x.Count);
      }

      if (relationZ == FunctionRelationZ.FromXandY)
      {
        if (x != null && y != null)
          z = new DataFunction(Function, x, y, x.Count);
      }
      // A cycle such as x FromY, y FromZ, z FromX leaves all three null and ends here in an
      // exception.
      if (x == null || y == null || z == null)
        throw new Exception("Not supported function relation");

      SetInternalDrawable(x, y, z);
    }

    /// <summary>
    /// Called from the constructor, so an override runs before any subclass constructor body. The
    /// pen uses Color and LineSize as they are at that moment.
    /// </summary>
    protected virtual void SetInternalDrawable(DataArray x, DataArray y, DataArray z)
    {
      InternalDrawable = new LineItem(x.Values, y.Values,z.Values);
      LineItem.Pen = new Pen(Color, LineSize);
    }

    #endregion
  }
}
