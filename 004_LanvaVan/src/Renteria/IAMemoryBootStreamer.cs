using System;

using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Central possibilities to retreive data from the EABs onboard memory
    /// </summary>
    public class IAMemoryBootStreamer : IAMemoryStream
    {
        /// <summary>
        /// The whole source array is copied into a byte buffer sized to its length, so a later
        /// Write sends exactly what was given here.
        /// </summary>
        internal IAMemoryBootStreamer(int handle, Array srcArray, FunctionCallLayer fcl)
            : base(handle, fcl)
        {
            Buffer1 = new HByteBufferParameter(10, false);
            Buffer1.SizeRequired = srcArray.Length;
            Buffer1.SetValues(srcArray, 0, srcArray.Length);
        }

        /// <summary>
        /// Writes the internal data from an earlier dump to its destination.
        /// Does not return until all data was written.
        /// </summary>
        /// <returns>Total number of written points</returns>
        public override int Write(int count)
        {
            // The longer timeout is pushed only around the base write; an exception from
            // base.Write skips the pop and leaves it in place.
            FunctionCallLayer.PushFunctionTimeOut(25000); // increase the timeout, since a large amount of data is transmitted to the EAB
            int result = base.Write(count);
            FunctionCallLayer.PopFunctionTimeOut();
            return result;
        }
    }
}
