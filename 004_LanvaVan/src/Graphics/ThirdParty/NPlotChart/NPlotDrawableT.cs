/*
 * Generic holder that pairs a wrapped chart object of type T with a name, axis placement and
 * display settings such as color, marker size, line width and marker style. Every property is a
 * plain store with no events. InternalDrawableObject returns the same wrapped object untyped, for
 * callers that don't know T.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using LanvaVan.NPlot;


namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
  [Serializable]
  public class NPlotDrawable<T> : IPlotDrawable
  {
    #region Fields

    /// <summary>
    /// Holds the default of T until assigned through InternalDrawable.
    /// </summary>
    private T _internalDrawable;

    /// <summary>
    /// Fixed at construction, with no setter.
    /// </summary>
    private readonly string _name;

    /// <summary>
    /// Defaults are bottom, left and front axes, black, point size 3 and line size 1. PointStyle
    /// starts at its enum default and ScaleAxes at false.
    /// </summary>
    private PlotSurface.XAxisPosition _xAxisPosition = PlotSurface.XAxisPosition.Bottom;
    private PlotSurface.YAxisPosition _yAxisPosition = PlotSurface.YAxisPosition.Left;
    private PlotSurface.ZAxisPosition _zAxisPosition = PlotSurface.ZAxisPosition.Front;

    private Color _color = Color.Black;
    private int _pointSize = 3;
    private int _lineSize = 1;

    private PointStyle _pointStyle;
    private bool _scaleAxes;

    #endregion

    #region Constructor

    public NPlotDrawable(string name)
    {
      _name = name;
    }

    #endregion

    #region Properties

    public T InternalDrawable
    {
      get { return _internalDrawable; }
      set { _internalDrawable = value; }
    }

    public object InternalDrawableObject
    {
      get { return _internalDrawable; }
    }

    public string Name
    {
      get { return _name; }
    }

    public PlotSurface.XAxisPosition XAxisPosition
    {
      get { return _xAxisPosition; }
      set { _xAxisPosition = value; }
    }

    public PlotSurface.YAxisPosition YAxisPosition
    {
      get { return _yAxisPosition; }
      set { _yAxisPosition = value; }
    }

    public PlotSurface.ZAxisPosition ZAxisPosition
    {
      get { return _zAxisPosition; }
      set { _zAxisPosition = value; }
    }

    [DisplayName("Point color")]
    [Description("Color")]
    public virtual Color Color
    {
      get { return _color; }
      set { _color = value; }
    }

    [DisplayName("Point size")]
    [Description("Size of marker [0 or higher]")]
    public virtual int PointSize
    {
      // Any int is stored as given; nothing here checks the range named in the description.
      get { return _pointSize; }
      set { _pointSize = value; }
    }

    [DisplayName("Line size")]
    [Description("Thickness of line [0 or higher]")]
    public virtual int LineSize
    {
      get { return _lineSize; }
      set { _lineSize = value; }
    }

    [DisplayName("Point style")]
    [Description("Marker type")]
    public virtual PointStyle PointStyle
    {
      get { return _pointStyle; }
      set { _pointStyle = value; }
    }

    public bool ScaleAxes
    {
      get { return _scaleAxes; }
      set { _scaleAxes = value; }
    }

    #endregion
  }
}
