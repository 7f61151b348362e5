/*
 * Pairs a command with an array of text remarks, and can be marked for serialization.
 */
using System;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared
{
  [Serializable]
  public class CommandDescription
  {
    /// <summary>
    /// Uses an empty remarks array rather than null.
    /// </summary>
    public CommandDescription(ICommand command) : this(command, new string[0]) { }
    public CommandDescription(ICommand command, string[] remarks)
    {
      Command = command;
      Remarks = remarks;
    }
    /// <summary>
    /// Gives an empty string when no command is set.
    /// </summary>
    public string Name { get { return Command == null ? string.Empty : Command.Name; } }
    public ICommand Command { get; set; }
    public string[] Remarks { get; set; }
  }
}
