using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// A command in a procedure.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Wrappers around the command's parameters and signals.
        /// </summary>
        CommandParameterList CommandParameters { get; }
        CommandParameterSignalList Signals { get; }
    }
}
