/*
 * Maps the specific-data layout of a Scangen250 module onto the bytes held by EEPromModule: byte 0
 * is the version, byte 1 is reserved, two trimdac blocks are built over the same array, and bytes
 * 18 and 19 hold the digipot settings. Only layout version 0 may be written.
 */
using System;

namespace LanvaVan.Renteria.Ats
{
    /// <summary>
    /// Scangen250 module Eeprom as defined in file EEPROM_Layout.doc
    /// </summary>
    public class EEPromScangen250 : EEPromModule
    {
        private readonly EEPromTrimdac8 _trimdac81_8;
        private readonly EEPromTrimdac8 _trimdac89_16;

        public EEPromScangen250(byte[] specificData) : base(specificData)
        {
            _trimdac81_8 = new EEPromTrimdac8(specificData, 2);
            // Both blocks receive this module's array together with a start offset: 2 for the
            // first and 10 (2 + 2 * 4) for the second.
            _trimdac89_16 = new EEPromTrimdac8(specificData, 2 + 2 * 4);
        }

        /// <summary>
        /// Represents the Version ClassProperty on this instrument.
        /// </summary>
        /// <value>version type</value>
        [System.ComponentModel.Description("Layout version.")]
        [System.ComponentModel.Category("Specific base")]
        public override LayoutVersion Version
        {
            get
            {
                return base.Version;
            }
            set
            {
                // Any value whose byte is not 0 is refused; version 0 is still passed to the base
                // setter, which also rejects Version_Error.
                if ((byte)value == 0)
                    base.Version = value;
                else
                    throw new NotSupportedException(String.Format("Scangen250EEProm.set_Version: Layout version {0}, not supported", value));
            }
        }

        /// <summary>
        /// Trimdacs 1 to 8.
        /// </summary>
        public EEPromTrimdac8 Trimdacs1_8
        {
            get { return _trimdac81_8; }
        }
        /// <summary>
        /// Trimdacs 9 to 16.
        /// </summary>
        public EEPromTrimdac8 Trimdacs9_16
        {
            get { return _trimdac89_16; }
        }
        /// <summary>
        /// Digipot 1 setting.
        /// </summary>
        public byte Digipot1
        {
            get { return _specificData[18]; }
            set { _specificData[18] = value; }
        }
        /// <summary>
        /// Digipot 2 setting.
        /// </summary>
        public byte Digipot2
        {
            get { return _specificData[19]; }
            set { _specificData[19] = value; }
        }
    }
}
