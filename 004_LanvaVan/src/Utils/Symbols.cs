using System.Text;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Special characters used in units, names and formulas.
    /// </summary>
    public static class Symbols
    {
        public const string Ohm = "\u03A9";
        public const string OmegaSmall = "\u03C9";
        public const string Chi = "\u03C7";
        public const string EpsilonSmall = "\u03B5";
        public const string DeltaCapital = "\u0394";
        public const string Sigma = "\u03C3";
        public const string SigmaCapital = "\u03A3";
        public const string Pi = "\u03C0";
        public const string Power2 = "\u00B2";
        public const string Power3 = "\u00B3";
        public const string SquareRoot = "\u221A";
        public const string Degrees = "\u00B0";
        public const string DegreesCelcius = "\u00B0C";
        public const string Kelvin = "K";
        public const string Hertz = "Hz";
        public const string Radians = "rad";
        public const string MathCollectionEmpty = "\u2205";
        public const string MathCollectionIntersection = "\u2229";
        public const string MathCollectionUnion = "\u222A";
        public const string MathCollectionMinus = "\u2216";
        public const string MathCollectionN = "\u2115";
        public const string MathCollectionZ = "\u2124";
        public const string MathCollectionR = "\u211D";
        public const string MathCollectionC = "\u2102";

        /// <summary>
        /// The minus sign that is not a hyphen, so a spreadsheet does not read a text starting
        /// with it as a formula.
        /// </summary>
        public const char MinusChar = '\u2212';

        /// <summary>
        /// Lowers the Latin letters of a text only, so Greek letters that carry meaning (such as
        /// capital Delta or Omega) stay as they are.
        /// </summary>
        public static string ToLowerLatinOnly(string text)
        {
            if (text == null)
            {
                return null;
            }
            StringBuilder result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                result.Append(c >= 'A' && c <= 'Z' ? char.ToLowerInvariant(c) : c);
            }
            return result.ToString();
        }
    }
}
