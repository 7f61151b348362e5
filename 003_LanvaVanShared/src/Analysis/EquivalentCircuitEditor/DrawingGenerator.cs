/*
 * Turns a circuit model of connections and elements into positioned shapes on a Drawing.
 * GenerateDrawing first mutates the model, expanding SubCircuit elements into plain elements until
 * a full pass finds none. It then resets the shared static fields and walks the model from the
 * root connection, which is placed at the left edge at half the drawing's height. DrawConnection
 * and DrawElement call each other: a connection lays out its outgoing elements top to bottom, and
 * each element continues into its own out-connection. _drawn makes a connection where branches
 * rejoin get drawn once. Because the fields are static, one generation must finish before another
 * starts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LanvaVan.Shared.Analysis.FitAndSimulation;
using Math = System.Math;

namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
  /// <summary>
  /// Generated a drawing composed of Shape-objects for a given <see cref="Connection"/>-model.
  /// </summary>
  internal class DrawingGenerator
  {
    /// <summary>
    /// Gathers every shape added during the current generation; GenerateDrawing returns it.
    /// </summary>
    private static ICollection<Shape> _shapes;
    /// <summary>
    /// Maps each model connection that got a MultiConnection shape to that shape; connections drawn
    /// without one are never stored.
    /// </summary>
    private static Dictionary<FitAndSimulation.Connection, MultiConnection> _drawn;

    private DrawingGenerator()
    {
    }

    public static ICollection<Shape> GenerateDrawing(Drawing drawing, FitAndSimulation.Connection connection)
    {
      // Deduce returns false after expanding a sub-circuit, so the walk restarts from the root
      // until a pass finds none; nested sub-circuits open one level per pass.
      while (!Deduce(connection)) { }

      _shapes = new List<Shape>();
      _drawn = new Dictionary<FitAndSimulation.Connection, MultiConnection>();
      DrawConnection(drawing, connection, new Point(0, drawing.ActualHeight / 2));

      return _shapes;
    }

    private static MultiConnection DrawConnection(Drawing drawing, FitAndSimulation.Connection model, Point position)
    {
      var drawMultiConnection = true;
      // Ends of a chain get no junction shape, such as a start with 0 inputs and 1 output or a
      // finish with 1 input and 0 outputs; the method then returns null.
      if (model.InElements.Count == 0 && model.OutElements.Count <= 1) drawMultiConnection = false;
      if (model.OutElements.Count == 0 && model.InElements.Count <= 1) drawMultiConnection = false;

      MultiConnection multiConnection = null;

      if (drawMultiConnection)
      {
        multiConnection = drawing.AddConnection(position, model.InElements.Count, model.OutElements.Count);
        _shapes.Add(multiConnection);
        _drawn.Add(model, multiConnection);
      }

      var x = position.X + 30;
      var y = position.Y - 10;

      // More inputs than outputs pushes the outputs down 25 per extra input; 3 inputs and 1 output
      // adds 50.
      if (model.InElements.Count > model.OutElements.Count)
      {
        y += (model.InElements.Count - model.OutElements.Count) * 25;
      }

      // The longest element count to the end among this connection's branches is passed down so
      // shorter branches are stretched to end in the same column.
      int maxToEnd = 0;
      foreach (var e in model.OutElements)
      {
        maxToEnd = Math.Max(maxToEnd, ElementsToEnd(e));
      }

      int k = 0;
      foreach (var e in model.OutElements)
      {
        var element = DrawElement(drawing, e, new Point(x, y), maxToEnd);

        if (multiConnection != null)
        {
          // The junction was created with one output per out-element, so index k pairs with the
          // k-th element and both ends are linked to each other.
          multiConnection.Outputs[k].Location = element.InConnection.Location;
          multiConnection.Outputs[k].Connected = element.InConnection;
          element.InConnection.Connected = multiConnection.Outputs[k];
        }
        k++;

        // The next branch goes below this one: its height plus 1, plus 13.3 for the name line and
        // for each fit parameter line.
        y += element.Height + 1;

        if (!string.IsNullOrEmpty(element.Model.Name)) y += 13.3;
        y += element.Model.FitParameters.Count * 13.3;
      }

      return multiConnection;
    }

    private static Element DrawElement(Drawing drawing, xElement model, Point position, int maxToEnd)
    {
      var elementType = Element.TypeFromModel(model);
      var element = drawing.AddElement(elementType, position);
      _shapes.Add(element);

      element.Model.Name = model.Name;

      // The new shape's default parameters are replaced by clones of the model's, so editing the
      // drawing leaves the model untouched.
      element.Model.FitParameters.Clear();
      element.Model.FitParameters.AddRange(Utils.SerializeHelper.Clone(model.FitParameters));

      // An out-connection that is already drawn means this branch rejoins it; the element is
      // linked to the first input not yet connected.
      if (_drawn.ContainsKey(model.OutConnection))
      {
        foreach (var input in _drawn[model.OutConnection].Inputs)
        {
          if (input.Connected == null)
          {
            input.Location = element.OutConnection.Location;
            input.Connected = element.OutConnection;
            element.OutConnection.Connected = input;
            break;
          }
        }
      }
      else
      {
        // The vertical offset is 10 minus 25 per output in excess of inputs, capped at 10. With 1
        // input and 3 outputs it is -40; with 3 inputs and 1 output, 60 is capped to 10.
        double x = (model.OutConnection.OutElements.Count - model.OutConnection.InElements.Count) * -25 + 10;
        if (x > 10) x = 10;

        // Pushes the next connection right so parallel branches end level. With maxToEnd 3, a
        // branch counting 1 moves 240 and one counting 3 moves 60.
        double tEnd = (maxToEnd - ElementsToEnd(model) + 1) * 90 - 30;

        // Point is a value type, so only this local copy moves.
        position.Offset (tEnd, x);

        var multiConnection = DrawConnection(drawing, model.OutConnection, position);
        if (multiConnection != null)
        {
          // The element that first reaches a connection takes its input 0; later rejoining
          // elements take the free inputs at the branch above.
          multiConnection.Inputs[0].Location = element.OutConnection.Location;
          multiConnection.Inputs[0].Connected = element.OutConnection;
          element.OutConnection.Connected = multiConnection.Inputs[0];
        }
      }

      return element;
    }

    /// <summary>
    /// Counts the elements on the longest path from this element to the end, itself included; an
    /// element whose out-connection has no out-elements gives 1.
    /// </summary>
    private static int ElementsToEnd(xElement element)
    {
      int tEnd = 0;

      foreach (var e in element.OutConnection.OutElements)
      {
        tEnd = Math.Max (tEnd, ElementsToEnd (e));
      }

      return (tEnd + 1);
    }

    /// <summary>
    /// Expands only the first SubCircuit found at this connection, then reports false. Otherwise it
    /// recurses down each branch and gives true only if none was found anywhere below.
    /// </summary>
    private static bool Deduce(FitAndSimulation.Connection connection)
    {
      foreach (var e in connection.OutElements)
      {
        var subCircuit = e as SubCircuit;
        if (subCircuit != null)
        {
          Deduce(subCircuit);
          return false;
        }
      }

      foreach (var e in connection.OutElements)
      {
        if (!Deduce(e.OutConnection)) return false;
      }

      return true;
    }

    /// <summary>
    /// Splices the sub-circuit's elements in at the indices it held, which keeps branch order and
    /// the y layout stable.
    /// </summary>
    private static void Deduce(SubCircuit subCircuit)
    {
      var inCon = subCircuit.InConnection;
      var outCon = subCircuit.OutConnection;

      int inIndex = inCon.OutElements.IndexOf(subCircuit);
      int outIndex = outCon.InElements.IndexOf(subCircuit);

      inCon.OutElements.Remove(subCircuit);
      outCon.InElements.Remove(subCircuit);

      // In the parallel case every inner element shares the outer in- and out-connections at
      // consecutive indices.
      if (subCircuit.Parallel)
      {
        foreach (var element in subCircuit.Elements)
        {
          inCon.OutElements.Insert(inIndex++, element);
          element.InConnection = inCon;

          outCon.InElements.Insert(outIndex++, element);
          element.OutConnection = outCon;
        }
      }
      else
      {
        // In the series case the elements are chained through new connections: A, B, C become
        // inCon→A→c1→B→c2→C→outCon.
        var bufferCon = inCon;

        foreach (var element in subCircuit.Elements)
        {
          if (element == subCircuit.Elements.First())
          {
            inCon.OutElements.Insert(inIndex, element);
            element.InConnection = inCon;
          }
          else
          {
            // At this point bufferCon is the connection created for the previous element.
            bufferCon.OutElements.Add(element);
            element.InConnection = bufferCon;
          }

          if (element == subCircuit.Elements.Last())
          {
            outCon.InElements.Insert(outIndex, element);
            element.OutConnection = outCon;
          }
          else
          {
            bufferCon = new FitAndSimulation.Connection();
            bufferCon.InElements.Add(element);
            element.OutConnection = bufferCon;
          }
        }
      }
    }
  }
}
