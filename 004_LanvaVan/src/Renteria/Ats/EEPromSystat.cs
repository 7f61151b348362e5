/*
 * Lays out the Systat instrument EEPROM. It holds a trimdac block at byte 2, DAC data at 10, the
 * NovaReady byte at 18, non-ATS device revisions from 19, the instrument type at 53, cabinet
 * fields at 54-57 and sixteen bytes of C1/C2 constants at 58. Which fields exist depends on the
 * layout version and the instrument type. UpgradeToLatestVersion moves an older layout to
 * Version_3 and fills the fields that version adds.
 */
using System;
using System.ComponentModel;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.Ats
{
	public class EEPromSystat : EEPromInstrument
	{
		const int _offset_Trimdac81_8 = 2;
		const int _offset_DacSystat = 10;
		const int _offset_NovaReady = 18;

		const int _offset_NonAtsDevices = 19;

		const int _offset_PgStatType = 53;
		/// <summary>
		/// The cabinet number takes bytes 54-55, since the position starts at 56.
		/// </summary>
		const int _offset_CabinetNbr = 54;
		const int _offset_CabinetPos = 56;
		const int _offset_CabinetType = 57;
		const int _offset_C1C2Constants = 58;
		const int _length_C1C2Constants = 16;

		const int _offset_first_free = 74;

		private readonly EEPromTrimdac8 _trimdac81_8;
		private readonly EEPromDacSystat _eepromDacSystat;

		public EEPromSystat(Byte[] specificData)
			: base(specificData)
		{
			_trimdac81_8 = new EEPromTrimdac8(specificData, _offset_Trimdac81_8);
			_eepromDacSystat = new EEPromDacSystat(specificData, _offset_DacSystat);
		}

		#region public overrride members

		public override bool IsLayoutValid
		{
			get
			{
				if (Version == LayoutVersion.Version_Error)
				{
					return false;
				}
				if (Version == LayoutVersion.Version_0)
				{
					// EEProm Version 0 is using only 1 byte for NovaReady 
					// supported values are "Unspecified(-1), not ready( 0 ), ready( 1 )"
					// other values are invalid so the EEProm was not initialised correctly
					if (NovaReady == NovaReady.Unspecified)
					{
						return false;
					}
				}
				return true;
			}
		}

		protected override void UpgradeToLatestVersion(LayoutVersion currentVersion)
		{
			switch (currentVersion)
			{
				case LayoutVersion.Version_0:
				case LayoutVersion.Version_Error:
					// Version is set first because the cabinet offsets depend on it through
					// SupportsCabinet. With Version_3 set, the writes below land at bytes 56 and
					// 57 unless the type is PGSTAT101.
					Version = LayoutVersion.Version_3;
					// Marks the position as unset; GetCabinetTypeFromPosAndCabSerial treats 0xFF
					// like 0.
					CabinetPostion = '\xFF';
					InitializeC1C2ConstantSupport(_bytes);
					// The assignment goes through the inherited setter. For Version_3 the getter
					// returns the stored value, so the type derived here is what later reads see.
					CabinetType = GetCabinetTypeFromPosAndCabSerial();
					break;

				case LayoutVersion.Version_1:
					Version = LayoutVersion.Version_3;
					InitializeC1C2ConstantSupport(_bytes);
					CabinetType = GetCabinetTypeFromPosAndCabSerial();
					break;

				case LayoutVersion.Version_2:
					Version = LayoutVersion.Version_3;
					CabinetType = GetCabinetTypeFromPosAndCabSerial();
					break;

				default:
					break;
			}
			// The base receives the version the layout had before the upgrade.
			base.UpgradeToLatestVersion(currentVersion);
		}
		#endregion

		public override NovaReady NovaReady
		{
			get { return ToNovaReady(_bytes[_offset_NovaReady]); }
			set
			{
				// Unspecified is never written, so the stored byte stays as it was.
				if (value == NovaReady.Unspecified)
				{ 
					return;
				}
				_bytes[_offset_NovaReady] = Convert.ToByte(value);
			}
		}

		public override RenteriaModule GetMainModule()
		{
			return PGStatType;
		}

		public override void SetMainModule(RenteriaModule mod)
		{
			PGStatType = mod;
		}

		[DefaultValue(RenteriaModule.PGSTAT101)]
		public RenteriaModule PGStatType
		{
			get
			{
				byte b = _bytes[_offset_PgStatType];
				// Any byte that is not a defined RenteriaModule value throws here.
				// SupportsCabinet, the cabinet offsets and CasingNumber all read this property, so
				// they throw as well.
				if(!Enum.IsDefined(typeof(RenteriaModule), (Int32)b))
				{
					throw new InvalidEnumArgumentException(string.Format("Enum not supported (RenteriaModule) {0}", b));
				}
				return (RenteriaModule)b;
			}
			set
			{
				// Only these five types may be stored and any other throws, so SetMainModule fails
				// the same way.
				switch (value)
				{
					case RenteriaModule.PGSTAT101:
					case RenteriaModule.PGSTAT204:
					case RenteriaModule.RENTERIA_IMP:
					case RenteriaModule.M101:
					case RenteriaModule.M204:
						_bytes[_offset_PgStatType] = Convert.ToByte(value);
						break;

					default:
						throw new InvalidEnumArgumentException("Type not supported (PGSTAT101 | M101 | PGSTAT204 | M204 | PGSTATIMP)");
				}
			}
		}

		public EEPromTrimdac8 Trimdacs1_8
		{
			get { return _trimdac81_8; }
		}

		public EEPromDacSystat EEPromDacSystat
		{
			get { return _eepromDacSystat; }
		}

		#region Nonats devices
		public override bool HasNonAtsDeviceSupport
		{
			get { return true; }
		}

		protected override int Offset_NonAtsDevices
		{
			get { return _offset_NonAtsDevices; }
		}
		#endregion

		#region C1C2Constants
		public override bool HasC1C2ConstantsSupport
		{
			get
			{
				// Version_2 and every other value, Version_Error included, report support.
				switch (Version)
				{
					case LayoutVersion.Version_0:
					case LayoutVersion.Version_1:
						return false;

					case LayoutVersion.Version_2:
					default:
						return true;
				}
			}
		}

		protected override int Offset_C1C2Constants { get { return _offset_C1C2Constants; } }

		protected override int Length_C1C2Constants { get { return _length_C1C2Constants; } }
		#endregion

		#region Cabinet

		protected override int Offset_CabinetNumber
		{
			get { return SupportsCabinet ? _offset_CabinetNbr : base.Offset_CabinetNumber; }
		}
		protected override int Offset_CabinetPosition
		{
			get { return SupportsCabinet ? _offset_CabinetPos : base.Offset_CabinetPosition; }
		}
		protected override int Offset_CabinetType
		{
			get { return SupportsCabinet ? _offset_CabinetType : base.Offset_CabinetType; }
		}
		public override bool SupportsCabinet
		{
			get
			{
				// PGSTAT101 never has cabinet fields; other types have them from Version_1 on.
				if (PGStatType == RenteriaModule.PGSTAT101)
				{
					return false;
				}
				switch (Version)
				{
					case LayoutVersion.Version_0:
						return false;

					case LayoutVersion.Version_1:
					default:
						return true;
				}
			}
		}
		public override InstrumentId.CabinetTypes CabinetType
		{
			get
			{
				switch (Version)
				{
					// Version_1 and Version_2 derive the type on each read, while Version_0 and
					// later versions read the base value.
					case LayoutVersion.Version_0:
						return base.CabinetType;

					case LayoutVersion.Version_1:
					case LayoutVersion.Version_2:
						return GetCabinetTypeFromPosAndCabSerial();
					default:
						return base.CabinetType;
				}
			}
		}

		private InstrumentId.CabinetTypes GetCabinetTypeFromPosAndCabSerial()
		{
			// A position of 0 or 255 means no position is set. Cabinet number 3 with position 255
			// gives PG204Cabinet, and number 0 with position 255 gives NoCabinet. Any other
			// position, for example 2, gives MultiRenteriaCabinet101 whatever the number.
			if (CabinetNumber > 0 && (CabinetPostion == 0 || CabinetPostion == 255))
			{
				return InstrumentId.CabinetTypes.PG204Cabinet;
			}

			return (CabinetPostion == 0 || CabinetPostion == 255)
				?	InstrumentId.CabinetTypes.NoCabinet
				:	InstrumentId.CabinetTypes.MultiRenteriaCabinet101;
		}
		#endregion

		public override int CasingNumber
		{
			get
			{
				// A type not listed here gives 0.
				if (PGStatType == RenteriaModule.PGSTAT101) { return  4; }
				if (PGStatType == RenteriaModule.M101) { return 4; }
				if (PGStatType == RenteriaModule.PGSTAT204) { return 5; }
				if (PGStatType == RenteriaModule.M204) { return 5; }
				if (PGStatType == RenteriaModule.RENTERIA_IMP) { return 6; }
				return 0;
			}
		}

		public override string Prefix { get { return "AUT"; } }
	}
}
