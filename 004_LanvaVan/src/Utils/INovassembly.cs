using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Describes an assembly and the commands it offers.
    /// </summary>
    public interface INovassembly
    {
        /// <summary>
        /// This will contain more indepth information about the commands
        /// </summary>
        CommandCollection AvailableCommands {get;}
        /// <summary>
        /// This indicates the type of assembly, most the Interface and the class are named using this Name
        /// </summary>
        string AssemblyName { get; }

    }
}
