/*
 * A module wrapper that creates an Adc164 on the given function call layer and reports its role as
 * an ADC and its type as ADC164. It also initializes the converter when the module initializes.
 */
using System;

using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
  [Serializable()]
  public class HAdc164 : HRenteriaModuleBase
  {
    // Constructor.

    public HAdc164(Int32 index)
      : base(index)
    {
    }
    public HAdc164()
      : this(0)
    {
    }

    // Creation functions.

    protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
    {
      return new Adc164(fcl);
    }
    protected override ModuleRole GetModuleRole()
    {
      return ModuleRole.Adc;
    }
    public override RenteriaModule RenteriaModule
    {
      get { return RenteriaModule.ADC164; }
    }
    public Adc164 Adc164
    {
      // This returns null if the embedded object is not an Adc164.
      get { return this.EObjectBase as Adc164; }
    }

    protected override void OnInitialize()
    {
      this.Adc164.Initialize();
    }
  }
}
