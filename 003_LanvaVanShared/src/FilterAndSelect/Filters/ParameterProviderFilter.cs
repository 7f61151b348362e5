using System;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Shared.Windower;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.FilterAndSelect.Filters
{
  /// <summary>
  /// Define a filter looking for CommandParameter within a function
  /// </summary>
  [Serializable()]
  public class ParameterProviderFilter : FilterBase
  {
    public ParameterProviderFilter(string name)
      : base(name)
    { }

    #region protected overrides
    /// <summary>
    /// Method to determine who this filter is matching
    /// </summary>
    /// <param name="command">object to map</param>
    /// <returns>true if it is matching with this filter</returns>
    protected override bool FilterFunction(ICommand command)
    {
      // Signal builder commands are never matched, and neither is any parameter whose parent is a
      // signal builder.
      IExecCommand cmd = command as IExecCommand;
      if (cmd == null || cmd.CommandParameters13 == null || cmd is SignalBuilderCommand)
        return false;

      // no Filter defined then no messages
      if (Selectors.Count == 0)
        return false;

      // For a windower command, the name of its Source parameter's SourceParameter is recorded. A
      // selector for that same parameter then rejects the command.
      string sourceName = null;
      if (command is SignalWindowerCommand)
      {
        SignalCommandParameter signalParameter = cmd.CommandParameters13["Source"] as SignalCommandParameter;
        if (signalParameter != null && signalParameter.SourceParameter != null)
          sourceName = signalParameter.SourceParameter.Name;
      }

      // Every selector's parameter has to be present and allowed. A single failing selector
      // rejects the whole command.
      foreach (CommandParameterSelector selector in Selectors)
      {
        // Parameter not available within this execCommand, then return false
        if (selector != null && !cmd.CommandParameters13.Contains(selector.ParameterName))
          return false;

        if (cmd.CommandParameters13[selector.ParameterName].Parent is SignalBuilderCommand)
          return false;

        if (sourceName == selector.ParameterName)
          return false;
      }
      return true;
    }
    #endregion

    public override string ToString()
    {
      return Resources.FilterSelectSignal;
    }
  }
}
