namespace LanvaVan.Utils.Sequencer
{
  /// <summary>
  /// Determines the type of ExecCommand
  /// </summary>
	[System.Flags]
  public enum EnumCommandType
  {
    /// <summary>
    /// This command type is not specified.
    /// </summary>
    None		    =  0,

    /// <summary>
		///	The command is an Embedded Command (ie. use DAC-Hardware)
		/// </summary>
    Embedded    =  1,
    /// <summary>
		/// The command is a ControlCommand (ie. SetGraph, GoTo)
    /// </summary>
    Control     =  2,
    /// <summary>
    /// Each type is a single bit, so types can be combined and tested with a bitwise and; None (0)
    /// is the only value with no bit set.
    /// </summary>
    Option      =  4,
    /// <summary>
    /// This command is no type specified.
    /// </summary>
    Other       =  8,
		/// <summary>
		/// The command is a MathCommand (ie. to DIV, to SUM)
		/// </summary>
    Math        = 16,
  }
}
