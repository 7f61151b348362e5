using System.Collections.Generic;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// Represents and interface for the blacklist containing procedures/commands
    /// not allowed to run on a Renteria instrument
    /// </summary>
    public interface IBlackList
    {
        #region Interface methods

        /// <summary>
        /// List of commands/procedures (paths)
        /// </summary>
        List<string> Commands { get; set; }

        /// <summary>
        /// Determines whether the procedure is over certain restrictions
        /// </summary>
        /// <param name="procedure">The procedure to check.</param>
        /// <returns>TRUE if the procedure is on the blacklist.</returns>
        bool Contains(IProcedure procedure);

        #endregion
    }
}
