using System;
using System.ComponentModel;

namespace LanvaVan.Renteria.Ats
{
    /// <summary>
    /// EEProm for Battery Analyser modules.
    /// </summary>
    public class EEPromBAModule : EEPromModule
    {
        private readonly EEPromTrimdac8 _trimdac81_8;

        /// <summary>
        /// Create instane of EEPromBA module.
        /// </summary>
        /// <param name="specificData"></param>
        public EEPromBAModule(byte[] specificData)
            : base(specificData)
        {
            // The eight 2-byte trim values start at offset 0x002 and share the same specific-data
            // array, so they occupy offsets 2 to 17 (8 × 2 = 16 bytes).
            _trimdac81_8 = new EEPromTrimdac8(specificData, 0x002);
        }

        /// <summary>
        /// Layout version
        /// </summary>
        public override LayoutVersion Version
        {
            get
            {
                return base.Version;
            }
            set
            {
                // This module has only layout 0. Assigning any other version throws instead of
                // upgrading.
                switch(value)
                {
                    case LayoutVersion.Version_0:
                        base.Version = value;
                        break;
                    default:
                        throw new NotSupportedException(string.Format("EEPromBA.set_Version: Layout version {0}, not supported", value));
                }
            }
        }

        /// <summary>
        /// 8x 2-byte trimdac 1 to 8 data
        /// </summary>
        public EEPromTrimdac8 Trimdacs1_8
        {
            get
            {
                return _trimdac81_8;
            }
        }

        /// <summary>
        /// Starts at offset 0x01, represents the Type of the BA module.
        /// </summary>
        public BaType TypeBaModule
        {
            get
            {
                // The module type is kept in Reserved1. Any value that is not a defined BaType
                // reads back as Error.
                byte val = Reserved1;
                if (Enum.IsDefined(typeof(BaType), val))
                {
                    return (BaType)val;
                }
                else
                {
                    return BaType.Error;
                }
            }
            set
            {
                // This writes the raw enum byte without checking it, so an undefined value is
                // stored and later reads back as Error.
                Reserved1 = Convert.ToByte(value);
            }
        }

        /// <summary>
        /// Starts at offset 0x01, represents the Type of the BA module.
        /// </summary>
        [Browsable(false)]
        public override byte Reserved1
        {
            get
            {
                return base.Reserved1;
            }
            set
            {
                base.Reserved1 = value;
            }
        }

        /// <summary>
        /// Encapsulates BA type data.
        /// </summary>
        public enum BaType : byte
        {
            /// <summary>
            /// Unspecified module type
            /// </summary>
            Error = 0,
            /// <summary>
            /// Single BA module.
            /// </summary>
            Single,
            /// <summary>
            /// Multi BA module.
            /// </summary>
            Multi,
        }
    }

    /// <summary>
    /// Central list of the Battery Analyser module trimdac descriptions.
    /// </summary> 
    public class BAModuleDescriptions
    {
        /// <summary>
        /// Returns a new array on each call, so callers may change it freely. It holds seven names,
        /// one fewer than the eight trim values.
        /// </summary>
        public static string[] TrimdacDescriptions()
        {
            return new string[] {   "[TDAC1] RE/S Offset",
                                    "[TDAC2] Eout Offset",
                                    "[TDAC3] Iout Offset",
                                    "[TDAC4] FRA DSG Offset",
                                    "[TDAC5] DACOffset",
                                    "[TDAC6] DACGain",
                                    "[TDAC7] Iout Offset 10mA"};
        }
    }
}
