/*
 * Declares a parameter list bound to an IExecCommand, with Names and IdNames arrays and a string
 * indexer returning a CommandParameter.
 */
using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// A list of commadnparameters.
    /// </summary>
    public interface ICommandParameterList
    {
        IExecCommand Command { get; }
        string[] IdNames { get; }
        string[] Names { get; }
        CommandParameter this[string name] { get; }
    }
}
