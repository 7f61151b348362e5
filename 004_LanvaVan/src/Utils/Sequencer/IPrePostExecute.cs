namespace LanvaVan.Utils.Sequencer
{
  /// <summary>
  /// Interface for implementing Pre-,Execute and Post phases of execution. Command implementers only call this
  /// interface methods, which are called by generic executing procedures.
  /// </summary>
  public interface IPrePostExecute
  {
    /// <summary>
    /// Checks whether the pre-execute state is valid. Returns whether execution may proceed. 
    /// Typically called to check availability of hardware or some sort of other PreCondition.
    /// </summary>
    /// <returns>True to proceed execution, false to not proceed.</returns>
    bool PreStart();
    /// <summary>
    /// Execution.
    /// </summary>
    void Execute();
    /// <summary>
    /// Post-execute. 
    /// </summary>
    void PostStart();
  }
}
