/*
 * Draws one circuit element as a 50×30 symbol in the equivalent-circuit editor and keeps it paired
 * with a mathematical model (an xElement) chosen by its ElementType. CreateElementAt builds the
 * element together with its input and output ConnectionPoints. Selecting or moving the element
 * also affects those points. Every OnRender rebuilds the symbol, its letter and its labels from
 * the current model. AddModelConnection and RemoveModelConnection mirror the editor wiring onto
 * the model's Connection nodes, which ChangeType, GetUniqueParallelElement and ConvertToCp then
 * rely on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LanvaVan.Maths.Fit;
using LanvaVan.Shared.Analysis.FitAndSimulation;
using LanvaVan.Utils;

namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
  /// <summary>
  /// The drawing caches below are NonSerialized, so after deserialization they stay null until the
  /// next OnRender rebuilds them.
  /// </summary>
  [Serializable]
  public class Element : Shape
  {
    /// <summary>
    /// Property grids show these values through ElementTypeTypeConverter's display names instead of
    /// the raw member names.
    /// </summary>
    [TypeConverter(typeof(ElementTypeTypeConverter))]
    public enum ElementType
    {
      Resistance,
      Capacitance,
      Inductance,
      ConstantPhaseElement,
      WarburgImpedance,
      CotangentHyperbolic,
      TangentHyperbolic,
      GerischerImpedance,
      Bisquert2
    }

    /// <summary>
    /// The outline is held in local coordinates (0..50 by 0..30) and is placed at X,Y by a
    /// TranslateTransform.
    /// </summary>
    [NonSerialized] private Geometry _path;
    [NonSerialized] private Geometry _text;
    /// <summary>
    /// Maps each label's text geometry to the brush it is filled with; each geometry is a fresh
    /// instance, so keys never collide.
    /// </summary>
    [NonSerialized] private Dictionary<Geometry, Brush> _labels;

    /// <summary>
    /// The fixed 50×30 size matches the hard-coded symbol coordinates in CreateGeometry. A model of
    /// the matching type is created at once, but its connections stay null until wiring.
    /// </summary>
    public Element(ElementType type)
    {
      Width = 50;
      Height = 30;
      Type = type;
      CreateModel();
    }

    // Factory method to create an element with its connection points
    public static IEnumerable<Shape> CreateElementAt(ElementType type, Point position)
    {
      // Example: position (100,100) puts the element at (110,100), the input point at (100,110)
      // and the output point at (160,110), the element's right edge since Width is 50. The result
      // is returned in the order input, element, output.
      var incon = new ConnectionPoint(true);
      var element = new Element(type);
      var outcon = new ConnectionPoint(false);

      incon.Element = element;
      element.InConnection = incon;
      outcon.Element = element;
      element.OutConnection = outcon;
      incon.Location = position + new Vector(0, 10);
      element.Location = position + new Vector(10, 0);
      outcon.Location = position + new Vector(60, 10);
      return new Shape[] {incon, element, outcon};
    }

    public ElementType Type { get; private set; }
    public ConnectionPoint InConnection { get; set; }
    public ConnectionPoint OutConnection { get; set; }
    public xElement Model { get; set; }

    public override bool IsSelected
    {
      get { return base.IsSelected; }
      set
      {
        // Selection is only pushed to the connection points when it actually changes, so setting
        // the same value again does nothing.
        if (base.IsSelected != value)
        {
          base.IsSelected = value;
          if (InConnection != null)
            InConnection.IsSelected = value;
          if (OutConnection != null)
            OutConnection.IsSelected = value;
        }
      }
    }

    #region Shape Members

    /// <summary>
    /// Everything is rebuilt on each render, so the labels always show the model's current name and
    /// parameter values. Each geometry gets a new TranslateTransform, which Move later casts and
    /// updates in place.
    /// </summary>
    public override void OnRender(DrawingContext drawingContext)
    {
      CreateGeometry();
      CreateText();
      CreateLabels();
      if (_path != null)
      {
        _path.Transform = new TranslateTransform(X, Y);
        drawingContext.DrawGeometry(null, _pen, _path);
      }
      if (_text != null)
      {
        _text.Transform = new TranslateTransform(X, Y);
        drawingContext.DrawGeometry(_brush, null, _text);
      }
      foreach (Geometry geometry in _labels.Keys)
      {
        geometry.Transform = new TranslateTransform(X, Y);
        drawingContext.DrawGeometry(_labels[geometry], null, geometry);
      }
    }

    public override bool ContainsPoint(Point point)
    {
      // Before the first render there is no outline, so nothing can be hit.
      if (_path == null) return false;
      // Line-only symbols (R, C, L, CPE) have no text and no real interior, so they are hit-tested
      // on the stroke with a 5-unit absolute tolerance. The boxed diffusion symbols are hit-tested
      // on their filled outline.
      if (_text == null)
        return _path.StrokeContains(_pen, point, 5, ToleranceType.Absolute);
      return _path.FillContains(point);
    }

    public override Vector CanMove(Shape shape, Vector offset)
    {
      // The offset is passed through the base check and then through each connection point, so any
      // of them can shrink it. The shape that asked first is skipped to avoid calling back into
      // it.
      offset = base.CanMove(shape, offset);
      if (InConnection != null && InConnection != shape)
        offset = InConnection.CanMove(this, offset);
      if (OutConnection != null && OutConnection != shape)
        offset = OutConnection.CanMove(this, offset);
      return offset;
    }

    public override void Move(Shape shape, Vector offset)
    {
      base.Move(shape, offset);
      // These casts assume OnRender has already set a TranslateTransform on each geometry.
      if (_path != null)
      {
        ((TranslateTransform)_path.Transform).X = X;
        ((TranslateTransform)_path.Transform).Y = Y;
      }
      if (_text != null)
      {
        ((TranslateTransform)_text.Transform).X = X;
        ((TranslateTransform)_text.Transform).Y = Y;
      }
      foreach (Geometry geometry in _labels.Keys)
      {
        ((TranslateTransform)geometry.Transform).X = X;
        ((TranslateTransform)geometry.Transform).Y = Y;
      }

      // A selected element has selected connection points (see IsSelected), which are moved on
      // their own, so they are only dragged along here when the element is not selected.
      if (!IsSelected)
      {
        if (InConnection != null && InConnection != shape)
          InConnection.Move(this, offset);
        if (OutConnection != null && OutConnection != shape)
          OutConnection.Move(this, offset);
      }
    }

    public override ConnectionPoint CanConnect(ConnectionPoint cp)
    {
      // The input is tried first, and the first match wins; null means neither end can connect.
      // Both connection points must be set.
      ConnectionPoint found = InConnection.CanConnect(cp);
      if (found == null)
        found = OutConnection.CanConnect(cp);
      return found;
    }

    public override Shape FindRoot()
    {
      // Walks upstream through the input side. An element with no input is treated as the root
      // itself.
      if (InConnection != null)
        return InConnection.FindRoot();
      else
        // Bottom of tree hit with no root found
        return this;
    }

    #endregion

    #region Element creation

    private void CreateGeometry()
    {
      // All symbols share leads at y=15 that end at x=0 and x=50, so wires meet every type at the
      // same points.
      switch (Type)
      {
        case ElementType.Resistance:
          Geometry resistance =
            Geometry.Parse("M 0,15 L 5,15 10,0 20,30 30,0 40,30 45,15 50,15");
          _path = PathGeometry.CreateFromGeometry(resistance);
          break;
        case ElementType.Capacitance:
          Geometry capacitance =
            Geometry.Parse("M 0,15 L 20,15 M 20,0 L 20,30 M 30,0 L 30,30 M 30,15 L 50,15");
          _path = PathGeometry.CreateFromGeometry(capacitance);
          break;
        case ElementType.Inductance:
          // The coil is drawn as a lead, then paired Bézier curves forming overlapping loops, then
          // the closing lead.
          var inductance = new PathFigure();
          inductance.StartPoint = new Point(0, 15);
          inductance.Segments.Add(new LineSegment(new Point(5, 15), true));
          inductance.Segments.Add(new BezierSegment(new Point(5, 20), new Point(7.5, 30), new Point(12.5, 30), true));
          inductance.Segments.Add(new BezierSegment(new Point(22.5, 30), new Point(27.5, 0), new Point(17.5, 0), true));
          inductance.Segments.Add(new BezierSegment(new Point(7.5, 0), new Point(15, 30), new Point(25, 30), true));
          inductance.Segments.Add(new BezierSegment(new Point(35, 30), new Point(42.5, 0), new Point(32.5, 0), true));
          inductance.Segments.Add(new BezierSegment(new Point(22.5, 0), new Point(27.5, 30), new Point(37.5, 30), true));
          inductance.Segments.Add(new BezierSegment(new Point(42.5, 30), new Point(45, 20), new Point(45, 15), true));
          inductance.Segments.Add(new LineSegment(new Point(50, 15), true));
          _path = new PathGeometry(new List<PathFigure> {inductance});
          break;
        case ElementType.ConstantPhaseElement:
          Geometry cpe =
            Geometry.Parse("M 0,15 L 20,15 M 20,0 L 20,30 M 25,0 L 33,6 25,12 33,18 25,24 33,30 M 29,15 L 50,15");
          _path = PathGeometry.CreateFromGeometry(cpe);
          break;
        // The five diffusion-type elements share one rectangular box; CreateText tells them apart
        // with a letter.
        case ElementType.WarburgImpedance:
        case ElementType.CotangentHyperbolic:
        case ElementType.TangentHyperbolic:
        case ElementType.GerischerImpedance:
        case ElementType.Bisquert2:
          Geometry diffusion = Geometry.Parse("M 0,15 L 5,15 5,0 45,0 45,30 5,30 5,15 M 45,15 L 50,15");
          _path = PathGeometry.CreateFromGeometry(diffusion);
          break;
        default:
          _path = null;
          break;
      }
    }

    private void CreateText()
    {
      string text;
      // Only the boxed types get a letter; the others return early with no text geometry.
      switch (Type)
      {
        case ElementType.WarburgImpedance:
          text = "W";
          break;
        case ElementType.CotangentHyperbolic:
          text = "O";
          break;
        case ElementType.TangentHyperbolic:
          text = "T";
          break;
        case ElementType.GerischerImpedance:
          text = "G";
          break;
        case ElementType.Bisquert2:
          text = "B2";
          break;
        default:
          text = null;
          break;
      }

      if (string.IsNullOrEmpty(text))
      {
        _text = null;
        return;
      }

      var formattedText = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture,
                                            FlowDirection.LeftToRight,
                                            new Typeface(SystemFonts.CaptionFontFamily.Source), 20, Brushes.Black);

      // centered text
      var point = new Point((Width - formattedText.Width)/2, (Height - formattedText.Height)/2);
      // Centered in the box. Example: text 14 wide in a width of 50 starts at x=18.
      _text = formattedText.BuildGeometry(point);
    }

    // creates geometry and color for labels 
    private void CreateLabels()
    {
      // Labels are stacked below the symbol from y=31 (Height+1), and each line moves pos down by
      // its own height.
      _labels = new Dictionary<Geometry, Brush>();
      double pos = Height + 1;

      if (!string.IsNullOrWhiteSpace(Model.Name))
      {
        var ftName = new FormattedText(Model.Name, System.Globalization.CultureInfo.CurrentCulture,
                                       FlowDirection.LeftToRight,
                                       new Typeface(SystemFonts.MessageFontFamily.Source), 10, Brushes.Black);
        // centered text
        var pointName = new Point((Width - ftName.Width)/2, pos);
        _labels.Add(ftName.BuildGeometry(pointName), Brushes.Blue);
        pos += ftName.Height;
      }

      foreach (FitParameter fitParameter in Model.FitParameters)
      {
        var ft = new FormattedText(string.Format("{0} = {1}", fitParameter.Name, fitParameter),
                                   System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                   new Typeface(SystemFonts.MessageFontFamily.Source), 10, Brushes.Black);
        // centered text
        var point = new Point((Width - ft.Width)/2, pos);
        // Fixed parameters are drawn red, free ones blue; the name line is always blue.
        _labels.Add(ft.BuildGeometry(point), fitParameter.Fixed ? Brushes.Red : Brushes.Blue);
        pos += ft.Height;
      }
    }

    // create the mathematical model based on the type
    private void CreateModel()
    {
      // There is no default case, so a value outside these cases leaves Model unchanged.
      switch (Type)
      {
        case ElementType.Resistance:
          Model = new Resistance();
          break;
        case ElementType.Capacitance:
          Model = new Capacitance();
          break;
        case ElementType.Inductance:
          Model = new Inductance();
          break;
        case ElementType.ConstantPhaseElement:
          Model = new CPE();
          break;
        case ElementType.WarburgImpedance:
          Model = new Warburg();
          break;
        case ElementType.CotangentHyperbolic:
          Model = new CothDiffusion();
          break;
        case ElementType.TangentHyperbolic:
          Model = new TanhDiffusion();
          break;
        case ElementType.GerischerImpedance:
          Model = new GerischerImpedance();
          break;
        case ElementType.Bisquert2:
          Model = new Bisquert2();
          break;
      }
    }

    /// <summary>
    /// Finds the single other model element that spans the same two nodes, checked from whichever
    /// node has exactly two branches. Example: R and CPE both between nodes A and B give
    /// A.OutElements = {CPE, R}; R is also in B.InElements, so R is returned. If either end is
    /// unwired or there is no such match, the result is null.
    /// </summary>
    private xElement GetUniqueParallelElement()
    {
      if (Model.InConnection == null || Model.OutConnection == null)
        return null;
      var inConnectionBranches = Model.InConnection.OutElements;
      var outConnectionBranches = Model.OutConnection.InElements;

      if (inConnectionBranches.Count == 2)
      {
        xElement element = inConnectionBranches.Where(other => other != Model).FirstOrDefault();
        if (outConnectionBranches.Contains(element))
          return element;
      }
      if (outConnectionBranches.Count == 2)
      {
        xElement element = outConnectionBranches.Where(other => other != Model).FirstOrDefault();
        if (inConnectionBranches.Contains(element))
          return element;
      }
      return null;
    }

    #endregion

    public void ChangeType(ElementType type)
    {
      // Type must be set before CreateModel, because CreateModel switches on it.
      Type = type;
      // The old model is kept so its node references can be moved over. It is then swapped out of
      // the node lists in place, leaving the circuit's layout unchanged.
      xElement o = Model;
      CreateModel();

      // The old model's connections may be null on an unwired element; only existing ones are updated.
      Model.InConnection = o.InConnection;
      Model.OutConnection = o.OutConnection;
      if (Model.InConnection != null)
      {
        Model.InConnection.OutElements.Remove(o);
        Model.InConnection.OutElements.Add(Model);
      }
      if (Model.OutConnection != null)
      {
        Model.OutConnection.InElements.Remove(o);
        Model.OutConnection.InElements.Add(Model);
      }
    }

    public void RemoveModelConnection(ConnectionPoint connectionPoint)
    {
      // The point is matched by reference against each end, and only the model-side link on that
      // end is cleared.
      if (connectionPoint == InConnection)
      {
        Model.InConnection = null;
      }
      if (connectionPoint == OutConnection)
      {
        Model.OutConnection = null;
      }
    }

    public void AddModelConnection(ConnectionPoint connectionPoint)
    {
      // If the peer is a connection shape, its model node is used. If it is another element, this
      // end joins that element's opposite node, or a new node if that one is unset.
      if (connectionPoint == InConnection)
      {
        if (connectionPoint.Connected.Connection != null)
          Model.InConnection = connectionPoint.Connected.Connection.Model;
        else if (connectionPoint.Connected.Element != null)
        {
          // Example: our input wired straight to another element's output reuses that element's
          // Model.OutConnection, so both share one node.
          var c = connectionPoint.Connected.Element.Model.OutConnection ?? new FitAndSimulation.Connection();
          c.OutElements.Add(Model);
          Model.InConnection = c;
        }
      }
      if (connectionPoint == OutConnection)
      {
        if (connectionPoint.Connected.Connection != null)
          Model.OutConnection = connectionPoint.Connected.Connection.Model;
        else if (connectionPoint.Connected.Element != null)
        {
          var c = connectionPoint.Connected.Element.Model.InConnection ?? new FitAndSimulation.Connection();
          c.InElements.Add(Model);
          Model.OutConnection = c;
        }
      }
    }

    /// <summary>
    /// This reverses CreateModel; any model type outside the list throws ArgumentException.
    /// </summary>
    public static ElementType TypeFromModel(xElement model)
    {
      if (model is Resistance)
        return ElementType.Resistance;
      if (model is Capacitance)
        return ElementType.Capacitance;
      if (model is Inductance)
        return ElementType.Inductance;
      if (model is CPE)
        return ElementType.ConstantPhaseElement;
      if (model is Warburg)
        return ElementType.WarburgImpedance;
      if (model is CothDiffusion)
        return ElementType.CotangentHyperbolic;
      if (model is TanhDiffusion)
        return ElementType.TangentHyperbolic;
      if (model is GerischerImpedance)
        return ElementType.GerischerImpedance;
      if (model is Bisquert2)
        return ElementType.Bisquert2;
      throw new System.ArgumentException("Unknown element type");
    }

    /// <summary>
    /// This is only offered for a CPE whose sole parallel partner is a resistor.
    /// </summary>
    public bool CanConvertToCp()
    {
      if (Type != ElementType.ConstantPhaseElement)
        return false;

      return GetUniqueParallelElement() is Resistance;
    }

    public void ConvertToCp()
    {
      var cpe = Model as CPE;
      var r = GetUniqueParallelElement() as Resistance;
      if (cpe != null && r != null)
      {
        // Computed before ChangeType replaces Model, while cpe still refers to the old model: C =
        // Y0^(1/n) · R^(1/n − 1). Example: Y0=0.01, n=0.5, R=100 gives 0.01² · 100¹ = 0.01. With
        // n=1 it reduces to C = Y0.
        double c = System.Math.Pow(cpe.Y0.Value, 1/cpe.N.Value)*System.Math.Pow(r.R.Value, 1/cpe.N.Value - 1);
        ChangeType(ElementType.Capacitance);
        ((Capacitance)Model).C.Value = c;
      }
    }
  }

  /// <summary>
  /// The letters in parentheses match the letters CreateText draws on the boxed symbols.
  /// </summary>
  class ElementTypeTypeConverter : EnumTypeConverter<Element.ElementType>
  {
    protected override Dictionary<string, Element.ElementType> GetDictionary()
    {
      return new Dictionary<string, Element.ElementType>()
             {
               {"Resistance (R)", Element.ElementType.Resistance},
               {"Capacitance (C)", Element.ElementType.Capacitance},
               {"Inductance (L)", Element.ElementType.Inductance},
               {"Constant Phase Element (Q)", Element.ElementType.ConstantPhaseElement},
               {"Warburg Impedance (W)", Element.ElementType.WarburgImpedance},
               {"Cotangent Hyperbolic (O)", Element.ElementType.CotangentHyperbolic},
               {"Tangent Hyperbolic (T)", Element.ElementType.TangentHyperbolic},
               {"Gerischer Impedance (G)", Element.ElementType.GerischerImpedance},
               {"Bisquert #2 (B2)", Element.ElementType.Bisquert2}
             };
    }
  }
}
