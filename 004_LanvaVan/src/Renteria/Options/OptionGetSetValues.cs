/*
 * Embedded object of kind 9 whose value id 20 carries the handle of the linked list of get-set
 * values. HOptionGetSetValues sets it during sync and sends 0 when no list exists.
 */
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.Options
{
  public class OptionGetSetValues : EmbeddedOptionBase
  {
    public OptionGetSetValues(FunctionCallLayer fcl)
      : base(fcl)
    {
      this._handle = this.CreateEmbeddedObject((short) 9);
    }

    public enum ValueIdOptGetSetValues
    {
      OPTGSV_GetSet_GetSetValueList = 20,
    }

    public int GetSetValueListHandle
    {
      get
      {
        return this.GetValue(20).intVal;
      }
      set
      {
        this.SetValue(20, value);
      }
    }
  }
  }
