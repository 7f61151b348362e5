/*
 * Builds a parallel group from its text description. The constructor drops the first and last
 * character and turns each piece into a child description. ResolveCircuit joins the input-side
 * elements of every child to one shared input connection and their output-side elements to one
 * shared output connection, and returns the pair as [input, output].
 */
using System.Collections.Generic;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    public class ParallelCircuitDescription : CircuitDescription
    {
        public ParallelCircuitDescription(string subString)
            : base(subString)
        {
            // Strings shorter than two characters make Substring throw
            // ArgumentOutOfRangeException.
            var subStrings = BreakIntoSubstrings(subString.Substring(1, subString.Length - 2));
            foreach (var e in subStrings)
            {
                SubElements.Add(Create(e));
            }
        }

        public override List<Connection> ResolveCircuit()
        {
            var inConnection = new Connection();
            var outConnection = new Connection();
            foreach (var element in SubElements)
            {
                // external[0] is the child's input connection and external[1] its output;
                // re-pointing the elements makes the shared connections their ends.
                var external = element.ResolveCircuit();
                foreach (var outElement in external[0].OutElements)
                {
                    inConnection.OutElements.Add(outElement);
                    outElement.InConnection = inConnection;
                }
                foreach (var inElement in external[1].InElements)
                {
                    outConnection.InElements.Add(inElement);
                    inElement.OutConnection = outConnection;
                }
            }

            return new List<Connection>
                       {
                           inConnection,
                           outConnection
                       };
        }
    }
}
