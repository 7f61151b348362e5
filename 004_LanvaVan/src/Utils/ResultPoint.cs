/*
 * Holds a serializable result marker: an XYZPosition, a text label and a PointAppearance. The
 * shorter constructors chain to the full one, defaulting the label to empty and the appearance to
 * ArrowUpText.
 */
namespace LanvaVan.Utils
{
  /// <summary>
  /// Binary serialization stores the private fields, so XYZPosition and PointAppearance must also
  /// be serializable.
  /// </summary>
  [System.Serializable]
  public class ResultPoint
  {
    private XYZPosition _point;
    /// <summary>
    /// Starts empty, but the Label setter accepts any value, including null.
    /// </summary>
    private string _label = string.Empty;
    private PointAppearance _appearance;

    public ResultPoint(XYZPosition point) : this(point, string.Empty)
    {
    }

    public ResultPoint(XYZPosition point, string label)
      : this(point, label, PointAppearance.ArrowUpText)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ResultPoint" /> class.
    /// </summary>
    /// <param name="point">The point.</param>
    /// <param name="label">The label.</param>
    /// <param name="pointAppearance">The point appearance.</param>
    public ResultPoint(XYZPosition point, string label,
      PointAppearance pointAppearance)
    {
      // Assigns through the properties, so any logic added to the setters also runs during
      // construction.
      Point = point;
      Label = label;
      Appearance = pointAppearance;
    }

    /// <summary>
    /// Gets or sets the point.
    /// </summary>
    /// <value>The point.</value>
    public XYZPosition Point
    {
      get { return _point; }
      set { _point = value; }
    }

    /// <summary>
    /// Gets or sets the label.
    /// </summary>
    /// <value>The label.</value>
    public string Label
    {
      get { return _label; }
      set { _label = value; }
    }

    /// <summary>
    /// Gets or sets the appearance.
    /// </summary>
    /// <value>The appearance.</value>
    public PointAppearance Appearance
    {
      get { return _appearance; }
      set { _appearance = value; }
    }
  }
}
