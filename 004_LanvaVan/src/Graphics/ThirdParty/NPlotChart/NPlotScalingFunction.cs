/*
 * Function line that passes every argument to NPlotFunction unchanged. It overrides
 * SetInternalDrawable with the same line-item and pen construction, and the base constructor calls
 * that override before this class's empty constructor body.
 */
using System.Collections.Generic;
using LanvaVan.Maths;
using System.Drawing;
using LanvaVan.NPlot;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
  public class NPlotScalingFunction : NPlotFunction
  {
    public NPlotScalingFunction(FunctionRelationX relationX, FunctionRelationY relationY, List<double> xList, List<double> yList, LanvaVan.Maths.ResultFunction<double> function)
      : base(relationX, relationY, xList, yList, function)
    {
    }

    public NPlotScalingFunction(FunctionRelationX relationX, FunctionRelationY relationY, FunctionRelationZ relationZ, List<double> xList, List<double> yList, List<double> zList, LanvaVan.Maths.ResultFunction<double> function)
      : base(relationX, relationY, relationZ, xList, yList, zList, function)
    {
    }

    /// <summary>
    /// Builds the LineItem from the three series' values, with a pen taken from Color and LineSize.
    /// </summary>
    protected override void SetInternalDrawable(DataArray x, DataArray y, DataArray z)
    {
      InternalDrawable = new LineItem(x.Values, y.Values, z.Values);
      LineItem.Pen = new Pen(Color, LineSize);
    }
  }
}
