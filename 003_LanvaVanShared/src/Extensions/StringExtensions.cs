using System;
using System.Linq;
using System.Text;

namespace LanvaVan.Shared.Extensions
{
  internal static class StringExtensions
  {
    /// <summary>
    /// Returns a new string in which all occurrences of a specified string in the current instance are replaced with another specified string according the type of search to use for the specified string.
    /// </summary>
    /// <param name="s">String to work with</param>
    /// <param name="oldValue">The string to be replaced.</param>
    /// <param name="newValue">The string replace all occurrences of oldValue</param>
    /// <param name="comparisonType">A type of search to use for the specified string.</param>
    public static string Replace(this string s, string oldValue, string newValue, StringComparison comparisonType)
    {
      // A null source returns null. A null or empty oldValue returns the input unchanged, which
      // also avoids an endless loop on empty matches.
      if (s == null)
        return null;

      if (String.IsNullOrEmpty(oldValue))
        return s;

      int pos = s.IndexOf(oldValue, comparisonType);
      if (pos < 0)
      {
        return s;
      }

      // The starting capacity is capped at 4096. It is only a hint, and the builder grows as
      // needed.
      StringBuilder resultBuilder = new StringBuilder(Math.Min(4096, s.Length));

      while (true)
      {
        int oldPos = s.IndexOf(oldValue, pos, comparisonType);
        if (oldPos < 0)
        {
          break;
        }
        
        resultBuilder.Append(s, pos, oldPos - pos);
        resultBuilder.Append(newValue);
        // Searching resumes after the replaced text, so text produced by newValue is never matched
        // again. Example: replacing "a" with "aa" in "aa" gives "aaaa".
        pos = oldPos + oldValue.Length;
      }

      // Whatever follows the last match is copied unchanged.
      resultBuilder.Append(s, pos, s.Length - pos);

      return resultBuilder.ToString();
    }

  }
}
