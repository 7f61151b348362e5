/*
 * Builds a small equivalent circuit from the description "[R(RQ)]". It names the three elements
 * and seeds their start values from a circle-fit command's results. It then copies the whole
 * drawing to the clipboard.
 */
using System.Linq;
using LanvaVan.Maths.Commands.Fit;
using LanvaVan.Shared.Analysis.EquivalentCircuitEditor;
using LanvaVan.Shared.Analysis.FitAndSimulation;

namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
  public static class ElectrochemicalCircleFitCommandExtensions
  {
    public static void CopyAsEquivalentCircuit(this ElectrochemicalCircleFitCommand command)
    {
      var drawing = new Drawing();
      var circuit = CircuitDescription.Create("[R(RQ)]").ResolveCircuit();
      DrawingGenerator.GenerateDrawing(drawing, circuit[0]);

      var elements = drawing.Shapes.Where(shape => shape is Element).Cast<Element>().ToList();

      // The indices follow the order in which the generator added the elements; the names and
      // values below depend on that order.
      var re = elements[0];
      var rp = elements[1];
      var cpe = elements[2];

      re.Model.Name = "Rs";
      rp.Model.Name = "Rp";
      cpe.Model.Name = "CPE";
      re.Model.FitParameters[0].StartValue = command.Rs;
      rp.Model.FitParameters[0].StartValue = command.Rp;
      cpe.Model.FitParameters[0].StartValue = command.CPE;
      cpe.Model.FitParameters[1].StartValue = command.n;

      // Everything is selected first so that Copy takes all shapes, junctions included.
      drawing.SelectAllShapes();
      drawing.Copy();
    }
  }
}
