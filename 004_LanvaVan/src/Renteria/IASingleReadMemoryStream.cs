using System;
using System.Collections;

using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Central possibilities to retreive single bufferd data (no FFT) from the EABs onboard memory.
    /// </summary>
    /// <remarks>
    /// The buffer type is chosen by the derived class (eg. <see cref="IASingleInt32ReadMemoryStream"/>).
    /// </remarks>
    public class IASingleReadMemoryStream : IACommandMemoryStream
    {
        /// <summary>
        /// The single buffer is supplied by the derived class, which sets the element type.
        /// </summary>
        internal IASingleReadMemoryStream(int handle, IACommandData.Function function, HBufferParameterBase buffer, int nrofPoints, FunctionCallLayer fcl)
            : base(handle, function, false, fcl)
        {
            Buffer1 = buffer;
            DefaultNrOfPointsToRead = nrofPoints;
        }

        /// <summary>
        /// Prints the default point count from the host copy; no device read is made here.
        /// </summary>
        public override void DumpHostData()
        {
            IList x = Buffer1.GetValues(0, DefaultNrOfPointsToRead);
            for (int k = 0; k < DefaultNrOfPointsToRead; k++)
            {
                Console.WriteLine("[{0}]\t{1}", k, x[k]);
            }
        }
    }
}
