/*
 * Holds an exact rational value as a reduced pair of longs. The constructor moves the sign into
 * the numerator and divides by the greatest common divisor. The + and / operators build their
 * results through it, so those come out reduced too. The IConvertible members convert through the
 * double Value, rounding for integer targets.
 */
using System;
using System.Globalization;

namespace LanvaVan.Maths
{
	/// <summary>
	/// An exact fraction Numerator / Denominator of two longs, kept reduced with a positive
	/// denominator. 0/0 is NaN.
	/// </summary>
	[Serializable]
	public struct Fraction : IConvertible
	{
		private readonly long _numerator;
		private readonly long _denominator;

		public Fraction(long numerator, long denominator)
		{
			// Worked: (3, -6) becomes (-3, 6), then the divisor 3 reduces it to -1/2.
			if (denominator < 0)
			{
				numerator = -numerator;
				denominator = -denominator;
			}
			// The divisor is computed in double; 0/5 reduces to 0/1, while 0/0 has divisor 0 and
			// stays 0/0, which IsNaN recognises.
			long gcd = (long)GreatestCommonDivisor(numerator, denominator);
			if (gcd > 1)
			{
				numerator /= gcd;
				denominator /= gcd;
			}
			_numerator = numerator;
			_denominator = denominator;
		}

		public long Numerator
		{
			get { return _numerator; }
		}

		public long Denominator
		{
			get { return _denominator; }
		}

		/// <summary>
		/// The value as double.
		/// </summary>
		public double Value
		{
			// 0/0 yields double.NaN here.
			get { return (double)_numerator / _denominator; }
		}

		public static bool IsNaN(Fraction fraction)
		{
			return fraction._numerator == 0 && fraction._denominator == 0;
		}

		/// <summary>
		/// The greatest common divisor of a and b (Euclid), always positive; 0 when both are 0.
		/// </summary>
		public static double GreatestCommonDivisor(double a, double b)
		{
			a = Math.Abs(a);
			b = Math.Abs(b);
			while (b != 0)
			{
				// Worked: gcd(12, 18) steps 12,18 to 18,12 to 12,6 to 6,0 and returns 6.
				double remainder = a % b;
				a = b;
				b = remainder;
			}
			return a;
		}

		public static explicit operator Fraction(long value)
		{
			return new Fraction(value, 1);
		}

		public static Fraction operator +(Fraction a, Fraction b)
		{
			// a/b + c/d = (ad + bc)/bd, reduced afterwards; 1/2 + 1/3 gives 5/6.
			return new Fraction(a._numerator * b._denominator + b._numerator * a._denominator, a._denominator * b._denominator);
		}

		public static Fraction operator /(Fraction a, long b)
		{
			// A negative divisor flips the sign through the constructor: (3/4) / -2 gives -3/8.
			return new Fraction(a._numerator, a._denominator * b);
		}

		public override string ToString()
		{
			return _numerator.ToString(CultureInfo.InvariantCulture) + "/" + _denominator.ToString(CultureInfo.InvariantCulture);
		}

		#region IConvertible: the value, rounded for the integer types

		public TypeCode GetTypeCode()
		{
			return TypeCode.Object;
		}

		public bool ToBoolean(IFormatProvider provider)
		{
			return _numerator != 0;
		}

		public char ToChar(IFormatProvider provider)
		{
			return Convert.ToChar(ToInt64(provider));
		}

		public sbyte ToSByte(IFormatProvider provider)
		{
			// Convert from double rounds to the nearest integer, ties to even, and throws
			// OverflowException outside the target range.
			return Convert.ToSByte(Value);
		}

		public byte ToByte(IFormatProvider provider)
		{
			return Convert.ToByte(Value);
		}

		public short ToInt16(IFormatProvider provider)
		{
			return Convert.ToInt16(Value);
		}

		public ushort ToUInt16(IFormatProvider provider)
		{
			return Convert.ToUInt16(Value);
		}

		public int ToInt32(IFormatProvider provider)
		{
			return Convert.ToInt32(Value);
		}

		public uint ToUInt32(IFormatProvider provider)
		{
			return Convert.ToUInt32(Value);
		}

		public long ToInt64(IFormatProvider provider)
		{
			return Convert.ToInt64(Value);
		}

		public ulong ToUInt64(IFormatProvider provider)
		{
			return Convert.ToUInt64(Value);
		}

		public float ToSingle(IFormatProvider provider)
		{
			return (float)Value;
		}

		public double ToDouble(IFormatProvider provider)
		{
			return Value;
		}

		public decimal ToDecimal(IFormatProvider provider)
		{
			return (decimal)_numerator / _denominator;
		}

		public DateTime ToDateTime(IFormatProvider provider)
		{
			throw new InvalidCastException("A fraction is no date.");
		}

		public string ToString(IFormatProvider provider)
		{
			return ToString();
		}

		public object ToType(Type conversionType, IFormatProvider provider)
		{
			return Convert.ChangeType(Value, conversionType, provider);
		}

		#endregion
	}
}
