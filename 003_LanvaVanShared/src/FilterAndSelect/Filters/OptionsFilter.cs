using System;
using LanvaVan.Shared.Properties;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria;

namespace LanvaVan.Shared.FilterAndSelect.Filters
{
  /// <summary>
  /// Define a filter looking for Options
  /// </summary>
  [Serializable()]
  public class OptionsFilter : FilterBase
  {
    /// <summary>
    /// Matches every command that supports options and has a non-null Options collection, whatever
    /// options it holds.
    /// </summary>
    public OptionsFilter() :
         base(Resources.OptionsFilter)
    { }

    #region protected overrides
    /// <summary>
    /// Method to determine who this filter is matching
    /// </summary>
    /// <param name="command">object to map</param>
    /// <returns>true if it is matching with this filter</returns>
    protected override bool FilterFunction(ICommand command)
    {
      IOptionSupport option = command as IOptionSupport;
      return (option != null && option.Options != null);
    }
    #endregion
  }
}
