/*
 * Sets up a double-read stream whose two float buffers, each sized to the default point count, are
 * registered with the embedded object, and prints both host copies side by side.
 */
using System;
using System.Collections;

using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Central possibilities to retreive double buffered data (FFT) from the EABs onboard memory.
    /// </summary>
    public class IADoubleReadMemoryStream : IACommandMemoryStream
    {
        internal IADoubleReadMemoryStream(int handle, IACommandData.Function function, int nrofPoints, FunctionCallLayer fcl)
            : base(handle, function, true, fcl)
        {
            Buffer1 = new HFloatBufferParameter(nrofPoints, false);
            Buffer2 = new HFloatBufferParameter(nrofPoints, false);
            DefaultNrOfPointsToRead = nrofPoints;
        }

        public override void DumpHostData()
        {
            // These are host-side copies, so they show what the last Read or SyncEmbeddedToHost
            // fetched.
            IList x, y =null;
            x = Buffer1.GetValues(0, DefaultNrOfPointsToRead);
            y = Buffer2.GetValues(0, DefaultNrOfPointsToRead);
            for (int k = 0; k < DefaultNrOfPointsToRead; k++)
            {
                Console.WriteLine("[{0}]\t{1}\t{2}\n", k, x[k], y[k]);
            }
        }
    }
}
