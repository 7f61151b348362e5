/*
 * Holds a two-byte major.minor revision for a non-ATS device. The revision either stands alone or
 * acts as a view onto a shared EEPROM byte array, with major at the offset and minor at offset +
 * 1. Setting Major or Minor writes through to that array when one is attached and raises
 * NonAtsMemberChanged with the offset. The revision counts as absent when each byte is 0 or 0xFF,
 * and 0.1 marks a present device whose revision is unknown. ApplyOffset moves values edited apart
 * from the array onto an attached slot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using LanvaVan.Renteria;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Utils;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LanvaVan.Renteria.Ats
{
	[Serializable]
	[TypeConverter(typeof(EEPromMainNonAtsRevisionConverter))]
	public class EEPromMainNonAtsRevision
	{
		const int Offset_Major = 0;
		const int Offset_Minor = 1;
		/// <summary>
		/// Number of EEPROM bytes one revision occupies.
		/// </summary>
		internal const int Size = 2;

		private byte[] _bytes;
		private byte _major;
		private byte _minor;
		private int _offset = -1;
		private string _itemName = String.Empty;

		/// <summary>
		/// Raised only when a setter actually changes a value. The argument is Offset, which stays
		/// -1 for a revision built without an array.
		/// </summary>
		public event ValueEventHandler<int> NonAtsMemberChanged;
		public void OnNonAtsMemberChanged(ValueEventArgs<int> e)
		{
			if (NonAtsMemberChanged != null)
			{
				NonAtsMemberChanged(this, e);
			}
		}

		protected EEPromMainNonAtsRevision()
		{ }

		public EEPromMainNonAtsRevision(byte major, byte minor)
		{
			_major = major;
			_minor = minor;
		}

		public EEPromMainNonAtsRevision(EEPromMainNonAtsRevision value)
		{
			// Shares the source's array reference, so later writes through either instance land in
			// the same bytes.
			_itemName = value.ItemName;
			_offset = value.Offset;
			_bytes = value.Bytes;
			_major = value.Major;
			_minor = value.Minor;
		}

		public EEPromMainNonAtsRevision(string name, int offset, byte[] bytes)
		{
			_itemName = name;
			_offset = offset;
			_bytes = bytes;
			// With a null array the revision reads as 0.0, which Available reports as absent.
			if (bytes != null)
			{
				_major = _bytes[_offset];
				_minor = _bytes[_offset + 1];
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public string Name
		{
			get { return _itemName + ": " + ToString2(); }
		}

		[Browsable(false)]
		public string ItemName
		{
			get { return _itemName; }
			set { _itemName = value; }
		}

		[Browsable(false)]
		[XmlIgnore]
		public int Offset
		{
			get { return _offset; }
		}

		[Browsable(false)]
		[XmlIgnore]
		public byte[] Bytes
		{
			get { return _bytes; }
		}

		public virtual byte Major
		{
			get { return _major; }
			set
			{
				if (_major != value)
				{
					_major = value;
					if (_bytes != null)
					{
						_bytes[_offset] = value;
					}
					OnNonAtsMemberChanged(new ValueEventArgs<int>(Offset));
				}
			}
		}

		public virtual byte Minor
		{
			get { return _minor; }
			set
			{
				if (_minor != value)
				{
					_minor = value;
					if (_bytes != null)
					{
						_bytes[_offset + 1] = value;
					}
					OnNonAtsMemberChanged(new ValueEventArgs<int>(Offset));
				}
			}
		}

		[XmlIgnore]
		public bool Available
		{
			// For example, 0.0 and 255.255 are absent, while 255.3 and 0.1 are present.
			get { return ((Major != 0 && Major != 0xFF) || (Minor != 0 && Minor != 0xFF)); }
			set
			{
				// Clearing sets 0.0. Setting from empty writes major 0 and minor 1, which
				// gives the 0.1 "unknown" marker.
				if (Available && !value)
				{
					Major = 0x00;
					Minor = 0x00;
				}
				else if (!Available && value)
				{
					Major = 0x00;
					Minor = 0x01;
				}
			}
		}

		[XmlIgnore]
		public bool UnKnown
		{
			get { return (Minor == 0x01 && Major == 0x00); }
		}

		internal void ApplyOffset(EEPromMainNonAtsRevision original)
		{
			// The current values are captured before rebinding. Loading the original's values into
			// the fields and then reassigning through the setters writes the captured values into
			// the new array, raising events only for bytes that differ. For example, a standalone
			// 2.3 applied to an original at offset 10 holding 0.0 writes 2 and 3 to bytes 10 and
			// 11 and raises two events, each with offset 10.
			var major = Major;
			var minor = Minor;
			_itemName = original.ItemName;
			_offset = original.Offset;
			_bytes = original.Bytes;
			_major = original.Major;
			_minor = original.Minor;
			Major = major;
			Minor = minor;
		}

		public override string ToString()
		{
			if (!Available)
			{
				return Properties.Resource.No;
			}
			if (UnKnown)
			{
				return Properties.Resource.Yes;
			}
			// A known revision such as major 2, minor 3 gives the Yes text, a colon and 2.3.
			return String.Format("{0}: {1}.{2}", Properties.Resource.Yes, Major, Minor);
		}

		public string ToString2()
		{
			if (!Available)
			{
				return Properties.Resource.No;
			}
			if (UnKnown)
			{
				return Properties.Resource.Yes;
			}
			// Follows the same rules as ToString but drops the Yes prefix for a known revision, so
			// Name reads as the item name, a colon and then 2.3.
			return String.Format("{0}.{1}", Major, Minor);
		}

		public RenteriaModule Module()
		{
			// A new dictionary is built on each call. Names are matched case-sensitively, and a
			// name outside the dictionary gives RenteriaModule.Error.
			var moduleMapping = GetModuleMapping();
			if (moduleMapping.ContainsKey(ItemName))
			{
				return moduleMapping[ItemName];
			}
			return RenteriaModule.Error;
		}

		internal static Dictionary<String, RenteriaModule> GetModuleMapping()
		{
			return new Dictionary<String, RenteriaModule>()
			{
				{ "ADC164", RenteriaModule.ADC164 },
				{ "DAC164", RenteriaModule.DAC164 },
				{ "ECD",    RenteriaModule.ECD },
				{ "ECN",    RenteriaModule.Ecn },
				{ "FI20",   RenteriaModule.F20 },
				{ "FRA2",   RenteriaModule.FRA2 },
				{ "MUX",    RenteriaModule.Mux },
			};
		}
	}
}
