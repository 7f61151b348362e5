using System;

namespace LanvaVan.Utils.Collections
{
	/// <summary>
	/// An array of integers of a fixed number of bits each, packed without gaps into a byte buffer
	/// (e.g. an EEPROM block). The first metaBits bits hold one metadata value shared by all
	/// elements; the elements follow. Bits are counted from the least significant bit of byte 0
	/// upwards; negative numbers are kept in two's complement of their bit length.
	/// Every byte whose content changes is reported through <see cref="ContentChanged"/>
	/// (OldValue = index of the byte, Value = its new content), so the owner can write it back.
	/// </summary>
	public class CompactBitstringArray
	{
		private readonly int _bitLength;
		private readonly int _metaBits;
		private readonly int _length;
		private readonly byte[] _contents;

		public event ValueChangeEventHandler<int> ContentChanged;

		/// <summary>
		/// Creates an empty (all zero) array of length elements.
		/// </summary>
		public CompactBitstringArray(int bitLength, int length, int metaBits)
		{
			_bitLength = bitLength;
			_metaBits = metaBits;
			_length = length;
			_contents = new byte[(metaBits + length * bitLength + 7) / 8];
		}

		/// <summary>
		/// Works on the given bytes (not a copy): as many elements as fit after the metadata.
		/// </summary>
		public CompactBitstringArray(int bitLength, byte[] contents, int metaBits)
		{
			if (contents == null)
			{
				throw new ArgumentNullException("contents");
			}
			_bitLength = bitLength;
			_metaBits = metaBits;
			_contents = contents;
			_length = Math.Max(0, (contents.Length * 8 - metaBits) / bitLength);
		}

		/// <summary>
		/// Gets the number of elements.
		/// </summary>
		public int Length
		{
			get { return _length; }
		}

		/// <summary>
		/// Gets or sets the metadata value (signed, in the first metaBits bits).
		/// </summary>
		public int MetaData
		{
			get { return SignExtend(ReadBits(0, _metaBits), _metaBits); }
			set { WriteBits(0, _metaBits, value); }
		}

		/// <summary>
		/// Gets the element at index as an unsigned bit pattern.
		/// </summary>
		public int GetContentsAtIndex(int index)
		{
			CheckIndex(index);
			return (int)ReadBits(BitOffset(index), _bitLength);
		}

		/// <summary>
		/// Gets the element at index read as a two's complement number of bitLength bits.
		/// </summary>
		public int GetSignedContentsAtIndex(int index)
		{
			CheckIndex(index);
			return SignExtend(ReadBits(BitOffset(index), _bitLength), _bitLength);
		}

		/// <summary>
		/// Stores the low bitLength bits of value at index.
		/// </summary>
		public void SetContentsAtIndex(int index, int value)
		{
			CheckIndex(index);
			WriteBits(BitOffset(index), _bitLength, value);
		}

		private void CheckIndex(int index)
		{
			if (index < 0 || index >= _length)
			{
				throw new IndexOutOfRangeException();
			}
		}

		private int BitOffset(int index)
		{
			return _metaBits + index * _bitLength;
		}

		private static int SignExtend(uint pattern, int bits)
		{
			if (bits == 0 || bits == 32)
			{
				return (int)pattern;
			}
			int shift = 32 - bits;
			return ((int)(pattern << shift)) >> shift;
		}

		private uint ReadBits(int bitOffset, int bits)
		{
			uint result = 0;
			for (int i = 0; i < bits; i++)
			{
				int bit = bitOffset + i;
				if ((_contents[bit / 8] & (1 << (bit % 8))) != 0)
				{
					result |= 1u << i;
				}
			}
			return result;
		}

		private void WriteBits(int bitOffset, int bits, int value)
		{
			if (bits == 0)
			{
				return;
			}
			int firstByte = bitOffset / 8;
			int lastByte = (bitOffset + bits - 1) / 8;
			byte[] before = new byte[lastByte - firstByte + 1];
			Array.Copy(_contents, firstByte, before, 0, before.Length);

			uint pattern = (uint)value;
			for (int i = 0; i < bits; i++)
			{
				int bit = bitOffset + i;
				byte mask = (byte)(1 << (bit % 8));
				if ((pattern & (1u << i)) != 0)
				{
					_contents[bit / 8] |= mask;
				}
				else
				{
					_contents[bit / 8] &= (byte)~mask;
				}
			}

			for (int b = firstByte; b <= lastByte; b++)
			{
				if (_contents[b] != before[b - firstByte])
				{
					OnContentChanged(new ValueChangeEventArgs<int>(b, _contents[b]));
				}
			}
		}

		protected virtual void OnContentChanged(ValueChangeEventArgs<int> e)
		{
			ValueChangeEventHandler<int> handler = ContentChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
