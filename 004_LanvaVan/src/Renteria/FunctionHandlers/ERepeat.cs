#region using
using System;
using LanvaVan.Renteria.Apk;
using LanvaVan.Properties;
#endregion

namespace LanvaVan.Renteria.FunctionHandlers
{
    public sealed class ERepeat : EFunctionHandler
    {
        public ERepeat(FunctionCallLayer fcl)
            : base(0, fcl)
        {
            // The embedded object is created at construction, so the handle is valid for the whole
            // lifetime of this wrapper.
            _handle = this.CreateEmbeddedObject(FGH.ADK.GroupId, (Int16)FGH.ADK.FunctionId.CreateERepeat);
        }

        #region Properties

        public UInt32 RepeatCount
        {
            get { return this.GetValue(42).UInt32Value; }
        }

        #endregion

        /// <summary>
        /// Gets the time that the loop has been executed, for each iteration.
        /// </summary>
        /// <param name="loopNbr"></param>
        /// <returns></returns>
        public double GetRepeatTimestamp(UInt32 loopNbr)
        {
            // The device value is converted from microseconds to seconds, so 2,500,000 gives 2.5.
            return Convert.ToDouble(GetValue(44, new EmbValue(loopNbr)).Int64Value) * 1e-6;
        }
    }
}
