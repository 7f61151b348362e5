/*
 * Presents one EEPromFixedPointArray as calibration constants: element 0 is C2, and elements 1 to
 * 7 are C11 to C17, one for each current range from 10nA up to 10mA. The current range given at
 * construction caps which C1 constants are visible. Constants above it read as null and ignore
 * writes. Reads and writes past the array's end fall onto its last element. Each accepted write
 * raises ValChanged, which the attached QuickWatchEditorWithRefresh listens to while editing so
 * the grid redraws.
 */
using System;
using LanvaVan.Utils;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Renteria.Ats
{
    [Editor(typeof(QuickWatchEditorWithRefresh), typeof(UITypeEditor))]
	public class C_Constants
	{
		private readonly EEPromFixedPointArray _data;
		/// <summary>
		/// Highest element index that may be read or written through the C properties. For example,
		/// CR12_10uA gives 4, so C15 to C17 return null.
		/// </summary>
		private readonly int _maxC1;

		public event EventHandler ValChanged;

		private void OnContentChanged(EventArgs e)
		{
			if (ValChanged != null)
			{
				ValChanged(this, e);
			}
		}

		public C_Constants(EEPromFixedPointArray data, CurrentRange cr)
		{
			_data = data;
			// _data must be assigned first, because the default branch of GetIndexForCurrentRange
			// reads _data.Length.
			_maxC1 = GetIndexForCurrentRange(cr);
		}

		[Category("C1")]
		[Description("10nA current range")]
		[FormattedString("{0:0.0000E+00}"), TypeConverter(typeof(FormattedStringTypeConverter<double>))]
		public Double? C11 
		{ 
			get { return GetData(1); }
			set { SetData(value, 1); }
		}

		[Category("C1")]
		[Description("100nA current range")]
		[FormattedString("{0:0.0000E+00}"), TypeConverter(typeof(FormattedStringTypeConverter<double>))]
		public Double? C12
		{
			get { return GetData(2); }
			set { SetData(value, 2); }
		}

		[Category("C1")]
		[Description("1μA current range")]
		[FormattedString("{0:0.0000E+00}"), TypeConverter(typeof(FormattedStringTypeConverter<double>))]
		public Double? C13
		{
			get { return GetData(3); }
			set { SetData(value, 3); }
		}

		[Category("C1")]
		[Description("10μA current range")]
		[FormattedString("{0:0.0000E+00}"), TypeConverter(typeof(FormattedStringTypeConverter<double>))]
		public Double? C14
		{
			get { return GetData(4); }
			set { SetData(value, 4); }
		}

		[Category("C1")]
		[Description("100μA current range")]
		[FormattedString("{0:0.0000E+00}"), TypeConverter(typeof(FormattedStringTypeConverter<double>))]
		public Double? C15
		{
			get { return GetData(5); }
			set { SetData(value, 5); }
		}

		[Category("C1")]
		[Description("1mA current range")]
		[FormattedString("{0:0.0000E+00}"), TypeConverter(typeof(FormattedStringTypeConverter<double>))]
		public Double? C16
		{
			get { return GetData(6); }
			set { SetData(value, 6); }
		}
		[Category("C1")]
		[Description("10mA current range")]
		[FormattedString("{0:0.0000E+00}"), TypeConverter(typeof(FormattedStringTypeConverter<double>))]
		public Double? C17
		{
			get { return GetData(7); }
			set { SetData(value, 7); }
		}
		[Category("C2")]
		[FormattedString("{0:0.0000E+00}"), TypeConverter(typeof(FormattedStringTypeConverter<double>))]
		public Double? C2
		{
			get { return GetData(0); }
			set { SetData(value, 0); }
		}
		/// <summary>
		/// Unlike the C properties, the indexer ignores _maxC1 and always returns a number, clamped
		/// to the last element.
		/// </summary>
		public Double this[CurrentRange cr]
		{
			get { return _data[CurrentRangeToValidIndex(cr)]; }
		}

		private int CurrentRangeToValidIndex(CurrentRange cr)
		{
			int outV = GetIndexForCurrentRange(cr);
			if (outV >= _data.Length)
			{
				outV = _data.Length - 1;
			}
			return outV;
		}

		private int GetIndexForCurrentRange(CurrentRange cr)
		{
			switch (cr)
			{
				case CurrentRange.CR15_10nA: return 1;
				case CurrentRange.CR14_100nA: return 2;
				case CurrentRange.CR13_1uA: return 3;
				case CurrentRange.CR12_10uA: return 4;
				case CurrentRange.CR11_100uA: return 5;
				case CurrentRange.CR10_1mA: return 6;
				case CurrentRange.CR09_10mA: return 7;
				// Ranges outside the seven listed map to the last element, so with an
				// eight-element array they share index 7 with the 10mA range.
				default: return _data.Length - 1;
			}
		}

		private Double? GetData(int index)
		{
			// The range cap is checked before the length clamp: with _maxC1 at 3 and a
			// three-element array, index 3 reads element 2 while index 4 gives null.
			if (index > _maxC1)
			{
				return null;
			}
			if (_data.Length <= index)
			{
				return _data[_data.Length - 1];
			}
			else
			{
				return _data[index];
			}
		}
		private void SetData(Double? value, int ix)
		{
			if (ix > _maxC1)
			{
				return;
			}
			if (ix >= _data.Length)
			{
				// A null value is stored as 0. If the array setter throws for an out-of-range
				// value, ValChanged is not raised.
				_data[_data.Length - 1] = value ?? 0d;
			}
			else
			{
				_data[ix] = value ?? 0d;
			}
			OnContentChanged(new EventArgs());
		}
	}
}
