/*
 * Holds one chart axis's display and scale settings for a plot host, and turns tick values into
 * text. Most setters store a changed value and pass a key/value pair to OnSettingChanged. That
 * method forwards it to SettingChanged subscribers unless the host's IgnoreEvents is set. Enabled
 * raises its own EnabledChanged instead, with no host check, and AxisType asks the host to refresh
 * before notifying. Number settings live in a NumberFormatter built by Init, which the digit and
 * style properties read through. GetFormattedStringWithTrailingZeroes picks a formatting path from
 * the axis type and that formatter's style.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;

using LanvaVan.NPlot;

using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
using LanvaVan.Graphics;

namespace LanvaVan.Graphics.ThirdParty.NPlotChart
{
  [Serializable]
  public class NPlotAxis : IEcoAxis
  {
    #region Fields

    /// <summary>
    /// Plot host. OnSettingChanged reads its IgnoreEvents once a handler is attached, and the
    /// AxisType setter calls its Refresh directly.
    /// </summary>
    readonly IPeldaDor _nplot;

    /// <summary>
    /// No constructor or Init sets this, so a new axis starts disabled until Enabled is assigned.
    /// </summary>
    bool _enabled;
    string _label;
    Color _labelColor;
    Font _labelFont;
    Color _axisColor;
    Color _tickTextColor;
    float _tickTextAngle;
    Font _tickTextFont;
    bool _showLabel = true;
    AxisType _axisType;
    ScaleMode _scaleMode;
    bool _reversed;
    AxisPosition _position;
    double _scaleMinValue;
    double _scaleMaxValue;
    /// <summary>
    /// Both expand limits start as NaN. The ScaleMinValue and ScaleMaxValue setters overwrite them
    /// with the same value. The Expand setters can then change them alone, without raising any
    /// event.
    /// </summary>
    double _scaleMinValueExpand;
    double _scaleMaxValueExpand;
    NumberFormatter _numberFormatter;

    #endregion

    #region Constructor

    /// <summary>
    /// Parameterless constructor leaves _nplot null, so OnSettingChanged would throw; it exists for
    /// XML serialization.
    /// </summary>
    public NPlotAxis()
    {
      Init();
    }

    /// <summary>
    /// The chained constructor runs first and makes all three colors black. The Init call here
    /// rebuilds the fonts, formatter and scale fields again, but touches no color, so the colors
    /// stay black.
    /// </summary>
    public NPlotAxis(IPeldaDor nplot) : this(nplot, Color.Black)
    {
      _nplot = nplot;

      Init();
    }

    /// <summary>
    /// Init touches no color field and no tick angle, so these assignments give them their starting
    /// values. The parameterless constructor skips them and leaves the colors at their default.
    /// </summary>
    public NPlotAxis(IPeldaDor nplot, Color defaultColor)
    {
      _nplot = nplot;

      Init();

      _axisColor = defaultColor;
      _labelColor = defaultColor;
      _tickTextColor = defaultColor;
      _tickTextAngle = 0.0f;
    }

    /// <summary>
    /// Creates new fonts and a new formatter on every call. Defaults: a linear axis, an empty
    /// label, 12-pixel Arial for the label and 10-pixel for tick text, and general format with an
    /// SI provider and 7 significant digits (1 to 20 allowed). Scaling is auto, with NaN limits.
    /// </summary>
    void Init()
    {
      var fontFamily = new FontFamily("Arial");

      _axisType = AxisType.Linear;

      _label = string.Empty;
      _labelFont = new Font(fontFamily, 12, FontStyle.Regular, GraphicsUnit.Pixel);

      _numberFormatter = new NumberFormatter();
      _numberFormatter.FormatStyle = NumberFormatter.Style.General;
      _numberFormatter.CustomFormatProvider = new SIFormat();
      _numberFormatter.MinSignificantDigits = 1;
      _numberFormatter.MaxSignificantDigits = 20;
      _numberFormatter.NumberSignificantDigits = 7;

      _position = AxisPosition.Minimum;
      _reversed = false;

      _scaleMode = ScaleMode.Auto;
      _scaleMinValue = Double.NaN;
      _scaleMinValueExpand = Double.NaN;
      _scaleMaxValue = Double.NaN;
      _scaleMaxValueExpand = Double.NaN;

      _tickTextFont = new Font(fontFamily, 10, FontStyle.Regular, GraphicsUnit.Pixel);
    }

    #endregion

    #region General

    public bool Enabled
    {
      get { return _enabled; }
      set
      {
        // Raises only on a real change, and EnabledChanged is not gated by the host's
        // IgnoreEvents.
        if (_enabled != value)
        {
          _enabled = value;
          OnEnabledChanged(EventArgs.Empty);
        }
      }
    }

    public bool ShowLabel
    {
      get { return _showLabel; }
      set
      {
        if (value == _showLabel)
          return;

        _showLabel = value;
        OnSettingChanged(new KeyValueEventArgs("ShowLabel", value));
      }
    }

    public string Label
    {
      get { return _label; }
      set
      {
        // Null is stored as an empty string, so the getter never returns null. Assigning null over
        // an empty label raises nothing.
        if (value == null)
          value = string.Empty;

        if (value == _label)
          return;

        _label = value;
        OnSettingChanged(new KeyValueEventArgs("Label", value));
      }
    }

    public Color LabelColor
    {
      get { return _labelColor; }
      set
      {
        if (_labelColor != value)
        {
          _labelColor = value;
          OnSettingChanged(new KeyValueEventArgs("LabelColor", value));
        }
      }
    }

    public Font LabelFont
    {
      get { return _labelFont; }
      set
      {
        if (_labelFont != value)
        {
          _labelFont = value;
          OnSettingChanged(new KeyValueEventArgs("LabelFont", value));
        }
      }
    }

    /// <summary>
    /// Gets or sets the axis color.
    /// </summary>
    /// <value>
    /// The color of the axis.
    /// </value>
    public Color AxisColor
    {
      get { return _axisColor; }
      set
      {
        if (_axisColor != value)
        {
          _axisColor = value;
          OnSettingChanged(new KeyValueEventArgs("AxisColor", value));
        }
      }
    }

    public Color TickTextColor
    {
      get { return _tickTextColor; }
      set
      {
        if (_tickTextColor != value)
        {
          _tickTextColor = value;
          OnSettingChanged(new KeyValueEventArgs("TickTextColor", value));
        }
      }
    }

    public float TickTextAngle
    {
      get { return _tickTextAngle; }
      set
      {
        if (value == _tickTextAngle)
          return;

        _tickTextAngle = value;
        OnSettingChanged(new KeyValueEventArgs("TickTextAngle", value));
      }
    }

    public Font TickTextFont
    {
      get { return _tickTextFont; }
      set
      {
        if (_tickTextFont != value)
        {
          _tickTextFont = value;
          OnSettingChanged(new KeyValueEventArgs("TickTextFont", value));
        }
      }
    }

    #endregion


    #region Axis

    /// <summary>
    /// Gets or sets the type of the axis.
    /// </summary>
    /// <value>
    /// The type of the axis.
    /// </value>
    public AxisType AxisType
    {
      get { return _axisType; }
      set
      {
        if (value == _axisType)
          return;
        _axisType = value;
        // Refresh runs before the event and regardless of IgnoreEvents, so the host redraws even
        // when setting events are suppressed.
        _nplot.Refresh(true);
        OnSettingChanged(new KeyValueEventArgs("AxisType", value));
      }
    }

    public ScaleMode ScaleMode
    {
      get { return _scaleMode; }
      set
      {
        if (value == _scaleMode)
          return;

        _scaleMode = value;
        OnSettingChanged(new KeyValueEventArgs("ScaleMode", value));
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [reversed].
    /// </summary>
    /// <value>
    /// <c>true</c> if [reversed]; otherwise, <c>false</c>.
    /// </value>
    public bool Reversed
    {
      get { return _reversed; }
      set
      {
        if (value == _reversed)
          return;
        _reversed = value;
        OnSettingChanged(new KeyValueEventArgs("Reversed", value));
      }
    }

    /// <summary>
    /// Gets or sets the position.
    /// </summary>
    /// <value>
    /// The position.
    /// </value>
    public AxisPosition Position
    {
      get { return _position; }
      set
      {
        // There is no equality check, so assigning the current position still raises a Position
        // event.
        _position = value;
        OnSettingChanged(new KeyValueEventArgs("Position", value));
      }
    }

    /// <summary>
    /// Gets or sets the scale minimum value.
    /// </summary>
    public double ScaleMinValue
    {
      get { return _scaleMinValue; }
      set
      {
        // Raises on every assignment, then mirrors the value into ScaleMinValueExpand. The
        // expanded limit therefore follows this one until it is set on its own.
        _scaleMinValue = value;
        OnSettingChanged(new KeyValueEventArgs("ScaleMinValue", value));
        ScaleMinValueExpand = value;
      }
    }

    /// <summary>
    /// Gets or sets the scale maximum value.
    /// </summary>
    public double ScaleMaxValue
    {
      get { return _scaleMaxValue; }
      set
      {
        // Same order as ScaleMinValue: the event first, then the expanded maximum is overwritten
        // with the same value.
        _scaleMaxValue = value;
        OnSettingChanged(new KeyValueEventArgs("ScaleMaxValue", value));
        ScaleMaxValueExpand = value;
      }
    }

    public double ScaleMinValueExpand
    {
      get { return _scaleMinValueExpand; }
      set
      {
        _scaleMinValueExpand = value;
      }
    }

    public double ScaleMaxValueExpand
    {
      get { return _scaleMaxValueExpand; }
      set
      {
        _scaleMaxValueExpand = value;
      }
    }

    public int NumberSignificantDigits
    {
      // Backed by the formatter, not a field, so changes made directly on NumberFormatter show up
      // here and are what the no-change check compares against.
      get { return _numberFormatter.NumberSignificantDigits; }
      set
      {
        if (_numberFormatter.NumberSignificantDigits == value)
          return;
        _numberFormatter.NumberSignificantDigits = value;
        OnSettingChanged(new KeyValueEventArgs("NumberSignificantDigits", value));
      }
    }

    /// <summary>
    /// Kept out of XML. The formatter's digit count and style are exposed as the read/write
    /// NumberSignificantDigits and FormatStyle properties instead.
    /// </summary>
    [XmlIgnore]
    public NumberFormatter NumberFormatter
    {
      get { return _numberFormatter; }
    }

    public NumberFormatter.Style FormatStyle
    {
      get { return NumberFormatter.FormatStyle; }
      set
      {
        if (NumberFormatter.FormatStyle == value)
          return;
        NumberFormatter.FormatStyle = value;
        OnSettingChanged(new KeyValueEventArgs("FormatStyle", value));
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Pi axes take precedence over the formatter style. The value is divided by π and rounded to
    /// NumberSignificantDigits, then the π symbol is appended. Each exponent Replace runs twice, so
    /// a string containing "E+005" becomes "E+05" and then "E+5". General style uses the same
    /// rounding and exponent cleanup without π. Squared and all other styles use the formatter's
    /// Format output, and Squared then swaps "^2" for Symbols.Power2.
    /// </summary>
    public static string GetFormattedStringWithTrailingZeroes(NPlotAxis axis, double value)
    {
      string ret;

      if (axis.AxisType == LanvaVan.Graphics.AxisType.Pi)
      {

        ret = Round.RoundSignificantToString(value / Math.PI,
             axis.NumberSignificantDigits);

        ret = ret.Replace("E+0", "E+").Replace("E+0", "E+");
        ret = ret.Replace("E-0", "E-").Replace("E-0", "E-");
        ret += Symbols.Pi;

      }

      else if (axis.NumberFormatter.FormatStyle == NumberFormatter.Style.General)
      {
        ret = Round.RoundSignificantToString(value, axis.NumberSignificantDigits);
        ret = ret.Replace("E+0", "E+").Replace("E+0", "E+");
        ret = ret.Replace("E-0", "E-").Replace("E-0", "E-");
      }
      else if (axis.NumberFormatter.FormatStyle == NumberFormatter.Style.Squared)
      {
        ret = axis.NumberFormatter.Format(value);
        if (ret.Contains("^2"))
          ret = ret.Replace("^2", Symbols.Power2);
      }
      else
      {
        ret = axis.NumberFormatter.Format(value);
      }
      return ret;
    }

    #endregion

    #region Events

    #region Event Handling

    public event Utils.Datastore.SettingChangedEventHandler SettingChanged;

    public virtual void OnSettingChanged(KeyValueEventArgs e)
    {
      // Nothing is raised without subscribers, and _nplot is only read once a handler is attached.
      if (SettingChanged != null)
      {
        // disable updates from the event, which let the plot update
        if (!_nplot.IgnoreEvents)
        {
          SettingChanged(this, e);
        }
      }
    }

    #endregion

    #region Enabled

    /// <summary>
    /// Occurs when the axis is enabled / disabled 
    /// </summary>
    public event EventHandler EnabledChanged;

    void OnEnabledChanged(EventArgs e)
    {
      if (EnabledChanged != null)
        EnabledChanged(this, e);
    }

    #endregion

    #endregion
  }
}
