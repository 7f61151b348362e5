/*
 * Resolves one leaf element: ResolveCircuit creates the element named by Description, registers it
 * on its own input and output connections, and returns those two connections as [input, output] so
 * that serial and parallel groups can rewire them.
 */
using System.Collections.Generic;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    public class SingleElementCircuitDescription : CircuitDescription
    {
        public SingleElementCircuitDescription(string subString)
            : base(subString)
        {
        }

        public override List<Connection> ResolveCircuit()
        {
            var result = new List<Connection>();
            var element = CreateElement(Description);
            // Each connection must list the element before a parent group reads OutElements from
            // result[0] and InElements from result[1].
            element.InConnection.OutElements.Add(element);
            element.OutConnection.InElements.Add(element);
            result.Add(element.InConnection);
            result.Add(element.OutConnection);
            return result;
        }
    }
}
