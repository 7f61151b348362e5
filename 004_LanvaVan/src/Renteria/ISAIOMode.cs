using System;
using System.Linq;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Type of data transferred on ISA bus 
    /// </summary>
    public enum ISAIOMode
    {
        /// <summary>
        /// read/write words from/to ISA bus 8+8
        /// </summary>
        BYTE_MODE,

        /// <summary>
        /// read/write words from/to ISA bus 16
        /// </summary>
        WORD_MODE
    }
}
