/*
 * Embedded object for a cutoff on a calculated property, created as object kind 13; its two
 * settings are read and written directly on the embedded side through value ids 21 and 22.
 */
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Options
{
  public class ECutoffCalcProperty : EmbeddedOptionBase
  {
    private const int ValueId_GetSetReqdNrOfDetections = 21;
    private const int ValueIndexTimestampBuffer = 22;

    public ECutoffCalcProperty(FunctionCallLayer fcl)
      : base(fcl)
    {
      this._handle = this.CreateEmbeddedObject((short) 13);
    }

    public int ReqdNrOfDetections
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

    public int TimestampBuffer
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
