namespace LanvaVan.Utils.Sequencer
{
  /// <summary>Event handler for sequencer cancel events</summary>
  public delegate void SequencerCancelEventHandler(object sender, SequencerCancelExceptionEventArgs e);
}
