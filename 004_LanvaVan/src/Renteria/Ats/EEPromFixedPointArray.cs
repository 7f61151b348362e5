/*
 * Stores doubles as packed integers that share one decimal exponent held in the base MetaData,
 * each element being its integer times 10 to that exponent. A shadow array keeps the exact doubles
 * written, so a change of exponent re-encodes every element from its original value. A write picks
 * the exponent from the largest magnitude, and it is refused if another nonzero element would
 * become zero.
 */
using System;
using System.Linq;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils;
using System.Drawing.Design;

namespace LanvaVan.Renteria.Ats
{
	public class EEPromFixedPointArray : CompactBitstringArray
	{
		protected double _fixedPointBase;
		protected int _relevantDigits;
		protected bool _unsigned;
		private readonly double[] _shadowData;

		public EEPromFixedPointArray(int relevantDigits, bool unsigned, int length)
			: base(relevantDigitsToBitstringLength(relevantDigits, unsigned), length, 8)
		{
			// Starts at exponent 0, giving a base of 1. The constructor taking external contents
			// instead keeps whatever exponent MetaData already holds.
			_exponent = 0;
			_unsigned = unsigned;
			_relevantDigits = relevantDigits;
			_shadowData = new double[Length];
			_fixedPointBase = Math.Pow(10, Convert.ToDouble(_exponent));
		}

		public EEPromFixedPointArray(int relevantDigits, bool unsigned, byte[] externalContents)
			: base(relevantDigitsToBitstringLength(relevantDigits, unsigned), externalContents, 8)
		{
			_unsigned = unsigned;
			_relevantDigits = relevantDigits;
			_shadowData = new double[Length];
			_fixedPointBase = Math.Pow(10, Convert.ToDouble(_exponent));
			
			for (int i = 0; i < Length; i++)
			{
				_shadowData[i] = this[i];
			}
		}
		public double this[int ix]
		{
			get
			{
				int x;
				if (_unsigned)
				{
					x = GetContentsAtIndex(ix);
				}
				else
				{
					x = GetSignedContentsAtIndex(ix);
				}
				return Round.RoundSignificant((double)x * _fixedPointBase, _relevantDigits);
			}
			set
			{
				double oldValueAtIndex = _shadowData[ix];
				// The old value at ix is cleared first so that it cannot hold the exponent up
				// while the new value is fitted.
				_shadowData[ix] = 0d;
				if (DetermineFixedExponent(value))
				{
					_shadowData[ix] = value;
					SetContentsAtIndex(ix, CalculateIntPattern(value));
				}
				else
				{
					_shadowData[ix] = oldValueAtIndex;
					DetermineFixedExponent(oldValueAtIndex);
					SetContentsAtIndex(ix, CalculateIntPattern(oldValueAtIndex));
					// Before throwing, the old value and its exponent are restored, leaving the
					// array as it was.
					throw new ApplicationException("Out of range");
				}
			}
		}

		protected int _exponent 
		{ 
			get { return MetaData; }
			set { MetaData = value; }
		}
		private int CalculateIntPattern(Double value)
		{
			return Convert.ToInt32(Math.Round(value / _fixedPointBase));
		}

		private Boolean DetermineFixedExponent(Double value)
		{
			// Starting floor: after relevantDigits - 1 is subtracted below, an all-zero array ends
			// at exponent -322 for any digit count.
			int minExponent = -324 + _relevantDigits + 1;
			foreach (double d in _shadowData)
			{
				if (d != (double)0) minExponent = Math.Max(minExponent, Convert.ToInt32(Math.Floor(Math.Log10(Math.Abs(d)))));
			}
			if (value != 0)
				minExponent = Math.Max(minExponent, Convert.ToInt32(Math.Floor(Math.Log10(Math.Abs(value)))));
			// For example, with 4 digits and 123.4 as the largest value, floor(log10) is 2 and the
			// exponent becomes -1. 123.4 is then stored as 1234 and 0.5 as 5, while an existing
			// 0.00001 would encode as 0 and make the change fail.
			minExponent = minExponent - (_relevantDigits - 1);

			if (minExponent != _exponent)
			{
				Int32 oldExponent = _exponent;
				_exponent = minExponent;
				_fixedPointBase = Math.Pow(10, Convert.ToDouble(_exponent));
				for (int i = 0; i < _shadowData.Length; i++)
				{
					Int32 highDigits = CalculateIntPattern(_shadowData[i]);
					if (_shadowData[i] != 0d && highDigits == 0)
					{
						_exponent = oldExponent;
						_fixedPointBase = Math.Pow(10, Convert.ToDouble(_exponent));
						for (int j = 0; j < i; j++)
						{
							SetContentsAtIndex(j, CalculateIntPattern(_shadowData[j]));
						}
						return false;
					}
					SetContentsAtIndex(i, CalculateIntPattern(_shadowData[i]));
				}
			}
			return true;
		}

		private static int relevantDigitsToBitstringLength(int relevantDigits, Boolean unsigned)
		{
			int length = 0;

			// For example, 4 digits gives 9999, which needs 14 bits, plus one sign bit when the
			// array is signed.
			UInt32 max = Convert.ToUInt32(Math.Pow(10, relevantDigits)) - 1;
			while (max > 0)
			{
				max >>= 1;
				length++;
			}
			if (!unsigned) length++;
			return length;
		}
	}
}
