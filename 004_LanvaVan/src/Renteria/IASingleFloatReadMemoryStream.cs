/*
 * Two single-buffer streams that differ only in the buffer they hand to IASingleReadMemoryStream:
 * float values or long values. Each buffer is sized to nrofPoints, which also becomes the default
 * read count.
 */
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Central possibilities to retreive data from the EABs onboard memory
    /// </summary>
    public class IASingleFloatReadMemoryStream : IASingleReadMemoryStream
    {
        internal IASingleFloatReadMemoryStream(int handle, IACommandData.Function function, int nrofPoints, FunctionCallLayer fcl)
            : base(handle, function, new HFloatBufferParameter(nrofPoints, false), nrofPoints, fcl)
        {}
    }

    public class IASingleInt32ReadMemoryStream : IASingleReadMemoryStream
    {
        internal IASingleInt32ReadMemoryStream(int handle, IACommandData.Function function, int nrofPoints, FunctionCallLayer fcl)
            : base(handle, function, new HLongBufferParameter(nrofPoints, false), nrofPoints, fcl)
        {}
    }

}
