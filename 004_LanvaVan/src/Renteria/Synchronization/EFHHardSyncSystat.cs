/*
 * Embedded counterpart of the systat hard sync handler; its constructor asks the function call
 * layer to create the embedded object and stores the returned handle.
 */
using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Synchronization
{
  internal class EFHHardSyncSystat : EFunctionHandler
  {
    #region Constructor

    public EFHHardSyncSystat(FunctionCallLayer fcl)
      : base(0, fcl)
    {
      // Handle des embedded Objects anfordern
      _handle = CreateEmbeddedObject(FGH.ADK.GroupId, (short)FGH.ADK.FunctionId.CreateFHHardSyncSystat);
    }

    #endregion
  }
}
