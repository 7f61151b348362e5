namespace LanvaVan.Utils.Sequencer
{
  /// <summary>
  /// Event handler for sequencer exception events
  /// </summary>
  public delegate void SequencerExceptionEventHandler(object sender, SequencerExceptionEventArgs e);
}
