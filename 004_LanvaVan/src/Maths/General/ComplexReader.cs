using System;
using System.Collections.Generic;
using System.IO;

namespace LanvaVan.Maths.General
{
	/// <summary>
	/// Reads a Complex from file.
	/// </summary>
	public static class ComplexReader
	{
        public static List<Complex> Read(String path)
		{
		    List<Complex> retVal = null;
		    // The using block disposes the reader even when a line fails to parse.
		    using (StreamReader reader = new StreamReader(path))
            {
                retVal = Read(reader);
            }

		    return retVal;
		}

        public static List<Complex> Read(StreamReader reader)
        {
            List<Complex> retVal = new List<Complex>();

            String line;
            while ((line = reader.ReadLine()) != null)
                retVal.Add(Parse(line.Trim()));

            return retVal;
        }       
		 
        /// <summary>
        /// Parses a string that could be a number or could contain an i to a complex number.
        /// </summary>
        private static Complex Parse(String complex)
        {
            String c = complex;

            // Only text with a space and a trailing i is rewritten. For example, "3 -4i" becomes
            // "3-I*4" and "3 4i" becomes "3+I*4". A lone "4i" goes to Complex.Parse unchanged.
            if (c.EndsWith("i") && c.IndexOf(' ') != -1)
            {
                c = c.Replace("i", "");

                // remove various combinations
                c = c.Replace(" -", "-I*");
                // Signed forms must be replaced before bare spaces. Otherwise " -" would turn into
                // "+I*-".
                c = c.Replace(" +", "+I*");

                // add missing ones
                c = c.Replace(" ", "+I*");
            }

            return Complex.Parse(c);
        }
	}
}
