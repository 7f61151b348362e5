/*
 * Writes complex numbers as text, one per line via ToExactString; the path overload creates or
 * overwrites the file, then delegates to the writer overload.
 */
using System.Collections.Generic;
using System.IO;

namespace LanvaVan.Maths.General
{
	public static class ComplexWriter
	{
        public static void Write(string path, IList<Complex> list)
		{
		    using (StreamWriter writer = new StreamWriter(path, false)) {
                Write(writer, list);
            }
        }

        public static void Write(StreamWriter writer, IList<Complex> list)
        {
            foreach (Complex complex in list)
                writer.WriteLine(complex.ToExactString());
        }
	}
}
