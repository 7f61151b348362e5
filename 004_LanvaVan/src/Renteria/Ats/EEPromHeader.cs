using System;
using System.ComponentModel;

namespace LanvaVan.Renteria.Ats
{
	/// <summary>
	/// The generic 13-byte header at the start of every module and instrument EEPROM:
	/// bytes 0-1 checksum (low byte first), 2 header revision, 3 memory type, 4 vendor,
	/// 5 module type, 6 batch year, 7 batch week, 8 version major, 9 version minor,
	/// 10-12 serial number (low byte first).
	/// The byte array is shared with the caller, so edits here land in the caller's image.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EEPromHeader
	{
		private readonly byte[] _bytes;

		public EEPromHeader(byte[] headerBytes)
		{
			_bytes = headerBytes;
		}

		/// <summary>
		/// Raised when a field is changed through this object.
		/// </summary>
		public event EventHandler HeaderChangedEvent;

		private void SetByte(int index, byte value)
		{
			if (_bytes[index] != value)
			{
				_bytes[index] = value;
				if (HeaderChangedEvent != null)
				{
					HeaderChangedEvent(this, EventArgs.Empty);
				}
			}
		}

		[Description("Checksum over the EEPROM image after the two checksum bytes.")]
		public UInt16 CheckSum
		{
			get { return (UInt16)(_bytes[0] + (_bytes[1] << 8)); }
		}

		public void SetCheckSum(int checkSum)
		{
			SetByte(0, (byte)(checkSum & 0xFF));
			SetByte(1, (byte)((checkSum >> 8) & 0xFF));
		}

		[Description("Revision of this header layout.")]
		public HeaderRevision HeaderRevision
		{
			get
			{
				return Enum.IsDefined(typeof(HeaderRevision), (int)_bytes[2])
					? (HeaderRevision)_bytes[2]
					: HeaderRevision.Revision_Error;
			}
			set { SetByte(2, (byte)value); }
		}

		[Description("Type of the memory chip.")]
		public MemoryType MemoryType
		{
			get
			{
				return Enum.IsDefined(typeof(MemoryType), (int)_bytes[3])
					? (MemoryType)_bytes[3]
					: MemoryType.Error;
			}
			set { SetByte(3, (byte)value); }
		}

		[Description("Vendor of the module.")]
		public VendorID VendorID
		{
			get
			{
				return Enum.IsDefined(typeof(VendorID), (int)_bytes[4])
					? (VendorID)_bytes[4]
					: VendorID.Error;
			}
			set { SetByte(4, (byte)value); }
		}

		[Description("ATS module type; 0 is the main instrument.")]
		public ATSModuleType ModuleType
		{
			get { return (ATSModuleType)_bytes[5]; }
			set { SetByte(5, (byte)value); }
		}

		[Description("Year of the production batch (two digits).")]
		public byte BatchYear
		{
			get { return _bytes[6]; }
			set { SetByte(6, value); }
		}

		[Description("Week of the production batch.")]
		public byte BatchWeek
		{
			get { return _bytes[7]; }
			set { SetByte(7, value); }
		}

		public byte VersionMajor
		{
			get { return _bytes[8]; }
			set { SetByte(8, value); }
		}

		public byte VersionMinor
		{
			get { return _bytes[9]; }
			set { SetByte(9, value); }
		}

		[Description("Hardware revision of the module.")]
		public Version Version
		{
			get { return new Version(VersionMajor, VersionMinor); }
		}

		[Description("Serial number of the module.")]
		public int SerialNumber
		{
			get { return _bytes[10] + (_bytes[11] << 8) + (_bytes[12] << 16); }
			set
			{
				SetByte(10, (byte)(value & 0xFF));
				SetByte(11, (byte)((value >> 8) & 0xFF));
				SetByte(12, (byte)((value >> 16) & 0xFF));
			}
		}

		/// <summary>
		/// Folder name for the test reports of this module: module type and serial number,
		/// e.g. "Adc750r5_0123".
		/// </summary>
		public string GetPTSSubFolder()
		{
			return String.Format("{0}_{1:D4}", ModuleType, SerialNumber);
		}
	}
}
