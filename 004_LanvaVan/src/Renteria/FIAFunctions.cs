/*
 * Provides four serializable per-point transforms over lists of frequency-tagged complex values,
 * which the sampler registers as transfer calculators. Each transform walks its input list in
 * order and builds a new list with one new ComplexFreq per point. Each new point keeps its
 * Frequency and changes only the complex value. FunctionDivide divides a fixed complex factor by
 * each value. The other three pass the argument, the real part or the imaginary part through a
 * wrapped real function and keep the rest of the value. The list-of-lists Values overload maps
 * each inner list through the single-list Value.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Maths;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Divides a fixed complex factor by every point, so with the factor 1+0i that the sampler
	/// passes it yields the reciprocal of each value.
	/// </summary>
	[Serializable()]
	public class FunctionDivide : IFunction<IList<ComplexFreq>, IList<ComplexFreq>>, IFunction
	{
		/// <summary>
		/// The 1+0i initializer is always overwritten by the constructor, so it never reaches
		/// Value; it is serialized together with the instance.
		/// </summary>
		private Complex _factor = new Complex(1, 0);

		public FunctionDivide(Complex factor)
		{
			Factor = factor;
		}

		private Complex Factor
		{
			get { return _factor; }
			set { _factor = value; }
		}

		/// <summary>
		/// Builds a new list in input order with the factor divided by each point. For example,
		/// 1+0i over 2+0i gives 0.5+0i, and 1+0i over 0+2i gives 0-0.5i. An empty list gives an
		/// empty list, and a null list throws when the foreach starts.
		/// </summary>
		public IList<ComplexFreq> Value(IList<ComplexFreq> h)
		{
			List<ComplexFreq> result = new List<ComplexFreq>();
			foreach (ComplexFreq item in h)
				result.Add(new ComplexFreq(item.Frequency, Factor / item.Complex));
			return result;
		}

		/// <summary>
		/// Maps each inner list through Value, so the result has one output list per input list, in
		/// the same order.
		/// </summary>
		public List<IList<ComplexFreq>> Values(IList<IList<ComplexFreq>> xList)
		{
			List<IList<ComplexFreq>> result = new List<IList<ComplexFreq>>();
			foreach (IList<ComplexFreq> item in xList)
				result.Add(Value(item));
			return result;
		}

		public List<IList<ComplexFreq>> Values(params IList<ComplexFreq>[] xParams)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public List<double> Coefficients
		{
			get { throw new Exception("The method or operation is not implemented."); }
			set { throw new Exception("The method or operation is not implemented."); }
		}

		public IList<ComplexFreq> Value(params IList<ComplexFreq>[] x)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IList<ComplexFreq> Value(IList<IList<ComplexFreq>> x)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public string ToString(string format)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IList<ComplexFreq> Reverse(IList<ComplexFreq> x)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Keeps each point's modulus and frequency and replaces its argument with the wrapped real
	/// function applied to that argument.
	/// </summary>
	[Serializable()]
	public class FunctionPhase : IFunction<IList<ComplexFreq>, IList<ComplexFreq>>, IFunction
	{
		public FunctionPhase(IFunction<double, double> f)
		{
			FunctionD = f;
		}

		public IFunction<double, double> FunctionD { get; set; }

		/// <summary>
		/// Reads the argument through GetArgument, passes it through FunctionD, and rebuilds the
		/// point from the unchanged modulus and the new phase using the three-argument ComplexFreq
		/// constructor. FunctionD must be set, or the call fails on null.
		/// </summary>
		public ComplexFreq Value(ComplexFreq x)
		{
			double phase = FunctionD.Value(x.Complex.GetArgument());
			return new ComplexFreq(x.Frequency, x.Complex.Modulus, phase);
		}

		/// <summary>
		/// Applies the single-point Value to each item in order and returns a new list; the input
		/// list is not changed.
		/// </summary>
		public IList<ComplexFreq> Value(IList<ComplexFreq> h)
		{
			List<ComplexFreq> result = new List<ComplexFreq>();
			foreach (ComplexFreq item in h)
				result.Add(Value(item));
			return result;
		}

		public List<IList<ComplexFreq>> Values(IList<IList<ComplexFreq>> xList)
		{
			List<IList<ComplexFreq>> result = new List<IList<ComplexFreq>>();
			foreach (IList<ComplexFreq> item in xList)
				result.Add(Value(item));
			return result;
		}

		public List<IList<ComplexFreq>> Values(params IList<ComplexFreq>[] xParams)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public List<double> Coefficients
		{
			get { throw new Exception("The method or operation is not implemented."); }
			set { throw new Exception("The method or operation is not implemented."); }
		}

		public IList<ComplexFreq> Value(params IList<ComplexFreq>[] x)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IList<ComplexFreq> Value(IList<IList<ComplexFreq>> x)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public string ToString(string format)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IList<ComplexFreq> Reverse(IList<ComplexFreq> x)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Passes only the real part through FunctionD; the imaginary part and the frequency are copied
	/// unchanged.
	/// </summary>
	[Serializable()]
	public class FunctionReal : IFunction<IList<ComplexFreq>, IList<ComplexFreq>>, IFunction
	{
		public FunctionReal(IFunction<double, double> f)
		{
			FunctionD = f;
		}

		public IFunction<double, double> FunctionD { get; set; }

		/// <summary>
		/// If FunctionD returns 3 for a point 2+5i, the result is 3+5i at the same frequency.
		/// </summary>
		public ComplexFreq Value(ComplexFreq x)
		{
			double real = FunctionD.Value(x.Complex.Real);
			return new ComplexFreq(x.Frequency, new Complex(real, x.Complex.Imaginary));
		}

		public IList<ComplexFreq> Value(IList<ComplexFreq> h)
		{
			List<ComplexFreq> result = new List<ComplexFreq>();
			foreach (ComplexFreq item in h)
				result.Add(Value(item));
			return result;
		}

		public List<IList<ComplexFreq>> Values(IList<IList<ComplexFreq>> xList)
		{
			List<IList<ComplexFreq>> result = new List<IList<ComplexFreq>>();
			foreach (IList<ComplexFreq> item in xList)
				result.Add(Value(item));
			return result;
		}

		public List<IList<ComplexFreq>> Values(params IList<ComplexFreq>[] xParams)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public List<double> Coefficients
		{
			get { throw new Exception("The method or operation is not implemented."); }
			set { throw new Exception("The method or operation is not implemented."); }
		}

		public IList<ComplexFreq> Value(params IList<ComplexFreq>[] x)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IList<ComplexFreq> Value(IList<IList<ComplexFreq>> x)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public string ToString(string format)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IList<ComplexFreq> Reverse(IList<ComplexFreq> x)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Passes only the imaginary part through FunctionD; the sampler registers it under "IMAGINARY"
	/// with a FunctionFactor built from -1.
	/// </summary>
	[Serializable()]
	public class FunctionImaginary : IFunction<IList<ComplexFreq>, IList<ComplexFreq>>, IFunction
	{
		public FunctionImaginary(IFunction<double, double> f)
		{
			FunctionD = f;
		}

		public IFunction<double, double> FunctionD { get; set; }

		/// <summary>
		/// If FunctionD returns 7 for a point 2+5i, the result is 2+7i. The real part and the
		/// frequency come straight from the input.
		/// </summary>
		public ComplexFreq Value(ComplexFreq x)
		{
			double imaginary = FunctionD.Value(x.Complex.Imaginary);
			return new ComplexFreq(x.Frequency, new Complex(x.Complex.Real, imaginary));
		}

		public IList<ComplexFreq> Value(IList<ComplexFreq> h)
		{
			List<ComplexFreq> result = new List<ComplexFreq>();
			foreach (ComplexFreq item in h)
				result.Add(Value(item));
			return result;
		}

		public List<IList<ComplexFreq>> Values(IList<IList<ComplexFreq>> xList)
		{
			List<IList<ComplexFreq>> result = new List<IList<ComplexFreq>>();
			foreach (IList<ComplexFreq> item in xList)
				result.Add(Value(item));
			return result;
		}

		public List<IList<ComplexFreq>> Values(params IList<ComplexFreq>[] xParams)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public List<double> Coefficients
		{
			get { throw new Exception("The method or operation is not implemented."); }
			set { throw new Exception("The method or operation is not implemented."); }
		}

		public IList<ComplexFreq> Value(params IList<ComplexFreq>[] x)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IList<ComplexFreq> Value(IList<IList<ComplexFreq>> x)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public string ToString(string format)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IList<ComplexFreq> Reverse(IList<ComplexFreq> x)
		{
			throw new NotSupportedException();
		}
	}
}
