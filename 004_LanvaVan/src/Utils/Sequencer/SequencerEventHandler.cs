using System;

namespace LanvaVan.Utils.Sequencer
{
  /// <summary>
  /// EventHandler for SequencerEvent
  /// </summary>
  public delegate void SequencerEventHandler(object sender, SequencerEventArgs e);
}
