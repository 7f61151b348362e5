using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Renteria.Ats
{
	/// <summary>
	/// Base of the trim DACs and digipots reached through an ATS path. Every Value assignment is
	/// written to the device at once, on the channel Index selects; the device type writes the
	/// serial word in WriteValue.
	/// </summary>
	public abstract class TrimDacDigiPot : ITrimDacDigiPot
	{
		private int _index;
		private uint _value;
		private readonly int _bits;
		private AtsSelectionData _atsSelectionData;
		private IRWAts _ats;

		/// <param name="index">Channel first addressed.</param>
		/// <param name="bits">Resolution of one channel in bits.</param>
		protected TrimDacDigiPot(int index, int bits)
		{
			_index = index;
			_bits = bits;
		}

		/// <summary>
		/// Writes one value to channel index of the device.
		/// </summary>
		protected abstract void WriteValue(int index, uint value);

		public int Index
		{
			get { return _index; }
			set { _index = value; }
		}

		public uint Value
		{
			get { return _value; }
			set
			{
				_value = value;
				WriteValue(Index, value);
			}
		}

		public uint ValueMax
		{
			get { return (uint)((1L << _bits) - 1); }
		}

		public AtsSelectionData AtsSelectionData
		{
			get { return _atsSelectionData; }
			set
			{
				_atsSelectionData = value;
				if (value == null)
				{
					Ats = null;
				}
				else if (_ats == null)
				{
					// The Ats setter adds a reference; the Release drops the one from CreateAts.
					IRWAts ats = value.CreateAts();
					Ats = ats;
					ats.Release();
				}
				else
				{
					value.ApplyAts(ref _ats);
				}
			}
		}

		public IRWAts Ats
		{
			get { return _ats; }
			set
			{
				if (_ats != null)
					_ats.Release();
				_ats = value;
				if (_ats != null)
					_ats.AddRef();
			}
		}

		/// <summary>
		/// Drops this object's reference on the ATS; returns the references left on it.
		/// </summary>
		public int Release()
		{
			int result = 0;
			if (_ats != null)
			{
				result = _ats.Release();
				_ats = null;
			}
			return result;
		}

		/// <summary>
		/// Bytes taken by one value in the lists WriteValues reads (low byte first).
		/// </summary>
		public int GetValueSize()
		{
			return (_bits + 7) / 8;
		}

		/// <summary>
		/// Writes count bytes of source from offset on: the first value goes to channel 0, the
		/// next to channel 1, and so on. Index is left on the last channel written.
		/// </summary>
		public void WriteValues(IList<byte> source, int offset, int count)
		{
			int size = GetValueSize();
			int channel = 0;
			for (int position = offset; position + size <= offset + count; position += size)
			{
				uint value = 0;
				for (int b = 0; b < size; b++)
				{
					value |= (uint)source[position + b] << (8 * b);
				}
				Index = channel++;
				Value = value;
			}
		}

		public void WriteValues(IEnumerable<byte> trimdacValues)
		{
			IList<byte> values = trimdacValues.ToList();
			WriteValues(values, 0, values.Count);
		}
	}
}
