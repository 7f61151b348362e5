/*
 * Keeps add-on modules in an event-raising collection and finds them by type.
 */
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Renteria.Collections;

namespace LanvaVan.Renteria.Collections
{
  #region AdditionalModules

  public class AdditionalModules : GenericCollectionWithEvents<HRenteriaModuleBase>
  {
    public T FindModule<T>() where T : HRenteriaModuleBase
    {
      return Find(module => module is T) as T;
    }


    /// <summary>
    /// T has no constraint here, so any type can be tested, unlike FindModule.
    /// </summary>
    public bool Contains<T>()
    {
      return Contains(module => module is T);
    }

    #region Default ctor
    public AdditionalModules()
    {
    }
    #endregion
  }
  #endregion
}
