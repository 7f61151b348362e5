/*
 * Static conversion helpers that render integers as grouped binary digit strings and parse them
 * back. They also format times with milliseconds, reinterpret bits between signed and unsigned
 * types, and read sign-extended 48-bit integers. Other helpers reverse 2- or 4-byte runs, turn
 * lists into List<T>, and wrap or replace text. Every multi-byte binary string comes from the byte
 * overload, which is applied to each BitConverter byte from the last to the first. ToInt48 works
 * through one static 8-byte buffer that all calls share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace LanvaVan.Utils
{
    public class EcoConvert
    {
        #region Binary string repesentation

        /// <summary>
        /// Walks the bit values 128 down to 1 and subtracts each one that fits. A space goes before
        /// each group of four, and the leading space is trimmed. For example, 165 gives "1010
        /// 0101".
        /// </summary>
        public static string ConvertToBinarystring( byte val )
        {
            StringBuilder returnVal = new StringBuilder();
            byte bitValue = 128;
            for (int i = 0; i < 8; i++)
            {
                if (i % 4 == 0)
                {
                    returnVal.Append(" ");
                }
                // The subtraction is done in int, so it can go below zero without wrapping.
                if (val - bitValue >= 0)
                {
                    returnVal.Append("1");
                    val -= bitValue;
                }
                else
                {
                    returnVal.Append("0");
                }
                bitValue >>= 1;
            }
            return returnVal.ToString().TrimStart(" ".ToCharArray());
        }

        /// <summary>
        /// Only meaningful for 0 to 15. A larger value keeps every subtraction succeeding, so 16
        /// gives "1111".
        /// </summary>
        public static string ConvertNibbleToBinarystring( byte val )
        {
            StringBuilder returnVal = new StringBuilder();
            byte bitValue = 8;
            for (int i = 0; i < 4; i++)
            {
                if (val - bitValue >= 0)
                {
                    returnVal.Append("1");
                    val -= bitValue;
                }
                else
                {
                    returnVal.Append("0");
                }
                bitValue >>= 1;
            }
            return returnVal.ToString().TrimStart(" ".ToCharArray());
        }

        public static string ConvertToBinarystring( Byte[] bytes )
        {
            var returnVal = new StringBuilder("");
            // Starting at the last byte shows BitConverter's little-endian output most significant
            // byte first on a little-endian machine. Bytes are joined by two spaces, so Int16 1
            // gives "0000 0000  0000 0001".
            for( var i = bytes.Length - 1 ; i >= 0 ; i-- )
            {
                returnVal.Append(
                    ConvertToBinarystring(bytes[i]) + "  "
                    );
            }
            return returnVal.ToString( ).TrimEnd( " ".ToCharArray( ) );
        }

        public static string ConvertToBinarystring( Int16 arg )
        {
            return ConvertToBinarystring
                ( BitConverter.GetBytes( arg ) );
        }

        public static string ConvertToBinarystring( Int32 arg )
        {
            return ConvertToBinarystring
                ( BitConverter.GetBytes( arg ) );
        }

        public static string ConvertToBinarystring( UInt32 arg )
        {
            return ConvertToBinarystring
                ( BitConverter.GetBytes( arg ) );
        }

        public static string ConvertToBinarystring( Int64 arg )
        {
            return ConvertToBinarystring
                ( BitConverter.GetBytes( arg ) );
        }

        /// <summary>
        /// Types not matched here go through Convert.ToInt32, so values outside the Int32 range
        /// throw. Int64 values go to their own overload.
        /// </summary>
        public static string ConvertToBinarystring( object value )
        {
            if( value is UInt32 )
            {
                return ConvertToBinarystring( (UInt32) value );
            }
            if( value is Int32 )
            {
                return ConvertToBinarystring( (Int32) value );
            }
            if( value is Int16 )
            {
                return ConvertToBinarystring( (Int16) value );
            }
            if( value is byte )
            {
                return ConvertToBinarystring( (byte) value );
            }
            if( value is Int64 )
            {
                return ConvertToBinarystring( (Int64) value );
            }

            // A null value becomes 0 here. A boxed UInt16 such as 40000 also arrives here and
            // prints as four byte groups.
            return ConvertToBinarystring( Convert.ToInt32( value ) );
        }

        #endregion

        #region Binary conversion

        /// <summary>
        /// Reads from the rightmost character and doubles the place value only on '0' or '1', so
        /// spaces are skipped and "1010 0101" yields 165. The 32nd digit from the right adds
        /// int.MinValue, and digits further left add nothing because the place value has shifted to
        /// zero.
        /// </summary>
        public static Int32 ConvertFromBinarystring( String arg )
        {
            int result = 0;
            int value = 1;

            Char[] characters = arg.ToCharArray();
            for (int i = characters.Length - 1; i >= 0; i--)
            {
                if (characters[i].Equals('1') || characters[i].Equals('0'))
                {
                    if (characters[i].Equals('1'))
                    {
                        result += value;
                    }
                    value <<= 1;
                }
            }
            return result;
        }
        #endregion

        #region MillisecondsTime

        public static string ToMillisecondsTime( DateTime dateTime )
        {
            string millisecondsTime = string.Format( "{0:00}:{1:00}:{2:00}.{3:000}", dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond );
            return millisecondsTime;
        }

        public static string ToMillisecondsTime( TimeSpan timeSpan )
        {
            // TimeSpan.Hours excludes whole days, so a 26-hour span prints as "02:00:00.000".
            string millisecondsTime = string.Format( "{0:00}:{1:00}:{2:00}.{3:000}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds );
            return millisecondsTime;
        }

        #endregion

        #region Short conversion

        public static Int16 ToShort( UInt16 value )
        {
            // Reinterprets the 16 bits instead of converting the value, so 65535 becomes -1 and
            // 32768 becomes -32768.
            return BitConverter.ToInt16( BitConverter.GetBytes( value ), 0 );
        }

        #endregion

        #region ConvertTo

        public static T ConvertTo<T>( IConvertible result )
        {
            // Passes a null format provider. A null argument throws NullReferenceException.
            return (T) result.ToType( typeof ( T ), null );
        }

        #endregion

        #region 48bit conversions

        /// <summary>
        /// Bytes 6 and 7 are rewritten on every call, so earlier contents never leak into a result.
        /// </summary>
        private static readonly Byte[] _dst = new Byte[8];

        public static Int64 ToInt48( Byte[] bytes, Int32 startOffset )
        {
            // Six bytes from startOffset become the low bytes of a little-endian Int64, and fewer
            // than six available bytes throw ArgumentException.
            Buffer.BlockCopy( bytes, startOffset, _dst, 0, 6 );
            // The nested assignment sets bytes 7 and 6 to 0xFF when the top copied byte has its
            // high bit set, which sign-extends the value. FF FF FF FF FF FF gives -1, and 00 00 00
            // 00 00 80 gives -2^47.
            _dst[6] = _dst[5] >= 128 ? _dst[7] = 0xff : _dst[7] = 0x00;
            return BitConverter.ToInt64( _dst, 0 );
        }

        public static Int64 ToInt48( Byte[] bytes )
        {
            return ToInt48( bytes, 0 );
        }

        #endregion 48 bit conversion

        #region Convert to string

        public static string ConvertToString<T>( T value )
        {
            // The converter registered for T must be an EnumTypeConverter<T>, otherwise the cast
            // throws InvalidCastException.
            return ((EnumTypeConverter<T>)TypeDescriptor.GetConverter(typeof(T))).ConvertToString(value);
        }

        public static T ConvertFromString<T>( string value )
        {
            return (T)((EnumTypeConverter<T>)TypeDescriptor.GetConverter(typeof(T))).ConvertFromString(value);
        }

        #endregion

        #region List<t>
        /// <summary>
        /// Converts this source (IList)<t1> to a target list (IList)<t2>
        /// </summary>
        /// <typeparam name="T">Target list type</typeparam>
        /// <param name="list">Source list (IList)<t1></param>
        /// <returns>List (IList)<T></returns>
        public static List<T> ToList<T>( IList<T> list )
        {
            // An input that already is a List<T> is returned as the same instance, so changes show
            // in both; any other input is copied.
            if( ( list as List<T> ) != null )
                return list as List<T>;

            return new List<T>( list );
        }

        public static List<T> ToList<T>( IList list )
        {
            if( ( list as List<T> ) != null )
                return list as List<T>;

            var returnval = new List<T>( list.Count );
            foreach( var o in list )
            {
                // An element that is not IConvertible becomes null here, and ConvertTo then
                // throws.
                returnval.Add( ConvertTo<T>( o as IConvertible ) );
            }
            return returnval;
        }

        #endregion

        #region Text extensions

        /// <summary>
        /// Breaks at the first space at or after position length, so lines can run longer than
        /// length. If no such space exists, the remainder stays on one line. For example, "aaa bbb
        /// ccc" with length 2 gives three lines.
        /// </summary>
        public static string WordWrap( string input, int length )
        {
            var result = string.Empty;

            while( input.Length > length )
            {
                var index = input.IndexOf( ' ', length );
                if( index < 0 ) break;

                result += input.Substring( 0, index ) + Environment.NewLine;
                input = input.Substring( index+1 );
            }
            result += input;
            return result;
        }

        public static string Replace( string input, string from, string to, string[ ]
            exclude )
        {
            var result = input;
            // Keeps only exclusions found anywhere in the input, ignoring case. The query is lazy
            // and is re-evaluated at each position.
            var exclusions = exclude.Where(
                ex => input.ToLowerInvariant().Contains( ex.ToLowerInvariant() ) );
            for( int index = 0 ; index < result.Length ; )
            {
                var text = result.Substring( index );

                // An exclusion found here is skipped whole, ignoring case, unless from also starts
                // here and the exclusion is not longer than from. The skip uses the longest
                // matching exclusion. Matching from is case-sensitive. For example, "foo foobar"
                // with from "foo", to "X" and exclusion "foobar" gives "X foobar".
                if( exclusions.Any( ex => text.ToLowerInvariant().StartsWith( ex.ToLowerInvariant() ) && ( !text.StartsWith( from ) || ex.Length>from.Length ) ) )
                {
                    var increment=
                        exclusions.Where( ex => text.ToLowerInvariant().StartsWith( ex.ToLowerInvariant() ) )
                            .Select( ex => ex.Length ).Max( );
                    index += increment;
                }
                else if( text.StartsWith( from ) )
                {
                    result=result.Remove(index,from.Length);
                    result = result.Insert(index, to);
                    // Skipping past the inserted text means to is never rescanned, so a to that
                    // contains from cannot repeat.
                    index += to.Length;
                }
                else
                {
                    index++;
                }
            }
            return result;
        }

        public static string InterpretEscapeCharacters( string text )
        {
            // Only these three two-character sequences are turned into control characters.
            return text.Replace( "\\r", "\r" ).Replace( "\\n", "\n" ).Replace( "\\t", "\t" );
        }

        #endregion

        #region Byte swaps

        /// <summary>
        /// Method to swap a byte array
        /// </summary>
        /// <param name="toSwap">The bye array to be swapped</param>
        /// <returns>A byte array containing the swapped bytes</returns>
        /// <exception cref="ArgumentException"></exception>
        public static byte[] SwapBytes( byte[] toSwap )
        {
            return SwapBytes( toSwap, 0, toSwap.Length );
        }

        /// <summary>
        /// Method to swap a byte array
        /// </summary>
        /// <param name="toSwap">The bye array to be swapped</param>
        /// <param name="startIndex">The start index</param>
        /// <param name="length">The length of the content to be swapped</param>
        /// <returns>A byte array containing the swapped bytes</returns>
        /// <exception cref="ArgumentException"></exception>
        public static byte[] SwapBytes( byte[] toSwap, int startIndex, int length )
        {
            // Returns a new array in reverse order and leaves the input untouched, so {1,2,3,4}
            // gives {4,3,2,1}. Any other length throws. A range running past the array's end
            // throws IndexOutOfRangeException.
            switch( length )
            {
                case 2:
                case 4:
                {
                    var swapArray = new byte[ length ];
                    for( int i = 0 ; i < length ; i++ )
                    {
                        swapArray[ length - i - 1 ] = toSwap[ i + startIndex ];
                    }
                    return swapArray;
                }
                default:
                    throw new ArgumentException( "Illegal length to swap" );
            }
        }

        public static short CastToInt16( int w )
        {
            // Keeps the low two bytes on a little-endian machine, so 65535 gives -1 and 70000
            // gives 4464.
            return CastToInt16(BitConverter.GetBytes(w));
        }

        public static short CastToInt16( ushort w )
        {
            return CastToInt16( BitConverter.GetBytes( w ) );
        }

        public static short CastToInt16( byte[] b )
        {
            // Reads the first two bytes. An array shorter than two bytes throws ArgumentException.
            return BitConverter.ToInt16(b, 0);
        }
        #endregion
    }
}
