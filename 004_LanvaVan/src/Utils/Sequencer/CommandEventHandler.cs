using System;

namespace LanvaVan.Utils.Sequencer
{
  /// <summary>
  /// EventHandler for CommandEvents, see <see cref="ISetting"/>
  /// </summary>
  public delegate void CommandEventHandler(object sender, CommandEventArgs e);
}
