using System;
using System.Collections.Generic;

namespace LanvaVan.Renteria.Ats
{
	/// <summary>
	/// A bank of eight trim DAC values, one byte each, kept in a shared EEPROM byte buffer from
	/// Offset on. Values are read and written straight in the buffer.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class EEPromTrimdac8
	{
		public const int Count = 8;

		private readonly byte[] _bytes;
		private readonly int _offset;

		public EEPromTrimdac8(byte[] bytes, int offset)
		{
			_bytes = bytes;
			_offset = offset;
		}

		/// <summary>
		/// The eight values in channel order, TrimDac_0 first.
		/// </summary>
		public byte[] Values
		{
			get
			{
				byte[] values = new byte[Count];
				Array.Copy(_bytes, _offset, values, 0, Count);
				return values;
			}
		}

		private byte Get(int index)
		{
			return _bytes[_offset + index];
		}

		private void Set(int index, byte value)
		{
			_bytes[_offset + index] = value;
		}

		public byte TrimDac_0 { get { return Get(0); } set { Set(0, value); } }
		public byte TrimDac_1 { get { return Get(1); } set { Set(1, value); } }
		public byte TrimDac_2 { get { return Get(2); } set { Set(2, value); } }
		public byte TrimDac_3 { get { return Get(3); } set { Set(3, value); } }
		public byte TrimDac_4 { get { return Get(4); } set { Set(4, value); } }
		public byte TrimDac_5 { get { return Get(5); } set { Set(5, value); } }
		public byte TrimDac_6 { get { return Get(6); } set { Set(6, value); } }
		public byte TrimDac_7 { get { return Get(7); } set { Set(7, value); } }
	}
}
