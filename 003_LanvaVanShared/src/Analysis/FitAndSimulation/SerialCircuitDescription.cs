/*
 * Builds a series chain from its text description. The constructor drops the first and last
 * character and turns each piece into a child description. ResolveCircuit walks the children in
 * order and keeps outConnection as the junction between one child's output and the next child's
 * input, opening a new junction after each middle child. For children A, B and C it wires A from
 * the input to J1, B from J1 to J2 and C from J2 to result[1], and returns [input, output].
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    public class SerialCircuitDescription : CircuitDescription
    {
        public SerialCircuitDescription(string subString)
            : base(subString)
        {
            Console.WriteLine("Serial {0}", subString);
            // Strings shorter than two characters make Substring throw
            // ArgumentOutOfRangeException.
            var subStrings = BreakIntoSubstrings(subString.Substring(1, subString.Length - 2));
            foreach (var t in subStrings)
            {
                SubElements.Add(Create(t));
            }
        }

        public override List<Connection> ResolveCircuit()
        {
            Console.WriteLine("Serial ResolveCircuit {0}", Description);
            // result[1] is created up front as the chain's final connection; result[0] is replaced
            // after the loop.
            var result = new List<Connection> {new Connection(), new Connection()};
            var inConnection = new Connection();
            var outConnection = new Connection();
            for (var i = 0; i < SubElements.Count; i++)
            {
                var element = SubElements[i];
                var external = element.ResolveCircuit();
                if (i == 0)
                {
                    // The first child's input-side elements hang off the chain's input, and its
                    // output-side elements off the first junction.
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
                else if ((i != 0) && (i != (SubElements.Count - 1)))
                {
                    foreach (var outElement in external[0].OutElements)
                    {
                        outConnection.OutElements.Add(outElement);
                        outElement.InConnection = outConnection;
                    }
                    // A fresh junction receives this child's output side, so the next child
                    // attaches after it.
                    outConnection = new Connection();
                    foreach (var inElement in external[1].InElements)
                    {
                        outConnection.InElements.Add(inElement);
                        inElement.OutConnection = outConnection;
                    }
                }
                else if (i == (SubElements.Count - 1))
                {
                    foreach (var outElement in external[0].OutElements)
                    {
                        outConnection.OutElements.Add(outElement);
                        outElement.InConnection = outConnection;
                    }
                    foreach (var inElement in external[1].InElements)
                    {
                        // The last child's output side goes to the final connection rather than to
                        // a junction.
                        result[1].InElements.Add(inElement);
                        inElement.OutConnection = result[1];
                    }
                }
            }
            result[0] = inConnection;
            // With one child the last-child branch never runs, so its junction becomes the output.
            // With no children the constructor strings are empty and both returned connections
            // have no elements.
            if (SubElements.Count == 1)
            {
                result[1] = outConnection;
            }
            return result;
        }
    }
}
