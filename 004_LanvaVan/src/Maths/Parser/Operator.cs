/*
 * Describes one parser operator by its name, argument count, precedence and unary flag, together
 * with the function that computes it.
 */
using System.Collections.Generic;

namespace LanvaVan.Maths.Parser
{
    public class Operator
    {
        /// <summary>
        /// Each argument arrives as a double array; the function also receives commonLength and
        /// returns its result as an array.
        /// </summary>
        public delegate double[] OperatorFunction(List<double[]> argv, int commonLength);

        public Operator(string name, int nrOfArguments, int precedence, OperatorFunction function, bool isUnary = false)
        {
            Name = name;
            NrOfArguments = nrOfArguments;
            Precedence = precedence;
            Function = function;
            IsUnary = isUnary;
        }

        public bool IsUnary { get; private set; }

        public int Precedence { get; private set; }

        public string Name { get; private set; }

        public int NrOfArguments { get; private set; }

        public OperatorFunction Function { get; private set; }
    }
}
