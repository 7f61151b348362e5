using System;
using LanvaVan.Maths.LinearAlgebra;

namespace LanvaVan.Maths
{
	/// <summary>
	/// Base class for mathematical functions with 2 variables.
	/// </summary>
	[Serializable()]
	public class MathFunction3D
	{
		/// <summary>
		/// Mathematical function
		/// </summary>
		protected DoubleFunction3D _function;

		/// <summary>
		/// Coefficients of independent variable x
		/// </summary>
		protected double[] _coefficientsX;

		/// <summary>
		/// Coefficients of independent variable y
		/// </summary>
		protected double[] _coefficientsY;

		/// <summary>
		/// Mathematical function.
		/// </summary>
		public MathFunction3D()
		{ }

		/// <summary>
		/// Mathematical function.
		/// </summary>
		/// <param name="f">Function</param>
		public MathFunction3D( DoubleFunction3D f )
		{
			// The delegate is stored as given; GetFunctionValue throws if it is null.
			_function = f;
		}

		/// <summary>
		/// Get mathematical function
		/// </summary>
		public DoubleFunction3D Function { get { return _function; } }

		/// <summary>
		/// Get value from function
		/// </summary>
		/// <param name="x">Independent variable x</param>
		/// <param name="y">Independent variable y</param>
		/// <returns>Function value</returns>
		public double GetFunctionValue(double x, double y)
		{
			// Calls the stored delegate directly with no range checks.
			return Function(x, y);
		}

		#region ToString methods

		/// <summary>
		/// Returns the function as a string in the default format.
		/// </summary>
		/// <returns></returns>
		public override string ToString()	
		{
			return ToString( string.Empty );
		}

		/// <summary>
		/// Returns the function as a string in the requested format.
		/// This is a customizable version of ToString.		
		/// </summary>
		/// <returns></returns>
		public virtual string ToString( string format )	
		{
			// The base class has no textual form; derived classes override this.
			return string.Empty;
		}

		#endregion ToString methods
	}
} 
