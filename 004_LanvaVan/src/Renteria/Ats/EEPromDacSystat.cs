/*
 * Reads and writes four DAC channels inside a byte array that it does not copy: offset bytes at
 * offset+0 to offset+3 and gain bytes at offset+4 to offset+7. The named channel properties and
 * both enumerations go through the same get and set helpers, so changes show at once to any other
 * holder of the array.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace LanvaVan.Renteria.Ats
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EEPromDacSystat
	{
		private readonly byte[] _bytes;
		private readonly int _offset;
		private const int GainOffset = 4;

		public EEPromDacSystat(byte[] bytes, int offset)
		{
			_bytes = bytes;
			_offset = offset;
		}

		/// <summary>
		/// The channel is not range-checked: channel 4 here reaches offset+8, outside the block.
		/// </summary>
		public byte GetDacGain(int channel)
		{
			return _bytes[_offset + GainOffset + channel];
		}
		public void SetDacGain(int channel, byte value)
		{
			_bytes[_offset + GainOffset + channel] = value;
		}

		/// <summary>
		/// Offset channel 4 would land on Channel1Gain's byte at offset+4.
		/// </summary>
		public byte GetDacOffset(int channel)
		{
			return _bytes[_offset + channel];
		}
		public void SetDacOffset(int channel, byte value)
		{
			_bytes[_offset + channel] = value;
		}
		public byte Channel1Gain
		{
			get { return GetDacGain(0); }
			set { SetDacGain(0, value); }
		}
		public byte Channel2Gain
		{
			get { return GetDacGain(1); }
			set { SetDacGain(1, value); }
		}
		public byte Channel3Gain
		{
			get { return GetDacGain(2); }
			set { SetDacGain(2, value); }
		}
		public byte Channel4Gain
		{
			get { return GetDacGain(3); }
			set { SetDacGain(3, value); }
		}
		public byte Channel1Offset
		{
			get { return GetDacOffset(0); }
			set { SetDacOffset(0, value); }
		}

		public byte Channel2Offset
		{
			get { return GetDacOffset(1); }
			set { SetDacOffset(1, value); }
		}

		public byte Channel3Offset
		{
			get { return GetDacOffset(2); }
			set { SetDacOffset(2, value); }
		}

		public byte Channel4Offset
		{
			get { return GetDacOffset(3); }
			set { SetDacOffset(3, value); }
		}
		/// <summary>
		/// Lazy: the bytes are read when the sequence is enumerated, not when the property is
		/// fetched.
		/// </summary>
		public IEnumerable<byte> GainValues
		{
			get
			{
				for (int i = 0; i < 4; i++)
					yield return GetDacGain(i);
 			}
		}
		public IEnumerable<byte> OffsetValues
		{
			get
			{
				for (int i = 0; i < 4; i++)
					yield return GetDacOffset(i);
			}
		}
	}
}
