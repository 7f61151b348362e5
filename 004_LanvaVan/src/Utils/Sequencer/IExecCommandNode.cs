namespace LanvaVan.Utils.Sequencer
{
  /// <summary>
  /// Gets the referenced IExecCommand
  /// </summary>
  public interface IExecCommandNode
  {
    /// <summary>Gets the referenced IExecCommand</summary>
    IExecCommand ExecCommand{ get;}
  }
}
