/*
 * Reads and writes the PGstat type, casing and Nova-ready byte at fixed offsets in the
 * instrument-specific EEPROM buffer, and keeps the layout version in step with them. Each setter
 * writes its byte, raises a change event only if the byte differed, and then raises Version from
 * older values to the first version that has that field. UpgradeToLatestVersion fills in defaults
 * for the fields an old layout lacks and then moves it to Version_5. IsLayoutValid checks the
 * fields each version requires. SetMainModule and GetMainModule translate between a RenteriaModule
 * and the stored PGstat type plus casing, where Casing_2 marks the N variants.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Renteria.Ats
{
    /// <summary>
    /// Represents the specific EEProm data for an Renteria instrument.
    /// </summary>
    public class EEPromRenteriaInstrument : EEPromInstrument
    {
        /// <summary>
        /// Byte indexes into _bytes. The C1/C2 block takes 6 bytes starting at 39, so 39 + 6 = 45
        /// is the first index after it.
        /// </summary>
        private const int _offset_PgstatType = 2;
        private const int _offset_CasingType = 3;
        private const int _offset_NovaReady = 4;
        private const int _offset_NonAtsDevices = 5;
        private const int _offset_C1C2Constants = 39;
        private const int _length_C1C2Constants = 6;
        private const int _offset_first_free = 45;

        /// <summary>
        /// Create instance from byte array data
        /// </summary>
        /// <param name="bytesSpecificdata"></param>
        public EEPromRenteriaInstrument(byte[] bytesSpecificdata)
            : base(bytesSpecificdata)
        {
        }

        /// <summary>
        /// The required fields add up by version: Version_1 needs a PGstat type, Version_2 also
        /// needs a casing, and Version_3 also needs a Nova-ready value. Version_0, Version_4,
        /// Version_5 and any other value return true without checking fields. Version_Error is
        /// always invalid.
        /// </summary>
        public override bool IsLayoutValid
        {
            get
            {
                if (Version == LayoutVersion.Version_Error)
                {
                    return false;
                }

                // Version 1 must have PGstat type
                if (Version == LayoutVersion.Version_1)
                {
                    // The getter reports NotSpecified for any byte that is not a defined enum
                    // value, so such a byte fails this check.
                    EEPromRenteriaInstrument.PgstatType pgstat = PGstatType;
                    if (pgstat == PgstatType.NotSpecified)
                    {
                        return false;
                    }
                }

                if (Version == LayoutVersion.Version_2)
                {
                    // Verify required fields are set
                    if (PGstatType == PgstatType.NotSpecified)
                    {
                        return false;
                    }

                    if (Casing == CasingType.NotSpecified)
                    {
                        return false;
                    }
                }

                if (Version == LayoutVersion.Version_3)
                {
                    if (PGstatType == PgstatType.NotSpecified)
                    {
                        return false;
                    }

                    if (Casing == CasingType.NotSpecified)
                    {
                        return false;
                    }

                    if (NovaReady == NovaReady.Unspecified)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Fields are assigned before Version because each setter also raises Version from older
        /// values. Tracing Version_0: the PGstat setter moves it to Version_1, the Casing setter
        /// sees Version_1 and moves it to Version_2, and the NovaReady setter moves it to
        /// Version_3. C1/C2 support is then initialised and Version is set to Version_5. Version_5
        /// and any other value skip the switch and only reach the base call.
        /// </summary>
        protected override void UpgradeToLatestVersion(LayoutVersion currentVersion)
        {
            switch (currentVersion)
            {
                case LayoutVersion.Version_0:
                case LayoutVersion.Version_Error:
                    PGstatType = PgstatType.Unknown;
                    Casing = CasingType.Unknown;
                    NovaReady = NovaReady.NotReady;
                    InitializeC1C2ConstantSupport(_bytes);
                    Version = LayoutVersion.Version_5;
                    break;
                case LayoutVersion.Version_1:
                    Casing = CasingType.Unknown;
                    NovaReady = NovaReady.NotReady;
                    InitializeC1C2ConstantSupport(_bytes);
                    Version = LayoutVersion.Version_5;
                    break;
                case LayoutVersion.Version_2:
                    NovaReady = NovaReady.NotReady;
                    InitializeC1C2ConstantSupport(_bytes);
                    Version = LayoutVersion.Version_5;
                    break;
                case LayoutVersion.Version_3:
                    InitializeC1C2ConstantSupport(_bytes);
                    Version = LayoutVersion.Version_5;
                    break;
                case LayoutVersion.Version_4:
                    InitializeC1C2ConstantSupport(_bytes);
                    Version = LayoutVersion.Version_5;
                    break;
            }
            // The base receives the version the buffer had on entry, not Version_5.
            base.UpgradeToLatestVersion(currentVersion);
        }

        /// <summary>
        /// Nova ready indicator
        /// </summary>
        public override NovaReady NovaReady
        {
            get
            {
                return ToNovaReady(_bytes[_offset_NovaReady]);
            }
            set
            {
                // Unspecified is ignored entirely. It writes nothing and leaves Version unchanged.
                if(value == NovaReady.Unspecified)
                {
                    return;
                }

                // The change event fires only when the stored byte actually changes, so writing
                // the same value twice raises nothing here.
                if (_bytes[_offset_NovaReady] != Convert.ToByte(value))
                {
                    _bytes[_offset_NovaReady] = Convert.ToByte(value);
                    OnSpecificDataChanged(new EventArgs());
                }

                // This runs even if the byte was unchanged. From Version_0 or Version_Error,
                // writing PGstatType moves the layout to Version_1 and writing Casing moves it to
                // Version_2, before Version_3 is set. So one assignment can raise several change
                // events. Version_3 and later are left alone.
                switch (Version)
                {
                    case LayoutVersion.Version_Error:
                    case LayoutVersion.Version_0:
                        PGstatType = PgstatType.Unknown;
                        Casing = CasingType.Unknown;
                        Version = LayoutVersion.Version_3;
                        OnSpecificDataChanged(new EventArgs());
                        break;
                    case LayoutVersion.Version_1:
                        Casing = CasingType.Unknown;
                        Version = LayoutVersion.Version_3;
                        OnSpecificDataChanged(new EventArgs());
                        break;
                    case LayoutVersion.Version_2:
                        Version = LayoutVersion.Version_3;
                        OnSpecificDataChanged(new EventArgs());
                        break;
                }
            }
        }

        /// <summary>
        /// PGstat type
        /// </summary>
        public PgstatType PGstatType
        {
            get
            {
                // Both the enum and the buffer element are byte, so IsDefined checks the raw
                // value. For example, 0x09 and 0x00 are undefined and yield NotSpecified, while
                // 0xFF is itself defined as NotSpecified.
                if (Enum.IsDefined(typeof(PgstatType), _bytes[_offset_PgstatType]))
                {
                    return (PgstatType)Enum.ToObject(typeof(PgstatType), _bytes[_offset_PgstatType]);
                }
                else
                {
                    return PgstatType.NotSpecified;
                }
            }
            set
            {
                // NotSpecified (0xFF) is never written through this setter and does not change
                // Version.
                if (value == PgstatType.NotSpecified)
                    return;

                if (_bytes[_offset_PgstatType] != (byte)value)
                {
                    _bytes[_offset_PgstatType] = (byte)value;
                    OnSpecificDataChanged(new EventArgs());
                }

                // Version_1 is the first layout with a PGstat type. Only Version_0 and
                // Version_Error are raised, and later versions stay as they are.
                switch(Version)
                {
                    case LayoutVersion.Version_0:
                    case LayoutVersion.Version_Error:
                        Version = LayoutVersion.Version_1;
                        OnSpecificDataChanged(new EventArgs());
                        break;
                }
            }
        }

        /// <summary>
        /// Casing type
        /// </summary>
        public CasingType Casing
        {
            get
            {
                // Same rule as PGstatType: an undefined byte reads as NotSpecified.
                if (Enum.IsDefined(typeof(CasingType), _bytes[_offset_CasingType]))
                {
                    return (CasingType)Enum.ToObject(typeof(CasingType), _bytes[_offset_CasingType]);
                }
                else
                {
                    return CasingType.NotSpecified;
                }
            }
            set
            {
                if (value == CasingType.NotSpecified)
                    return;

                if (_bytes[_offset_CasingType] != (byte)value)
                {
                    _bytes[_offset_CasingType] = (byte)value;
                    OnSpecificDataChanged(new EventArgs());
                }

                // Version_2 needs a PGstat type, so from Version_0 or Version_Error the type is
                // first set to Unknown. That setter moves the layout to Version_1, and Version_2
                // is then set here.
                switch (Version)
                {
                    case LayoutVersion.Version_0:
                    case LayoutVersion.Version_Error:
                        PGstatType = PgstatType.Unknown;
                        Version = LayoutVersion.Version_2;
                        OnSpecificDataChanged(new EventArgs());
                        break;
                    case LayoutVersion.Version_1:
                        Version = LayoutVersion.Version_2;
                        OnSpecificDataChanged(new EventArgs());
                        break;
                }
            }
        }

        /// <summary>
        /// Confirmation of non-ATS device support
        /// </summary>
        public override bool HasNonAtsDeviceSupport
        {
            get
            {
                // Support starts at Version_4. Any value not listed, including versions added
                // later, reports true.
                switch (Version)
                {
                    case LayoutVersion.Version_0:
                    case LayoutVersion.Version_1:
                    case LayoutVersion.Version_2:
                    case LayoutVersion.Version_3:
                    case LayoutVersion.Version_Error:
                        return false;
                    case LayoutVersion.Version_4:
                    case LayoutVersion.Version_5:
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// The base class uses this offset to locate the non-ATS device data in _bytes.
        /// </summary>
        protected override int Offset_NonAtsDevices
        {
            get { return _offset_NonAtsDevices; }
        }

        /// <summary>
        /// Confirmation of user written C1 C2 constants support
        /// </summary>
        public override bool HasC1C2ConstantsSupport
        {
            get
            {
                // Only Version_5 and unlisted values report C1/C2 support, matching the version
                // that UpgradeToLatestVersion produces.
                switch (Version)
                {
                    case LayoutVersion.Version_0:
                    case LayoutVersion.Version_1:
                    case LayoutVersion.Version_2:
                    case LayoutVersion.Version_3:
                    case LayoutVersion.Version_4:
                    case LayoutVersion.Version_Error:
                        return false;
                    case LayoutVersion.Version_5:
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// The base class uses this offset and length to find the 6-byte C1/C2 block at 39..44.
        /// </summary>
        protected override int Offset_C1C2Constants
        {
            get { return _offset_C1C2Constants; }
        }

        protected override int Length_C1C2Constants
        {
            get { return _length_C1C2Constants; }
        }

        /// <summary>
        /// Prefix used in at the beginning of calibration.dat lines
        /// </summary>
        public override string Prefix
        {
            get
            {
                // A fixed prefix for this instrument type, independent of the stored bytes.
                return "AUT";
            }
        }

        /// <summary>
        /// Gets the casing number. Used for reading K.obj
        /// </summary>
        public override int CasingNumber
        {
            get
            {
                // Casing_2 gives 8. Every other casing, including Unknown and NotSpecified, gives
                // 7.
                if (Casing == CasingType.Casing_2)
                {
                    return 8;
                }
                else
                {
                    return 7;
                }
            }
        }

        /// <summary>
        /// The reverse map is rebuilt on every call. Its indexer throws KeyNotFoundException for a
        /// module that is not a key in it. Each field is written only when the lookup gives a
        /// usable value. For example, PGSTAT302N sets Pgstat302 and Casing_2, which GetMainModule
        /// maps back to PGSTAT302N. M101 changes neither field, because it maps to NotSpecified and
        /// has no casing.
        /// </summary>
        public override void SetMainModule(RenteriaModule m)
        {
            PgstatType pgstatType = GetRenteriaModuleToPGstatType()[m];
            if (pgstatType != PgstatType.NotSpecified)
            {
                this.PGstatType = pgstatType;
            }

            CasingType casingType = GetCasing(m);
            // Unknown here means the module has no casing mapping, so the stored casing is kept
            // rather than overwritten.
            if (casingType != CasingType.Unknown)
            {
                this.Casing = casingType;
            }
        }

        /// <summary>
        /// Gets the casing type of the module to set in eeprom
        /// </summary>
        /// <remarks>Method does not validate the module</remarks>
        /// <param name="m">RenteriaModule</param>
        /// <returns>CasingType</returns>
        private static CasingType GetCasing(RenteriaModule m)
        {
            // N variants use Casing_2 and their predecessors use Casing_1. Casing_0 is never
            // returned.
            if (m == RenteriaModule.PGSTAT100N)
                return CasingType.Casing_2;

            if (m == RenteriaModule.PGSTAT302N)
                return CasingType.Casing_2;

            if (m == RenteriaModule.PGSTAT100)
                return CasingType.Casing_1;

            if (m == RenteriaModule.PGSTAT302)
                return CasingType.Casing_1;

            return CasingType.Unknown;
        }

        /// <summary>
        /// The forward table is inverted first. Then the N variants are added, each sharing its
        /// type with the older module, and two modules are added that have no stored type.
        /// </summary>
        private static Dictionary<RenteriaModule, PgstatType> GetRenteriaModuleToPGstatType()
        {
            Dictionary<RenteriaModule, PgstatType> renteriaModuleToPGstatType = new Dictionary<RenteriaModule, PgstatType>();

            foreach (KeyValuePair<PgstatType, RenteriaModule> item in GetPGstatTypeToRenteriaModule())
            {
                renteriaModuleToPGstatType.Add(item.Value, item.Key);
            }

            // Add throws on a duplicate key, so these modules must not also appear as values in
            // GetPGstatTypeToRenteriaModule.
            renteriaModuleToPGstatType.Add(RenteriaModule.PGSTAT302N, PgstatType.Pgstat302);

            renteriaModuleToPGstatType.Add(RenteriaModule.PGSTAT100N, PgstatType.Pgstat100);

            // These entries make the SetMainModule lookup succeed for these modules while leaving
            // the stored PGstat type untouched.
            renteriaModuleToPGstatType.Add(RenteriaModule.M101, PgstatType.NotSpecified);
            renteriaModuleToPGstatType.Add(RenteriaModule.PGSTAT101, PgstatType.NotSpecified);

            return renteriaModuleToPGstatType;
        }

        /// <summary>
        /// Each PGstat type maps to exactly one module here. Modules that share a type, such as
        /// PGSTAT302 and PGSTAT302N, are told apart by casing instead.
        /// </summary>
        private static Dictionary<PgstatType, RenteriaModule> GetPGstatTypeToRenteriaModule()
        {
            return new Dictionary<PgstatType, RenteriaModule>()
            {
                { PgstatType.Pstat10, RenteriaModule.PSTAT10 },
                { PgstatType.Pgstat10, RenteriaModule.PGSTAT10 },
                { PgstatType.Pgstat12, RenteriaModule.PGSTAT12 },
                { PgstatType.Pgstat20, RenteriaModule.PGSTAT20 },
                { PgstatType.Pgstat30, RenteriaModule.PGSTAT30 },
                { PgstatType.Pgstat302, RenteriaModule.PGSTAT302 },
                { PgstatType.Pgstat302F, RenteriaModule.PGSTAT302F },
                { PgstatType.Pgstat100, RenteriaModule.PGSTAT100 },
                { PgstatType.Pgstat128N, RenteriaModule.PGSTAT128N }
            };
        }

        /// <summary>
        /// Gets the main module. 
        /// Returns the base class result if none can be determined.
        /// </summary>
        /// <returns>RenteriaModule</returns>
        public override RenteriaModule GetMainModule()
        {
            // Pgstat302 and Pgstat100 are split by casing. Casing_2 gives the N variant, and any
            // other casing, including Unknown, gives the plain module. Unknown, NotSpecified and
            // any other type fall through to the base class.
            switch (PGstatType)
            {
                case PgstatType.Pstat10:
                    return RenteriaModule.PSTAT10;
                case PgstatType.Pgstat10:
                    return RenteriaModule.PGSTAT10;
                case PgstatType.Pgstat12:
                    return RenteriaModule.PGSTAT12;
                case PgstatType.Pgstat20:
                    return RenteriaModule.PGSTAT20;
                case PgstatType.Pgstat30:
                    return RenteriaModule.PGSTAT30;
                case PgstatType.Pgstat302:
                    if (Casing == CasingType.Casing_2)
                    {
                        return RenteriaModule.PGSTAT302N;
                    }
                    else
                    {
                        return RenteriaModule.PGSTAT302;
                    }
                case PgstatType.Pgstat302F:
                    return RenteriaModule.PGSTAT302F;
                case PgstatType.Pgstat100:
                    if (Casing == CasingType.Casing_2)
                    {
                        return RenteriaModule.PGSTAT100N;
                    }
                    else
                    {
                        return RenteriaModule.PGSTAT100;
                    }
                case PgstatType.Pgstat128N:
                    return RenteriaModule.PGSTAT128N;
                default:
                    return base.GetMainModule();
            }
        }

        /// <summary>
        /// Valid EEprom Casing Types
        /// </summary>
        public enum CasingType : byte
        {
            /// <summary>
            /// Unknown Casing
            /// </summary>
            Unknown = 0x1,
            /// <summary>
            /// Casing 0
            /// </summary>
            Casing_0 = 0x2,
            /// <summary>
            /// Casing 1
            /// </summary>
            Casing_1 = 0x3,
            /// <summary>
            /// Pgstat302n and pgstat100n
            /// </summary>
            Casing_2 = 0x4,
            /// <summary>
            /// Not represents in EEProm when value is empty.
            /// </summary>
            NotSpecified = 0xFF
        }

        /// <summary>
        /// PGstat type, stored in EEProm
        /// </summary>
        public enum PgstatType : byte
        {
            /// <summary>
            /// Unknown PGstat
            /// </summary>
            Unknown = 0x1,
            /// <summary>
            /// PSTAT10
            /// </summary>
            Pstat10 = 0x2,
            /// <summary>
            /// PGSTAT10
            /// </summary>
            Pgstat10 = 0x3,
            /// <summary>
            /// PGSTAT12
            /// </summary>
            Pgstat12 = 0x4,
            /// <summary>
            /// PGSTAT20
            /// </summary>
            Pgstat20 = 0x5,
            /// <summary>
            /// PGSTAT30
            /// </summary>
            Pgstat30 = 0x6,
            /// <summary>
            /// PGSTAT302
            /// </summary>
            Pgstat302 = 0x7,
            /// <summary>
            /// PGSTAT100
            /// </summary>
            Pgstat100 = 0x8,
            /// <summary>
            /// PGSTAT128N
            /// </summary>
            Pgstat128N = 0xA,
            /// <summary>
            /// PGSTAT302F
            /// </summary>
            Pgstat302F = 0xB,
            /// <summary>
            /// Not represents in EEProm when value is empty.
            /// </summary>
            NotSpecified = 0xFF
        }
    }
}
