using System.Collections.Generic;

namespace LanvaVan.Utils.Sequencer
{
  /// <summary>
  /// Intended for support of realtime parameter updates
  /// </summary>
  public interface IRealtimeParameterUpdates
  {
    /// <summary>Gets realtime parameters</summary>
    IEnumerable<ICommandParameter> GetRealtimeParameters();
    /// <summary>Gets whether match adjust requires holding the command</summary>
    bool RequiresHold(ICommandParameter parameter);
  }
}
