/*
 * Converts marker styles both ways between the NPlot library's MarkerType and the application's
 * PointStyle. The static using lets MarkerType appear without its Marker prefix. The 21 listed
 * pairs mirror each other in the two switches, so every listed style survives a round trip.
 */
using static LanvaVan.NPlot.Marker;
using System.Drawing;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
  /// <summary>
  /// Holds only static conversion methods and no state.
  /// </summary>
  public class PointStyleConvert
  {
    /// <summary>
    /// Internal, unlike the reverse conversion, so only this assembly can call it.
    /// </summary>
    internal static PointStyle ToPointStyle(MarkerType pointStyle)
    {
      switch (pointStyle)
      {
        // Names match except HorizontalCross to Plus, DiagonalCross to Cross and CircleFilled to
        // Dot.
        case MarkerType.HorizontalCross:
          return PointStyle.Plus;
        case MarkerType.DiagonalCross:
          return PointStyle.Cross;
        case MarkerType.CircleFilled:
          return PointStyle.Dot;
        case MarkerType.Star:
          return PointStyle.Star;
        case MarkerType.TriangleUp:
          return PointStyle.TriangleUp;
        case MarkerType.TriangleDown:
          return PointStyle.TriangleDown;
        case MarkerType.Pyramid:
          return PointStyle.Pyramid;
        case MarkerType.UpsidedownPyramid:
          return PointStyle.UpsidedownPyramid;
        case MarkerType.Square:
          return PointStyle.Square;
        case MarkerType.SquareFilled:
          return PointStyle.SquareFilled;
        case MarkerType.Circle:
          return PointStyle.Circle;
        case MarkerType.Diamond:
          return PointStyle.Diamond;
        case MarkerType.DiamondFilled:
          return PointStyle.DiamondFilled;
        case MarkerType.Diabolo:
          return PointStyle.Diabolo;
        case MarkerType.DiaboloFilled:
          return PointStyle.DiaboloFilled;
        case MarkerType.FlagUp:
          return PointStyle.FlagUp;
        case MarkerType.FlagUpFilled:
          return PointStyle.FlagUpFilled;
        case MarkerType.FlagDown:
          return PointStyle.FlagDown;
        case MarkerType.FlagDownFilled:
          return PointStyle.FlagDownFilled;
        case MarkerType.ArrowUp:
          return PointStyle.ArrowUp;
        case MarkerType.ArrowDown:
          return PointStyle.ArrowDown;
        // Any unlisted marker becomes Cross, which converts back to DiagonalCross, so such a value
        // round-trips as DiagonalCross rather than itself.
        default:
          return PointStyle.Cross;
      }
    }

    /// <summary>
    /// Public mirror of ToPointStyle, with the same 21 pairs reversed.
    /// </summary>
    public static MarkerType ToNPlotPointStyle(PointStyle pointStyle)
    {
      switch (pointStyle)
      {
        case PointStyle.Plus:
          return MarkerType.HorizontalCross;
        case PointStyle.Cross:
          return MarkerType.DiagonalCross;
        case PointStyle.Dot:
          return MarkerType.CircleFilled;
        case PointStyle.Star:
          return MarkerType.Star;
        case PointStyle.TriangleUp:
          return MarkerType.TriangleUp;
        case PointStyle.TriangleDown:
          return MarkerType.TriangleDown;
        case PointStyle.Pyramid:
          return MarkerType.Pyramid;
        case PointStyle.UpsidedownPyramid:
          return MarkerType.UpsidedownPyramid;
        case PointStyle.Square:
          return MarkerType.Square;
        case PointStyle.SquareFilled:
          return MarkerType.SquareFilled;
        case PointStyle.Circle:
          return MarkerType.Circle;
        case PointStyle.Diamond:
          return MarkerType.Diamond;
        case PointStyle.DiamondFilled:
          return MarkerType.DiamondFilled;
        case PointStyle.Diabolo:
          return MarkerType.Diabolo;
        case PointStyle.DiaboloFilled:
          return MarkerType.DiaboloFilled;
        case PointStyle.FlagUp:
          return MarkerType.FlagUp;
        case PointStyle.FlagUpFilled:
          return MarkerType.FlagUpFilled;
        case PointStyle.FlagDown:
          return MarkerType.FlagDown;
        case PointStyle.FlagDownFilled:
          return MarkerType.FlagDownFilled;
        case PointStyle.ArrowUp:
          return MarkerType.ArrowUp;
        case PointStyle.ArrowDown:
          return MarkerType.ArrowDown;
        // Any unlisted style becomes DiagonalCross. Together with the fallback above, an unknown
        // value in either direction settles on the Cross and DiagonalCross pair.
        default:
          return MarkerType.DiagonalCross;
      }
    }
  }
}
