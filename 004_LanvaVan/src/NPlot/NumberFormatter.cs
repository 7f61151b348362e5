using System;
using System.Text;

namespace LanvaVan.NPlot
{
	/// <summary>
	/// Provides a general purpose and extensible utility for number formatting
	/// throughout NPlot.
	/// </summary>
	public class NumberFormatter
	{
		#region Public Enums

		/// <summary>
		/// Enumeration of number notation styles.
		/// </summary>
		public enum Style
		{
			/// <summary>
			/// General style notation, the default.
			/// </summary>
			General = 0,
			/// <summary>
			/// Engineering notation; aligns exponents to groups of 3.
			/// </summary>
			Engineering = 1,
			/// <summary>
			/// Scientific notation.
			/// </summary>
			Scientific = 2,
			/// <summary>
			/// Simple decimal notation.
			/// </summary>
			Decimal = 3,
			/// <summary>
			/// Exponential notation (using an exponent sign instead of E).
			/// </summary>
			Exponential = 4,
			/// <summary>
			/// Writes first number and then squared.
			/// </summary>
			Squared = 5,
			/// <summary>
			/// Specified number of decimal points always displayed
			/// </summary>
			DecimalPlaces = 7
		}

		#endregion

		/// <summary>
		/// Instantiate a number formatter with default style etc.
		/// </summary>
		public NumberFormatter()
		{
			// New formatters use General style with the maximum significant digits, which is 7
			// unless MaxSignificantDigits is changed.
			_formatStyle = Style.General;
			// Field initializers run before this constructor body, so MaxSignificantDigits already
			// returns 7 here.
			_significantNumbers = MaxSignificantDigits;
			_unit = string.Empty;
			_numberFormat = GetNumberFormat( _formatStyle );
		}

		/// <summary>
		/// Writes out a formatted number.
		/// </summary>
		/// <param name="value">Number to format.</param>
		/// <returns>A formatted string representation of the input number.</returns>
		public string Format( double value )
		{
			// Uses the format string cached when FormatStyle or NumberSignificantDigits was last
			// set, not one built from the current style.
			return Format( value, _formatStyle, _numberFormat );
		}

		/// <summary>
		/// Writes out a formatted number.
		/// </summary>
		/// <param name="formatStyle">Style to format value with.</param>
		/// <param name="value">Number to format.</param>
		/// <returns>A formatted string representation of the input number.</returns>
		public string Format( double value, Style formatStyle )
		{
			// Builds a fresh format string for the requested style and leaves the cached one
			// untouched.
			string numFmt = GetNumberFormat( formatStyle );
			return Format( value, formatStyle, numFmt );
		}

		/// <summary>
		/// Writes out a formatted number.
		/// </summary>
		/// <param name="formatStyle">Style to format value with.</param>
		/// <param name="value">Number to format.</param>
		/// <param name="numberFormat">Number format to apply to the number.</param>
		/// <returns>A formatted string representation of the input number.</returns>
		private string Format( double value, Style formatStyle, string numberFormat )
		{      
			string res = string.Empty;

			switch (formatStyle)
			{
				case Style.General:
					// General style formats with the current culture. A space always precedes the
					// unit, and the final Trim removes it when Unit is empty.
					res = string.Format(numberFormat, value ) + " " + Unit;
					// Two passes strip up to two leading exponent zeros: "1.5E+005" becomes
					// "1.5E+5". A zero exponent keeps one digit: "E+000" becomes "E+0".
					res = res.Replace("E+0","E+").Replace("E+0","E+"); // twice if e+032
					res = res.Replace("E-0","E-").Replace("E-0","E-");
					break;
				case Style.Decimal:
				case Style.Exponential:
					// These styles pass the format to CustomFormatProvider, so the provider must
					// understand the "#n$$ " form that GetNumberFormat builds.
					res = string.Format(CustomFormatProvider, numberFormat, value ) + " " + Unit;
					break;
				case Style.Engineering:
					// Engineering style appends the unit with no separating space, unlike every
					// other style.
					res = string.Format(CustomFormatProvider, numberFormat, value ) + Unit;
					break;
				case Style.Scientific:
					// The E format gives a three-digit exponent, so the same zero stripping as
					// General is applied before the unit is added.
					res = string.Format( numberFormat, value );
					res = res.Replace("E+0","E+").Replace("E+0","E+");
					res = res.Replace("E-0","E-").Replace("E-0","E-");
					res = res + " " + Unit;
					break;
				case Style.Squared:
					// handle cases like "0", "1", "-100" by just doing numeric formatting on them.
					if ( value <= 0.0 || value == 1.0 )
					{
						res = string.Format( numberFormat, value) + " " + Unit;
						res = res.Replace("E+0","E+").Replace("E+0","E+");
						res = res.Replace("E-0","E-").Replace("E-0","E-");
					}
					// else do normal formatting of square.
					else
					{
						// Labels the square root, so 16 is written as "4^2".
						res = string.Format( numberFormat, System.Math.Sqrt( value ) );
						
						// An exponent result is wrapped in parentheses so the square applies to
						// the whole number: 2.25E20 gives "(1.5E+10)^2".
						if ( res.Contains( "E" ) )
						{
							res = res.Replace("E+0","E+").Replace("E+0","E+");
							res = res.Replace("E-0","E-").Replace("E-0","E-");
							res = string.Format( "({0})", res );
						}
						res = res + "^2" + " " + Unit;
					}
					break;
                case Style.DecimalPlaces:
                    // The decimal places style uses the current culture and keeps trailing zeros.
                    res = string.Format(numberFormat, value) + " " + Unit;
                    break;
				default:
					// Only reached for enum values without a case here, such as 6 or a cast
					// integer.
					throw( new Exception("Unknown format style"));
			}
			return res.Trim();
		}

		/// <summary>
		/// Appends a formatted number to the string builder passed in.
		/// </summary>
		/// <param name="str">The string builder to put the formatted number in.</param>
		/// <param name="value">The number to format.</param>
		public void Format( ref StringBuilder str, double value )
		{
			string s = Format( value );
			str.Append( s );
		}

		/// <summary>
		/// NumberFormatter.Style.
		/// </summary>
		public NumberFormatter.Style FormatStyle
		{
			get { return _formatStyle; }
			
			set 
			{ 
				// The style is stored before the digit clamp and the format rebuild, because both
				// depend on it.
				_formatStyle = value;

                // Only the decimal places style may have fewer than MinSignificantDigits, so
                // leaving it raises a count of 0 back to the minimum.
                if (_formatStyle != NumberFormatter.Style.DecimalPlaces && _significantNumbers < MinSignificantDigits)
                {
                    _significantNumbers = MinSignificantDigits;
                }
				
				_numberFormat = GetNumberFormat( value );
			}
		}

		/// <summary>
		/// Gets a suitable numeric format string from the requested style.
		/// </summary>
		/// <param name="formatStyle">Style to get the format string for.</param>
		private string GetNumberFormat( Style formatStyle )
		{
			string fmt;

			switch (formatStyle)
			{
				case Style.General:
					fmt = "{0:G" + _significantNumbers + "}";
					break;
				case Style.Decimal:
				case Style.Exponential :  // Exponential now obsolete, since this is now purely numeric part.
					fmt = "{0:#" + _significantNumbers + "$$ }";
					break;
				case Style.Engineering :
					fmt = "{0:#" + _significantNumbers + "$}";
					break;
				case Style.Scientific :
					// E takes digits after the point, hence one fewer than the significant count:
					// 7 gives "{0:E6}", which formats 1234.5678 as "1.234568E+003".
					fmt = "{0:E" + (_significantNumbers-1) + "}";
					break;
				case Style.Squared:
					fmt = "{0:G" + _significantNumbers + "}";
					break;
                case Style.DecimalPlaces:
                    // One zero per decimal place: 3 gives "{0:#0.000}", which formats 2.5 as
                    // "2.500".
                    fmt = "{0:#0.";
                    for (int i = 0; i < _significantNumbers; i++)
                    {
                        fmt += "0";
                    }

                    fmt += "}";
                    break;
				default:
					fmt = string.Empty;
					break;
			}
			return fmt;
		}
		
		/// <summary>
		/// Number of significant digits to write out (for the decimal places
		/// style, the number of decimal places).
		/// </summary>
		public int NumberSignificantDigits
		{
			get { return _significantNumbers; }

			set 
			{ 
	            // MinSignificantDigits through MaxSignificantDigits is valid for every style.
	            if (value >= MinSignificantDigits  && value <= MaxSignificantDigits)
				{
					_significantNumbers = value;
					// Assigning the style to itself reruns its setter, which rebuilds the cached
					// format for the new count.
					FormatStyle = FormatStyle; // Setter will recalculate _numberFormat
					return;
				}

                // Zero up to the minimum is accepted only for the decimal places style, meaning no
                // decimal places.
                if (value >= 0 && value <= MaxSignificantDigits && FormatStyle == Style.DecimalPlaces)
                {
                    _significantNumbers = value;
                    FormatStyle = FormatStyle; // Setter will recalculate _numberFormat
                    return;
                }

                throw( new ArgumentException("Number of significant digits out of range") );  
			}
		}

		/// <summary>
		/// The format provider used for the decimal, exponential and engineering styles.
		/// </summary>
		public IFormatProvider CustomFormatProvider
		{
			get;
			set;
		}

		/// <summary>
		/// The minimum significant digits for the formatter.
		/// </summary>
		public int MinSignificantDigits
		{
			// Changing the limits does not recheck the current digit count.
			get { return _minSignificantDigits; }
			set  {_minSignificantDigits = value;}
		}
		
		/// <summary>
		/// The maximum significant digits for the formatter.
		/// </summary>
		public int MaxSignificantDigits
		{
			get { return _maxSignificantDigits; }
			set {_maxSignificantDigits = value;}
		}

		/// <summary>
		/// An optional unit appended to the end of the string for
		/// display.
		/// </summary>
		public string Unit
		{
			get { return _unit; }
			set { _unit = value; }
		}

		private Style _formatStyle;
		private string _numberFormat;
		private int _significantNumbers;
		/// <summary>
		/// With the defaults, valid significant digits are 1 to 7.
		/// </summary>
		private int _minSignificantDigits = 1;
        private int _maxSignificantDigits = 7;
		private string _unit;
	}
}
