/*
 * Represents one node of a parse tree: an expression node holds a lowercased operator name and its
 * ordered children, a variable leaf holds its name and a constant leaf its number, all fixed at
 * construction and exposed read-only.
 */
using System.Collections.Generic;

namespace LanvaVan.Maths.Parser
{
	/// <summary>
	/// The node of a parse tree.
	/// </summary>
	public class Node
	{

		#region Node Members
		public enum Type
		{
			UNDEFINED = -1,
			VARIABLE = 1,
			CONSTANT = 2,
			EXPRESSION = 3,
			END = 4
		}
		private readonly string _operator = string.Empty;
		private readonly List<Node> _args = new List<Node>();

		private readonly Type _type = Type.UNDEFINED;
		private readonly double _value = double.NaN;

		private readonly string _variable = string.Empty;

		#endregion

		#region Constructors
		/// <summary>
		/// Instantiate a new non-leaf node.
		/// </summary>
		public Node(string oper, IEnumerable<Node> args)
		{
			_args = new List<Node>(args);
			// Lowercasing here means the evaluator's lookup by this name only finds operators
			// stored under lowercase keys.
			_operator = oper.ToLowerInvariant();
			_type = Type.EXPRESSION;
		}

		public Node(string variable)
		{
			_variable = variable;
			_type = Type.VARIABLE;
		}

		public Node(double value)
		{
			_value = value;
			_type = Type.CONSTANT;
		}

		#endregion

		#region Properties
		public string Operator
		{
			get { return _operator; }
		}

		public double Value
		{
			get { return _value; }
		}

		public string Variable
		{
			get { return _variable; }
		}

		public int NrOfArguments
		{
			get { return _args.Count; }
		}

		public Type NodeType
		{
			get { return _type; }
		}
		#endregion

		#region Methods
		public Node Arg(int a)
		{
			// Indexes the children in order; leaves have none, so any index throws for them.
			return _args[a];
		}
		#endregion
	}
}
