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
    /// <summary>The command writes results out (file, mail, device setpoint).</summary>
    Output = 32,
    /// <summary>The command produces measured/derived signals.</summary>
    Measurement = 64,
    /// <summary>The command performs a single action (e.g. save the procedure).</summary>
    Action = 128,
    /// <summary>The fit and simulation command.</summary>
    BioLogic = 256,
    /// <summary>The command manages data sets (e.g. signal set).</summary>
    DataManagement = 512,
    /// <summary>The command drives the impedance analyzer.</summary>
    FIA = 1024,
    /// <summary>The command generates output data (e.g. an export file).</summary>
    Generator = 2048,
    /// <summary>The command drives an external instrument.</summary>
    Instrument = 4096,
    /// <summary>The signal windower command.</summary>
    SignalWindower = 8192,
    /// <summary>The type depends on the command's state.</summary>
    StateDependent = 16384,
    /// <summary>The command prompts the user; not counted as executed work.</summary>
    UserPrompt = 32768,
  }
}
