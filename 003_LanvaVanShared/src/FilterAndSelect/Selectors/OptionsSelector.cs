/*
 * Selects a value from a command's options. The first cutoff-on-calculated-property option whose
 * LinkableAs equals this selector's Text supplies its LimitValue. A command without options, or
 * without such an option, yields null.
 */
using System;
using System.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Options;

namespace LanvaVan.Shared.FilterAndSelect.Selectors
{
  /// <summary>
  /// Class to select by Options.  
  /// </summary>
  [Serializable()]
  public class OptionsSelector : Selector
  {
    public OptionsSelector(string text)
      : base(text)
    { }

    #region protected overrides
    protected override object SelectFunction(object command)
    {
      IOptionSupport option = command as IOptionSupport;
      if (option != null && option.Options != null)
      {
        var list = from o in option.Options.Find<HOptionCutoffOnCalculatedProperty>() where o.LinkableAs == Text select o;
        if (list.Count() > 0)
          return list.First().LimitValue;
      }

      return null;
    }
    #endregion
  }
}
