/*
 * Describes the instrument-specific byte area of a CBA board: four digital potentiometer bytes at
 * offsets 2 to 5 and a DAC block starting at offset 6. The DAC block is an EEPromDacSystat view,
 * so its eight bytes sit at offsets 6 to 13, just below the offset 14 used for NovaReady.
 * HasNonAtsDeviceSupport, Prefix, CasingNumber and GetMainModule return fixed values.
 */
using System;

namespace LanvaVan.Renteria.Ats
{
	public class EEPromCba : EEPromInstrument
	{
		// offsets in array
		private const int _offset_DigiPot_1 =  2;
		private const int _offset_DigiPot_2 =  3;
		private const int _offset_DigiPot_3 =  4;
		private const int _offset_DigiPot_4 =  5;
		private const int _offset_DacSystat =  6;
		private const int _offset_NovaReady = 14;
		private const int _offset_NonAtsDev = 15;
		private const int _offset_first_free = 41;

		private readonly EEPromDacSystat _eepromDacSystat;


		public EEPromCba(byte[] specificData)
			: base(specificData)
		{
			// Passes the array itself rather than a copy, so DAC edits land in specificData.
			_eepromDacSystat = new EEPromDacSystat(specificData, _offset_DacSystat);
		}

		public override Boolean HasNonAtsDeviceSupport
		{
			get 
			{
				return false;
			}
		}

		/// <summary>
		/// Version_Error is never valid, and Version_10 also needs NovaReady to be specified; every
		/// other version passes.
		/// </summary>
		public override Boolean IsLayoutValid
		{
			get
			{
				if (Version == LayoutVersion.Version_Error) return false;
				if (Version == LayoutVersion.Version_10)
				{
					if (this.NovaReady == NovaReady.Unspecified) return false;
				}
				return true;
			}
		}

		protected override void UpgradeToLatestVersion(LayoutVersion currentVersion)
		{
			base.UpgradeToLatestVersion(currentVersion);
		}

		public override String Prefix { get { return "ECI"; } }
		public override Int32 CasingNumber { get { return 0; } }

		public byte      Digipot1{
			get { return _bytes[_offset_DigiPot_1]; }
			set { _bytes[_offset_DigiPot_1] = value;}
		}
		public byte      Digipot2{
			get { return _bytes[_offset_DigiPot_2]; }
			set { _bytes[_offset_DigiPot_2] = value; }
		}
		public byte      Digipot3{
			get { return _bytes[_offset_DigiPot_3]; }
			set { _bytes[_offset_DigiPot_3] = value; }
		}
		public byte      Digipot4{
			get { return _bytes[_offset_DigiPot_4]; }
			set { _bytes[_offset_DigiPot_4] = value; }
		}
		public EEPromDacSystat EEPromDacSystat { get { return _eepromDacSystat; } }

		public override RenteriaModule GetMainModule()
		{
			return RenteriaModule.CBA;
		}
	}
}
