using System;
using System.Collections.Generic;
using System.Globalization;

namespace LanvaVan.Maths
{
	/// <summary>
	/// A complex number Re + i*Im. The transcendental functions are computed with
	/// System.Numerics.Complex; angles are in radians.
	/// </summary>
	[Serializable]
	public struct Complex : IEquatable<Complex>
	{
		/// <summary>
		/// Real part.
		/// </summary>
		public double Re;

		/// <summary>
		/// Imaginary part.
		/// </summary>
		public double Im;

		public static readonly Complex Zero = new Complex(0.0, 0.0);
		public static readonly Complex One = new Complex(1.0, 0.0);
		public static readonly Complex I = new Complex(0.0, 1.0);
		public static readonly Complex Infinity = new Complex(double.PositiveInfinity, double.PositiveInfinity);
		public static readonly Complex NaN = new Complex(double.NaN, double.NaN);

		public Complex(double real, double imaginary)
		{
			Re = real;
			Im = imaginary;
		}

		/// <summary>
		/// A real number as complex number.
		/// </summary>
		public Complex(double real)
			: this(real, 0.0)
		{
		}

		public double Real
		{
			get { return Re; }
			set { Re = value; }
		}

		public double Imaginary
		{
			get { return Im; }
			set { Im = value; }
		}

		/// <summary>
		/// The absolute value |z|; setting it keeps the argument.
		/// </summary>
		public double Modulus
		{
			get { return ToNumerics(this).Magnitude; }
			set { this = FromModulusPhase(value, Phase); }
		}

		/// <summary>
		/// The argument of z in radians, in (-pi, pi].
		/// </summary>
		public double Phase
		{
			get { return Math.Atan2(Im, Re); }
		}

		/// <summary>
		/// The argument of z in radians, in (-pi, pi].
		/// </summary>
		public double GetArgument()
		{
			return Phase;
		}

		/// <summary>
		/// Sets the argument (radians), keeping the modulus.
		/// </summary>
		public void SetArgument(double argument)
		{
			this = FromModulusPhase(Modulus, argument);
		}

		/// <summary>
		/// A copy of this number.
		/// </summary>
		public Complex Clone()
		{
			return new Complex(Re, Im);
		}

		/// <summary>
		/// The number as one double: its modulus.
		/// </summary>
		public double ToDouble(IFormatProvider provider)
		{
			return Modulus;
		}

		public static Complex FromModulusPhase(double modulus, double phase)
		{
			return new Complex(modulus * Math.Cos(phase), modulus * Math.Sin(phase));
		}

		public static bool IsNaN(Complex c)
		{
			return double.IsNaN(c.Re) || double.IsNaN(c.Im);
		}

		public static bool IsZero(Complex c)
		{
			return c.Re == 0.0 && c.Im == 0.0;
		}

		public static Complex Conjugate(Complex c)
		{
			return new Complex(c.Re, -c.Im);
		}

		public static Complex Exp(Complex c)
		{
			return FromNumerics(System.Numerics.Complex.Exp(ToNumerics(c)));
		}

		/// <summary>
		/// The natural logarithm (principal value).
		/// </summary>
		public static Complex Log(Complex c)
		{
			return FromNumerics(System.Numerics.Complex.Log(ToNumerics(c)));
		}

		public static Complex Sqrt(Complex c)
		{
			return FromNumerics(System.Numerics.Complex.Sqrt(ToNumerics(c)));
		}

		public static Complex Sinh(Complex c)
		{
			return FromNumerics(System.Numerics.Complex.Sinh(ToNumerics(c)));
		}

		public static Complex Cosh(Complex c)
		{
			return FromNumerics(System.Numerics.Complex.Cosh(ToNumerics(c)));
		}

		public static Complex Tanh(Complex c)
		{
			return FromNumerics(System.Numerics.Complex.Tanh(ToNumerics(c)));
		}

		/// <summary>
		/// The hyperbolic cotangent cosh(z) / sinh(z).
		/// </summary>
		public static Complex Coth(Complex c)
		{
			return Cosh(c) / Sinh(c);
		}

		public static Complex Pow(Complex c, double exponent)
		{
			if (exponent == 2.0)
			{
				return c * c;
			}
			return FromNumerics(System.Numerics.Complex.Pow(ToNumerics(c), exponent));
		}

		public static Complex Pow(Complex c, Complex exponent)
		{
			return FromNumerics(System.Numerics.Complex.Pow(ToNumerics(c), ToNumerics(exponent)));
		}

		/// <summary>
		/// Returns 1 / (re[i] + i*im[i]) for each pair of the two lists.
		/// </summary>
		public static List<Complex> GetInverseComplexList(IList<double> re, IList<double> im)
		{
			var result = new List<Complex>(re.Count);
			for (int i = 0; i < re.Count; i++)
			{
				result.Add(One / new Complex(re[i], im[i]));
			}
			return result;
		}

		/// <summary>
		/// Parses "a", "b i", "bi", "a+bi", "a-bi", "a+I*b", "a-I*b", "I*b" and "i" (invariant
		/// culture, no spaces inside a number).
		/// </summary>
		public static Complex Parse(string s)
		{
			if (s == null)
			{
				throw new ArgumentNullException("s");
			}
			string text = s.Replace(" ", string.Empty);
			if (text.Length == 0)
			{
				throw new FormatException("Empty string is no complex number.");
			}

			double re = 0.0;
			double im = 0.0;
			// Split into signed terms; a sign directly after an exponent 'e' belongs to the number.
			var terms = new List<string>();
			int start = 0;
			for (int i = 1; i < text.Length; i++)
			{
				if ((text[i] == '+' || text[i] == '-') && char.ToLowerInvariant(text[i - 1]) != 'e' && text[i - 1] != '*')
				{
					terms.Add(text.Substring(start, i - start));
					start = i;
				}
			}
			terms.Add(text.Substring(start));

			foreach (string term in terms)
			{
				string t = term;
				double sign = 1.0;
				if (t.StartsWith("+"))
				{
					t = t.Substring(1);
				}
				else if (t.StartsWith("-"))
				{
					sign = -1.0;
					t = t.Substring(1);
				}

				bool imaginary = false;
				if (t.StartsWith("I*", StringComparison.OrdinalIgnoreCase))
				{
					imaginary = true;
					t = t.Substring(2);
				}
				else if (t.EndsWith("*I", StringComparison.OrdinalIgnoreCase))
				{
					imaginary = true;
					t = t.Substring(0, t.Length - 2);
				}
				else if (t.EndsWith("i", StringComparison.OrdinalIgnoreCase) && !t.EndsWith("Infinity", StringComparison.OrdinalIgnoreCase))
				{
					imaginary = true;
					t = t.Substring(0, t.Length - 1);
				}

				double value = t.Length == 0 && imaginary
					? 1.0
					: double.Parse(t, NumberStyles.Float, CultureInfo.InvariantCulture);
				if (imaginary)
				{
					im += sign * value;
				}
				else
				{
					re += sign * value;
				}
			}
			return new Complex(re, im);
		}

		/// <summary>
		/// Writes the number without loss of digits in the form Parse reads back, e.g. "3+I*4" or
		/// "3-I*4".
		/// </summary>
		public string ToExactString()
		{
			return Re.ToString("R", CultureInfo.InvariantCulture)
				+ (Im < 0 || (Im == 0 && double.IsNegativeInfinity(1.0 / Im)) ? "-I*" : "+I*")
				+ Math.Abs(Im).ToString("R", CultureInfo.InvariantCulture);
		}

		public override string ToString()
		{
			return Re.ToString(CultureInfo.CurrentCulture) + (Im < 0 ? " - " : " + ")
				+ Math.Abs(Im).ToString(CultureInfo.CurrentCulture) + "i";
		}

		public bool Equals(Complex other)
		{
			return Re.Equals(other.Re) && Im.Equals(other.Im);
		}

		public override bool Equals(object obj)
		{
			return obj is Complex && Equals((Complex)obj);
		}

		public override int GetHashCode()
		{
			return Re.GetHashCode() ^ (Im.GetHashCode() << 1);
		}

		public static implicit operator Complex(double value)
		{
			return new Complex(value, 0.0);
		}

		public static bool operator ==(Complex a, Complex b)
		{
			return a.Re == b.Re && a.Im == b.Im;
		}

		public static bool operator !=(Complex a, Complex b)
		{
			return !(a == b);
		}

		public static Complex operator +(Complex a)
		{
			return a;
		}

		public static Complex operator -(Complex a)
		{
			return new Complex(-a.Re, -a.Im);
		}

		public static Complex operator +(Complex a, Complex b)
		{
			return new Complex(a.Re + b.Re, a.Im + b.Im);
		}

		public static Complex operator -(Complex a, Complex b)
		{
			return new Complex(a.Re - b.Re, a.Im - b.Im);
		}

		public static Complex operator *(Complex a, Complex b)
		{
			return new Complex(a.Re * b.Re - a.Im * b.Im, a.Re * b.Im + a.Im * b.Re);
		}

		public static Complex operator *(Complex a, double b)
		{
			return new Complex(a.Re * b, a.Im * b);
		}

		public static Complex operator *(double a, Complex b)
		{
			return new Complex(a * b.Re, a * b.Im);
		}

		public static Complex operator /(Complex a, Complex b)
		{
			return FromNumerics(ToNumerics(a) / ToNumerics(b));
		}

		public static Complex operator /(Complex a, double b)
		{
			return new Complex(a.Re / b, a.Im / b);
		}

		/// <summary>
		/// Power: a ^ b is a raised to b (note that ^ binds weaker than + and *).
		/// </summary>
		public static Complex operator ^(Complex a, double b)
		{
			return Pow(a, b);
		}

		public static Complex operator ^(Complex a, Complex b)
		{
			return Pow(a, b);
		}

		private static System.Numerics.Complex ToNumerics(Complex c)
		{
			return new System.Numerics.Complex(c.Re, c.Im);
		}

		private static Complex FromNumerics(System.Numerics.Complex c)
		{
			return new Complex(c.Real, c.Imaginary);
		}
	}
}
