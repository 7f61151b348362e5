/*
 * Builds an expression parser whose operators work element by element on arrays of doubles. The
 * constructor fills the inherited Operators and Constants collections. Each operator is a delegate
 * that takes the argument arrays and a length l and returns a new array. Most element-wise
 * operators go through the unary, binary or complex helpers, which loop i from 0 to l and read
 * values through GetArgValue; it clamps the index, so a one-element argument is repeated across
 * the whole result. The statistics operators fill l slots with one value. The dataset, filter and
 * FFT operators ignore l and return arrays whose size comes from their own input. Once every
 * operator is registered, MaximumOperatorLength is recomputed from the keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanvaVan.Maths.Fourier;
using LanvaVan.Maths.Parser;
using LanvaVan.Utils;

namespace LanvaVan.Maths
{
	/// <summary>
	/// Mathematischer Ausdrucksparser, der Arrays als Argumente behandelt. Die Operatoren werden elementweise auf einem Datensatz ausgeführt.
	/// Folgende Rechenbefehle stehen zur Verfügung:
	/// 1. Arithmetik, Vergleiche und logische Verknüpfungen.
	/// 2. Funktionen: exp, ln, 10log, nlog, sqrt, abs, round, ceil, floor, fpart, fac, significants.
	/// 3. Statistik: max, min, length, mean, stddev.
	/// 4. Trigonometrie, Hyperbelfunktionen und Winkelumrechnung.
	/// 5. Datensatzoperationen: item, indexer, expand, shrinkstandard, shrinkmean, shrinkdifferential.
	/// 6. Datensatzanalyse: Differentiation und Integration.
	/// 7. Spektren: Fouriertransformation, Spike-Rejection (spikereject), Savitzky-Golay-Filterung.
	/// 8. Komplexe Multiplikation und Division.
	/// </summary>
	public class ExpressionParserArray : ExpressionParser
	{
		/// <summary>
		/// Führt eine binäre komplexe Funktion aus. Die komplex zu behandelnden Argumente übergeben wir als double-Array und generieren einen einzelnen
		/// Ergebniswert.
		/// </summary>
		/// <param name="argv">Die Argumente können vier double-Arrays sein.</param>
		/// <param name="commonLength">Die allgemeine Length des Ergebnisdatenarrays.</param>
		/// <param name="function">Delegeiert.</param>
		/// <returns>Das Ergebnisarray.</returns>
		private double[] ExecuteComplexFunction(List<double[]> argv, int commonLength, ComplexFunction function)
		{
			// The result has commonLength entries. argv[0] and argv[1] give the real and imaginary
			// parts of a, and argv[2] and argv[3] give those of b. With lengths 3, 1, 3, 3 and
			// commonLength 3, the single imaginary part of a is reused for every i, because
			// GetArgValue returns the last element for larger indices.
			var result = new double[commonLength];
			for (int i = 0; i < commonLength; i++)
			{
				var a = new Complex(GetArgValue(argv[0], i), GetArgValue(argv[1], i));
				var b = new Complex(GetArgValue(argv[2], i), GetArgValue(argv[3], i));
				result[i] = function(a, b);
			}
			return result;
		}

		/// <summary>
		/// Führt eine einstellige Funktion elementweise aus. Die anzuwendende einstellige Funktion wird als Delegat
		/// übergeben.
		/// </summary>
		/// <param name="argv">Argumente als Double-Arrays.</param>
		/// <param name="commonLength">Die allgemeine Länge des Ergebnisarrays.</param>
		/// <param name="function">Delegeiert.</param>
		/// <returns>Das Ergebnisarray.</returns>
		private double[] ExecuteUnaryFunction(List<double[]> argv, int commonLength, UnaryFunction function)
		{
			// Only argv[0] is read, so extra arguments are ignored. If commonLength exceeds
			// argv[0].Length, the last value is repeated; an empty argv[0] feeds NaN to the
			// function.
			var result = new double[commonLength];
			for (int i = 0; i < commonLength; i++)
			{
				result[i] = function(GetArgValue(argv[0], i));
			}
			return result;
		}

		/// <summary>
		/// Führt eine zweistellige Funktion elementweise aus. Die anzuwendende zweistellige Funktion wird als
		/// Delegat übergeben.
		/// </summary>
		/// <param name="argv">Argumente als Double-Arrays</param>
		/// <param name="commonLength">Die allgemeine Länge des Ergebnisarray</param>
		/// <param name="function">Delegeiert.</param>
		/// <returns>Das Ergebnisarray.</returns>
		private double[] ExecuteBinaryFunction(List<double[]> argv, int commonLength, BinaryFunction function)
		{
			// Example for "+": argv[0] = {1, 2, 3}, argv[1] = {10} and commonLength 3 give {11,
			// 12, 13}, because the lone 10 is returned for indices 1 and 2.
			var result = new double[commonLength];
			for (int i = 0; i < commonLength; i++)
			{
				result[i] = function(GetArgValue(argv[0], i), GetArgValue(argv[1], i));
			}
			return result;
		}

		/// <summary>
		/// Every registration passes the key, the same name again, two integers and a delegate,
		/// then a flag. The flag is true for the symbolic operators and false for the named
		/// functions. The first integer matches the number of argv entries the delegate reads, for
		/// example 1 for sin, 2 for "+" and 4 for the complex operators.
		/// </summary>
		public ExpressionParserArray()
		{
			// Math.Pow returns NaN rather than throwing, for example for a negative base with a
			// fractional exponent.
			Operators.Add(
				"^",
				new Operator(
					"^",
					2,
					3,
					(argv, l) => ExecuteBinaryFunction(argv, l, Math.Pow),
					true));
			// This is IEEE double division, so dividing by zero gives infinity or NaN instead of
			// an exception.
			Operators.Add(
				"/",
				new Operator(
					"/",
					2,
					4,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return a / b;
						}),
					true));
			Operators.Add(
				"*",
				new Operator(
					"*",
					2,
					4,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return a * b;
						}),
					true));
			Operators.Add(
				"+",
				new Operator(
					"+",
					2,
					6,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return a + b;
						}),
					true));
			Operators.Add(
				"-",
				new Operator(
					"-",
					2,
					6,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return a - b;
						}),
					true));
			Operators.Add(
				"exp",
				new Operator(
					"exp",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Math.Exp),
					false));
			Operators.Add(
				"ln",
				new Operator(
					"ln",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Math.Log),
					false));
			Operators.Add(
				"10log",
				new Operator(
					"10log",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Math.Log10),
					false));
			Operators.Add(
				"sqrt",
				new Operator(
					"sqrt",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Math.Sqrt),
					false));
			Operators.Add(
				"abs",
				new Operator(
					"abs",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Math.Abs),
					false));
			// Max is taken over the whole of argv[0], not per element, and that one value is
			// copied into all l slots. The output size therefore follows l, not the length of
			// argv[0].
			Operators.Add(
				"max",
				new Operator(
					"max",
					1,
					2,
					(argv, l) =>
					{
						var result = new double[l];
						double m = Statistics.Max(argv[0]);
						for (int i = 0; i < l; i++)
						{
							result[i] = m;
						}
						return result;
					},
					false));
			Operators.Add(
				"min",
				new Operator(
					"min",
					1,
					2,
					(argv, l) =>
					{
						var result = new double[l];
						double m = Statistics.Min(argv[0]);
						for (int i = 0; i < l; i++)
						{
							result[i] = m;
						}
						return result;
					},
					false));
			// Writes the element count of argv[0] into every slot, so an empty argument yields
			// zeros.
			Operators.Add(
				"length",
				new Operator(
					"length",
					1,
					2,
					(argv, l) =>
					{
						var result = new double[l];
						double m = argv[0].Length;
						for (int i = 0; i < l; i++)
						{
							result[i] = m;
						}
						return result;
					},
					false));
			Operators.Add(
				"mean",
				new Operator(
					"mean",
					1,
					2,
					(argv, l) =>
					{
						var result = new double[l];
						double m = Statistics.Mean(argv[0]);
						for (int i = 0; i < l; i++)
						{
							result[i] = m;
						}
						return result;
					},
					false));
			Operators.Add(
				"stddev",
				new Operator(
					"stddev",
					1,
					2,
					(argv, l) =>
					{
						var result = new double[l];
						double m = Statistics.StdDev((IList<double>)argv[0]);
						for (int i = 0; i < l; i++)
						{
							result[i] = m;
						}
						return result;
					},
					false));
			// The argument's values are never read, and the result is 1, 2, …, l; with l = 4 it is
			// {1, 2, 3, 4}. These one-based positions are what "item" expects as indices.
			Operators.Add(
				"indexer",
				new Operator(
					"indexer",
					1,
					2,
					(argv, l) =>
					{
						var result = new double[l];
						for (int i = 0; i < l; i++)
						{
							result[i] = i + 1;
						}
						return result;
					},
					false));
			// Math.Tan, Math.Cos and Math.Sin work in radians, so degree data should first pass
			// through degtorad.
			Operators.Add(
				"tan",
				new Operator(
					"tan",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Math.Tan),
					false));
			Operators.Add(
				"cos",
				new Operator(
					"cos",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Math.Cos),
					false));
			Operators.Add(
				"sin",
				new Operator(
					"sin",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Math.Sin),
					false));
			Operators.Add(
				"cot",
				new Operator(
					"cot",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Cot),
					false));
			Operators.Add(
				"sec",
				new Operator(
					"sec",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Sec),
					false));
			Operators.Add(
				"cosec",
				new Operator(
					"cosec",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Cosec),
					false));
			Operators.Add(
				"atan",
				new Operator(
					"atan",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Math.Atan),
					false));
			Operators.Add(
				"acos",
				new Operator(
					"acos",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Math.Acos),
					false));
			Operators.Add(
				"asin",
				new Operator(
					"asin",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Math.Asin),
					false));
			Operators.Add(
				"acot",
				new Operator(
					"acot",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Acot),
					false));
			Operators.Add(
				"asec",
				new Operator(
					"asec",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Asec),
					false));
			Operators.Add(
				"acosec",
				new Operator(
					"acosec",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Acosec),
					false));
			Operators.Add(
				"tanh",
				new Operator(
					"tanh",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Tanh),
					false));
			Operators.Add(
				"cosh",
				new Operator(
					"cosh",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Cosh),
					false));
			Operators.Add(
				"sinh",
				new Operator(
					"sinh",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Sinh),
					false));
			Operators.Add(
				"coth",
				new Operator(
					"coth",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Coth),
					false));
			Operators.Add(
				"sech",
				new Operator(
					"sech",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Sech),
					false));
			Operators.Add(
				"cosech",
				new Operator(
					"cosech",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Cosech),
					false));
			Operators.Add(
				"atanh",
				new Operator(
					"atanh",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Atanh),
					false));
			Operators.Add(
				"acosh",
				new Operator(
					"acosh",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Acosh),
					false));
			Operators.Add(
				"asinh",
				new Operator(
					"asinh",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Asinh),
					false));
			Operators.Add(
				"acoth",
				new Operator(
					"acoth",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Acoth),
					false));
			Operators.Add(
				"asech",
				new Operator(
					"asech",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Asech),
					false));
			Operators.Add(
				"acosech",
				new Operator(
					"acosech",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.Acosech),
					false));
			Operators.Add(
				"degtorad",
				new Operator(
					"degtorad",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.DegreeToRadiant),
					false));
			Operators.Add(
				"radtodeg",
				new Operator(
					"radtodeg",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Trigonometry.RadiantToDegree),
					false));
			// Keeps the sign of the input: 2.75 gives 2.75 − 2 = 0.75, and −2.75 gives −2.75 −
			// (−2) = −0.75, because negative values subtract the ceiling.
			Operators.Add(
				"fpart",
				new Operator(
					"fpart",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(
						argv,
						l,
						delegate(double a)
						{
							if (a >= 0)
							{
								return a - Math.Floor(a);
							}

							return a - Math.Ceiling(a);
						}),
					false));
			// Math.Round(double) rounds midpoints to the even neighbour, so 2.5 gives 2 and 3.5
			// gives 4.
			Operators.Add(
				"round",
				new Operator(
					"round",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Math.Round),
					false));
			Operators.Add(
				"ceil",
				new Operator(
					"ceil",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Math.Ceiling),
					false));
			Operators.Add(
				"floor",
				new Operator(
					"floor",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(argv, l, Math.Floor),
					false));
			// Convert.ToInt32 rounds to the nearest integer with ties to even (4.5 gives 4, 5.5
			// gives 6). It throws OverflowException for NaN or values outside the int range.
			Operators.Add(
				"fac",
				new Operator(
					"fac",
					1,
					2,
					(argv, l) => ExecuteUnaryFunction(
						argv,
						l,
						delegate(double a)
						{
							return Maths.Factorial(Convert.ToInt32(a));
						}),
					false));
			// The first argument is the base: nlog(2, 8) = ln 8 / ln 2 = 3.
			Operators.Add(
				"nlog",
				new Operator(
					"nlog",
					2,
					5,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return Math.Log(b) / Math.Log(a);
						}),
					false));
			// The second argument is converted to an int by Convert.ToInt32 with its rounding, so
			// 2.6 asks for 3 significant digits.
			Operators.Add(
				"significants",
				new Operator(
					"significants",
					2,
					5,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return Utils.Round.RoundSignificant(a, Convert.ToInt32(b));
						}),
					false));
			Operators.Add(
				"item",
				new Operator(
					"item",
					2,
					5,
					delegate(List<double[]> argv, int l)
						{
							// Indices outside 1..length are clamped by GetArgValue, so an index of
							// 0 or below returns the first element and a too-large index returns
							// the last. Example: argv[0] = {5, 6, 7}, argv[1] = {3, 1} and l = 2
							// give {7, 5}.
							var result = new double[l];
							for (int i = 0; i < l; i++)
							{
								// Einfaches Index-array sollte anfängglich mit 1 beginnen, Zählung beginnt jedoch mit 0, daher -1.
								var index = Convert.ToInt32(GetArgValue(argv[1], i));
								// Schon hier auf Double casten, da das Standard-ArrayExpression-Argument vom Typ Double ist.
								result[i] = Convert.ToDouble(GetArgValue(argv[0], index - 1));
							}
							return result;
						},
					false));
			// The four complex variants per operation differ only in which part of the quotient or
			// product they return: argument, imaginary part, modulus or real part. The arguments
			// are the real and imaginary parts of the dividend, then those of the divisor.
			Operators.Add(
				"complexdiv_arg",
				new Operator(
					"complexdiv_arg",
					4,
					2,
					(argv, l) => ExecuteComplexFunction(argv, l, delegate(Complex a, Complex b) { return (a / b).GetArgument(); }),
					false));
			Operators.Add(
				"complexdiv_imag",
				new Operator(
					"complexdiv_imag",
					4,
					2,
					(argv, l) => ExecuteComplexFunction(argv, l, delegate(Complex a, Complex b) { return (a / b).Imaginary; }),
					false));
			Operators.Add(
				"complexdiv_mod",
				new Operator(
					"complexdiv_mod",
					4,
					2,
					(argv, l) => ExecuteComplexFunction(argv, l, delegate(Complex a, Complex b) { return (a / b).Modulus; }),
					false));
			Operators.Add(
				"complexdiv_real",
				new Operator(
					"complexdiv_real",
					4,
					2,
					(argv, l) => ExecuteComplexFunction(argv, l, delegate(Complex a, Complex b) { return (a / b).Real; }),
					false));
			Operators.Add(
				"complexmult_arg",
				new Operator(
					"complexmult_arg",
					4,
					2,
					(argv, l) => ExecuteComplexFunction(argv, l, delegate(Complex a, Complex b) { return (a * b).GetArgument(); }),
					false));
			Operators.Add(
				"complexmult_imag",
				new Operator(
					"complexmult_imag",
					4,
					2,
					(argv, l) => ExecuteComplexFunction(argv, l, delegate(Complex a, Complex b) { return (a * b).Imaginary; }),
					false));
			Operators.Add(
				"complexmult_mod",
				new Operator(
					"complexmult_mod",
					4,
					2,
					(argv, l) => ExecuteComplexFunction(argv, l, delegate(Complex a, Complex b) { return (a * b).Modulus; }),
					false));
			Operators.Add(
				"complexmult_real",
				new Operator(
					"complexmult_real",
					4,
					2,
					(argv, l) => ExecuteComplexFunction(argv, l, delegate(Complex a, Complex b) { return (a * b).Real; }),
					false));
			// Only an exact 0 maps to 1; every other value, including NaN, maps to 0.
			Operators.Add(
				"!",
				new Operator(
					"!",
					1,
					1,
					(argv, l) => ExecuteUnaryFunction(argv, l, delegate(double a) { return a == 0 ? 1 : 0; }),
					true));
			// The C# remainder takes the sign of the dividend, so −7 % 3 = −1, and x % 0 gives
			// NaN.
			Operators.Add(
				"%",
				new Operator(
					"%",
					2,
					4,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return a % b;
						}),
					true));
			// The comparisons return 1 or 0. Any comparison with NaN is false, so >, <, >=, <= and
			// == give 0 for NaN, while != gives 1.
			Operators.Add(
				">",
				new Operator(
					">",
					2,
					7,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return a > b ? 1 : 0;
						}),
					true));
			Operators.Add(
				"<",
				new Operator(
					"<",
					2,
					7,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return a < b ? 1 : 0;
						}),
					true));
			Operators.Add(
				">=",
				new Operator(
					">=",
					2,
					7,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return a >= b ? 1 : 0;
						}),
					true));
			Operators.Add(
				"<=",
				new Operator(
					"<=",
					2,
					7,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return a <= b ? 1 : 0;
						}),
					true));
			Operators.Add(
				"==",
				new Operator(
					"==",
					2,
					8,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return a == b ? 1 : 0;
						}),
					true));
			Operators.Add(
				"!=",
				new Operator(
					"!=",
					2,
					8,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return a != b ? 1 : 0;
						}),
					true));
			// Only values exactly equal to 1 count as true here, so 2 && 1 gives 0, whereas "!"
			// treats any non-zero value as true.
			Operators.Add(
				"&&",
				new Operator(
					"&&",
					2,
					10,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return a == 1 && b == 1 ? 1 : 0;
						}),
					true));
			// As with "&&", only an exact 1 counts: 0.5 || 0 gives 0.
			Operators.Add(
				"||",
				new Operator(
					"||",
					2,
					11,
					(argv, l) => ExecuteBinaryFunction(
						argv,
						l,
						delegate(double a, double b)
						{
							return a == 1 || b == 1 ? 1 : 0;
						}),
					true));
			// true and false are stored as 1 and 0, the same values that the comparison and logic
			// operators produce.
			Constants.Add("euler", Math.E);
			Constants.Add("pi", Math.PI);
			Constants.Add("nan", Double.NaN);
			Constants.Add("infinity", Double.PositiveInfinity);
			Constants.Add("true", 1d);
			Constants.Add("false", 0d);
			// argv[0] is copied as x and argv[1] as y; the order comes only from the first element
			// of argv[2]. Differentiate receives y before x, and the result length is whatever it
			// returns, independent of l.
			Operators.Add(
				"derivative",
				new Operator(
					"derivative",
					3,
					2,
					delegate(List<double[]> argv, int l)
						{
							IList<double> x = new List<double>(argv[0]);
							var y = new List<double>(argv[1]);
							var o = Convert.ToInt32(GetArgValue(argv[2], 0));
							var d = Differentiation.Differentiate(y, x, o);
							return d.ToArray();
						},
					false));
			// The first expression argument is passed second and the second is passed first. This
			// keeps the same x-then-y argument order in expressions as derivative.
			Operators.Add(
				"integrate",
				new Operator(
					"integrate",
					2,
					2,
					(argv, l) =>
						{
							var integrator = new Integration();
							return integrator.IntegrateFast(argv[1], argv[0]);
						},
					false));
			// The filter result is returned directly, so its length comes from the filter, not
			// from l.
			Operators.Add(
				"spikereject",
				new Operator(
					"spikereject",
					1,
					2,
					(argv, l) => Smoothing1D.SpikeRejectionFiltering(argv[0]),
					false));
			// The window sizes and the order are read from the first element of arguments 2 to 4.
			// The input is returned unchanged if either side is negative, if both are zero, or if
			// there are fewer points than the window needs. For example, left 2 and right 2 need
			// at least 5 points.
			Operators.Add(
				"savitzkygolay",
				new Operator(
					"savitzkygolay",
					4,
					2,
					delegate(List<double[]> argv, int l)
						{
							var leftPoints = Convert.ToInt32(GetArgValue(argv[1], 0));
							var rightPoints = Convert.ToInt32(GetArgValue(argv[2], 0));
							var order = Convert.ToInt32(GetArgValue(argv[3], 0));
							if (leftPoints < 0 || rightPoints < 0 || ((leftPoints == 0 && rightPoints == 0)
							                                          || argv[0].Count() < (leftPoints + rightPoints + 1)))
							{
								return argv[0];
							}

							return Smoothing1D.SavitzkyGolayFiltering(argv[0], leftPoints, rightPoints, 0, order).ToArray();
						},
					false));
			Operators.Add(
				"fft_imag",
				new Operator(
					"fft_imag",
					2,
					2,
					delegate(List<double[]> argv, int l)
						{
							// An empty input returns an empty array before any padding or
							// transform is attempted.
							if (argv[0].Count() == 0)
							{
								return new double[0];
							}

							// Finds the smallest power of two that is at least 2 and not below the
							// input length. For 5 points the loop goes 2, 4, 8, and it stops at 2
							// even for a single point.
							var powerOfTwoRoot = 2;
							while (powerOfTwoRoot < argv[0].Count())
							{
								powerOfTwoRoot *= 2;
							}

							var expandedArgv0 = new double[powerOfTwoRoot];
							for (int i = 0; i < powerOfTwoRoot; i++)
							{
								// Positions past the input are zero-padded; for 5 points, entries
								// 5 to 7 of the 8 are 0.
								expandedArgv0[i] = i < argv[0].Count() ? argv[0][i] : 0;
							}

							var fftResult = Fourier.Fourier.FFT_ForwardNotInverted(expandedArgv0);
							// The flag is rounded before the comparison, so 0.6 becomes 1 and
							// turns normalisation on, while 0.4 becomes 0 and leaves it off.
							if (Convert.ToInt32(GetArgValue(argv[1], 0)) >= 1)
							{
								fftResult = new FftNormalize(fftResult.Count()).Values(fftResult).ToArray();
							}

							var result = new double[fftResult.Count()];
							for (int i = 0; i < fftResult.Count(); i++)
							{
								result[i] = fftResult[i].Imaginary;
							}

							return result;
						},
					false));
			// Identical to fft_imag except that real parts are returned. Both pad the same input
			// length to the same power of two, so their entries line up index by index.
			Operators.Add(
				"fft_real",
				new Operator(
					"fft_real",
					2,
					2,
					delegate(List<double[]> argv, int l)
						{
							if (argv[0].Count() == 0)
							{
								return new double[0];
							}

							var powerOfTwoRoot = 2;
							while (powerOfTwoRoot < argv[0].Count())
							{
								powerOfTwoRoot *= 2;
							}

							var expandedArgv0 = new double[powerOfTwoRoot];
							for (int i = 0; i < powerOfTwoRoot; i++)
							{
								expandedArgv0[i] = i < argv[0].Count() ? argv[0][i] : 0;
							}

							var fftResult = Fourier.Fourier.FFT_ForwardNotInverted(expandedArgv0);
							if (Convert.ToInt32(GetArgValue(argv[1], 0)) >= 1)
							{
								fftResult = new FftNormalize(fftResult.Count()).Values(fftResult).ToArray();
							}

							var result = new double[fftResult.Count()];
							for (int i = 0; i < fftResult.Count(); i++)
							{
								result[i] = fftResult[i].Real;
							}

							return result;
						},
					false));
			// argv[0] is taken as the x axis, and only its length, minimum and maximum are used.
			Operators.Add(
				"fft_frequency",
				new Operator(
					"fft_frequency",
					1,
					2,
					delegate(List<double[]> argv, int l)
						{
							if (argv[0].Count() == 0)
							{
								return new double[0];
							}

							var powerOfTwoRoot = 2;
							while (powerOfTwoRoot < argv[0].Count())
							{
								powerOfTwoRoot *= 2;
							}

							// delta is the sample density (n − 1)/(max − min) divided by the
							// padded length. For x = 0..9 there are 10 points with a range of 9,
							// which gives 1 per unit; with padding to 16, delta is 1/16.
							var delta = (argv[0].Count() - 1) / (argv[0].Max() - argv[0].Min()) / powerOfTwoRoot;

							// Only half the padded length is produced, so 16 padded points give 8
							// frequencies: 0, 1/16, …, 7/16.
							var result = new double[powerOfTwoRoot / 2];
							for (int i = 0; i < result.Count(); i++)
							{
								result[i] = i * delta;
							}

							return result;
						},
					false));
			Operators.Add(
				"expand",
				new Operator(
					"expand",
					2,
					2,
					delegate(List<double[]> argv, int l)
						{
							// Returns empty for empty input before reading the new size, which
							// comes from the first element of argv[1].
							if (argv[0].Count() == 0)
							{
								return new double[0];
							}

							var newSize = Convert.ToInt32(GetArgValue(argv[1], 0));
							return Expand.ExpandLinearSingle(argv[0], newSize).ToArray();
						},
					false));
			Operators.Add(
				"shrinkstandard",
				new Operator(
					"shrinkstandard",
					2,
					2,
					delegate(List<double[]> argv, int l)
						{
							// The data is copied into a new List<double> before shrinking, and the
							// target size is the first element of argv[1] after rounding.
							var newSize = Convert.ToInt32(GetArgValue(argv[1], 0));
							return Shrink.ShrinkingStandard<double>(new List<double>(argv[0]), newSize).ToArray();
						},
					false));
			Operators.Add(
				"shrinkmean",
				new Operator(
					"shrinkmean",
					2,
					2,
					delegate(List<double[]> argv, int l)
						{
							var newSize = Convert.ToInt32(GetArgValue(argv[1], 0));
							// The return value of ShrinkingMean is treated as a List<double>
							// before ToArray is called.
							return ((object)Shrink.ShrinkingMean(argv[0], newSize) as List<double>).ToArray();
						},
					false));
			Operators.Add(
				"shrinkdifferential",
				new Operator(
					"shrinkdifferential",
					3,
					2,
					delegate(List<double[]> argv, int l)
						{
							// The target size is the first element of the third argument. The
							// first two arguments are passed in swapped order, and the out list of
							// new abscissa values is discarded here.
							var newSize = Convert.ToInt32(GetArgValue(argv[2], 0));
							IList<double> newWaveNumbers;
							return Shrink.ShrinkingDifferential(argv[1], argv[0], newSize, out newWaveNumbers).ToArray();
						},
					false));
			Operators.Add(
				"shrinkdifferential_ordinate",
				new Operator(
					"shrinkdifferential",
					3,
					2,
					delegate(List<double[]> argv, int l)
						{
							// Runs the same shrink as the previous operator but returns the out
							// list of new abscissa values instead of the shrunk data.
							var newSize = Convert.ToInt32(GetArgValue(argv[2], 0));
							IList<double> newWaveNumbers;
							Shrink.ShrinkingDifferential(argv[1], argv[0], newSize, out newWaveNumbers);
							return newWaveNumbers.ToArray();
						},
					false));
			// This must stay after every Operators.Add call, or names registered later would not
			// count. Starting at −1 means an empty collection leaves −1. With the current keys the
			// result is 27, the length of "shrinkdifferential_ordinate".
			MaximumOperatorLength = -1;
			foreach (string _operator in Operators.Keys)
			{
				if (_operator.Length > MaximumOperatorLength)
				{
					MaximumOperatorLength = _operator.Length;
				}
			}
		}

		/// <summary>
		/// Liefert den Argumentwert an der Stelle Index. Außerhalb des Bereichs wird der erste bzw. letzte Wert geliefert,
		/// bei leerem Argument NaN.
		/// </summary>
		/// <param name="arg">Zu durchsuchendes Argument.</param>
		/// <param name="index">Eventueller Index.</param>
		/// <returns>Der Argumentwert an der Stelle Index.</returns>
		private static double GetArgValue(double[] arg, int index)
		{
			// Clamps the index instead of throwing. For arg = {4, 5, 6}, index 7 returns 6, index
			// −1 returns 4, and an empty arg returns NaN for either out-of-range direction.
			if (index >= arg.Length)
			{
				if (arg.Length == 0)
				{
					return Double.NaN;
				}

				return arg[arg.Length - 1];
			}

			if (index < 0)
			{
				if (arg.Length == 0)
				{
					return Double.NaN;
				}

				return arg[0];
			}

			return arg[index];
		}
		
		/// <summary>
		/// Alias-Typ für Delegeiert.
		/// </summary>
		/// <param name="d1">d1.</param>
		/// <param name="d2">d2.</param>
		/// <returns>Funktion zweier Parameter.</returns>
		private delegate double BinaryFunction(double d1, double d2);

		/// <summary>
		/// Alias-Typ für Delegeiert.
		/// </summary>
		/// <param name="a">Komplexer 1. Parameter.</param>
		/// <param name="b">Komplexer 2. Parameter.</param>
		/// <returns>Funktion zweier komplexer Parameter.</returns>
		private delegate double ComplexFunction(Complex a, Complex b);

		/// <summary>
		/// Alias-Typ für Delegeiert.
		/// </summary>
		/// <param name="d1">Eine Funktion eines Parameter.</param>
		/// <returns>Funktion eines Parameter.</returns>
		private delegate double UnaryFunction(double d1);
	}
}
