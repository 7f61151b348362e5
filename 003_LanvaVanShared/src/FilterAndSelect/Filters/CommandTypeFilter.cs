using System;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.FilterAndSelect.Filters
{
  /// <summary>
  /// Define a filter for any CommandType
  /// </summary>
  [Serializable()]
  public class CommandTypeFilter : FilterBase
  {
    private readonly string _commandFullName;
    private readonly string _commandName;

    /// <summary>
    /// Both names are stored as strings, so the filter keeps no reference to the Type itself.
    /// </summary>
    public CommandTypeFilter(string name, Type commandType)
      : base(name)
    {
      _commandFullName = commandType.FullName;
      _commandName = commandType.Name;
    }

    /// <summary>
    /// Method to determine who this filter is matching
    /// </summary>
    /// <param name="command">object to map</param>
    /// <returns>true if it is matching with this filter</returns>
    protected override bool FilterFunction(ICommand command)
    {
      // Matching compares the exact full type name. A subclass of the given type does not match.
      return (command.GetType().FullName.Equals(_commandFullName));
    }

    public string CommandName
    {
      get
      {
        return _commandName;
      }
    }

    public string CommandFullName
    {
      get
      {
        return _commandFullName;
      }
    }


    public override string ToString()
    {
      return Resources.FilterSelectSignal;
    }
  }
}
