/*
 * Embedded side of the automatic integration option, created as object kind 14.
 * HOptionAutomaticIntegrationRC.SyncHostToEmbedded writes the module and raw property handles into
 * it through value ids 21 and 22.
 */
namespace LanvaVan.Renteria.Options
{
  public class EOptionAutomaticIntegrationRC : EmbeddedOptionBase
  {
    private const int ValueId_GetSetIntegratorHandle = 21;

    private const int ValueId_SetRawPropertyHandle = 22;

    internal EOptionAutomaticIntegrationRC(LanvaVan.Renteria.Apk.FunctionCallLayer fcl) : base(fcl)
    {
      this._handle = this.CreateEmbeddedObject((short) 14);
    }

    internal int IntegratorHandle
    {
      get
      {
        return this.GetValue(21).intVal;
      }
      set
      {
        this.SetValue(21, value);
      }
    }

    internal int RawPropertyHandle
    {
      get
      {
        return this.GetValue(22).intVal;
      }
      set
      {
        this.SetValue(22, value);
      }
    }
  }
}
