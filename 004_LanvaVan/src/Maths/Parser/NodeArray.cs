using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Maths.Parser
{
    /// <summary>
    /// An array node. This node has no value, but is a container for other nodes. All functions will store the result in the arrays.
    /// </summary>
    public class NodeArray : Node
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="oper">Operator string</param>
        /// <param name="args">The arguments</param>
        public NodeArray(string oper, IEnumerable<Node> args)
            : base(oper, args){ }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="variable">variable which has the array value</param>
        public NodeArray(string variable)
            : base(variable) { }

        /// <summary>
        /// Constructor
        /// </summary>
        public NodeArray(int length, double value, string valueAsString)
            : base(value)
        {
            // Both arrays get the same length, so index ctr in one matches index ctr in the other.
            // A length of zero gives two empty arrays, and a negative length throws.
            ValueArray = new double[length];
            ValueAsStringArray = new string[length];
            for (int ctr = 0; ctr < length; ctr++) {
                ValueArray[ctr] = value;
                ValueAsStringArray[ctr] = valueAsString;
            }
        }

        /// <summary>
        /// All values in an array
        /// </summary>

        public double[] ValueArray { get; }

        /// <summary>
        /// Text form of each value, kept parallel to ValueArray.
        /// </summary>
        public string[] ValueAsStringArray { get; }
    }
}
