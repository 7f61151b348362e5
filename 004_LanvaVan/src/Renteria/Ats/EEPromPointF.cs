/*
 * Gives float-pair views onto an EEPROM byte array without copying it. Each EEPromPointF reads and
 * writes X at its offset and Y four bytes later, and EEPromPointFs builds a run of such views
 * eight bytes apart. A point counts as empty when either coordinate is NaN, and the list filters
 * or clears points by that rule.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.Ats
{
	public class EEPromPointF
	{
		private const int length = 4;
		public const int PointFLength = 2 * length;

		private Byte[] _bytes;

		public Byte[] Bytes
		{
			get { return _bytes; }
			private set { _bytes = value; }
		}

		private int _offset;

		public int Offset
		{
			get { return _offset; }
			private set { _offset = value; }
		}

		public EEPromPointF(Byte[] bytes, int offset)
		{
			Offset = offset;
			Bytes = bytes;
		}

		public Single X
		{
			get { return BitConverter.ToSingle(Bytes, Offset); }
			set { Array.Copy(BitConverter.GetBytes(value), 0, Bytes, Offset, length); }
		}

		public Single Y
		{
			get { return BitConverter.ToSingle(Bytes, Offset + length); }
			set { Array.Copy(BitConverter.GetBytes(value), 0, Bytes, Offset + length, length); }
		}

		public Boolean IsNaN
		{
			get { return Single.IsNaN(X) || Single.IsNaN(Y); }
			set
			{
				if (value)
				{
					X = Y = Single.NaN;
				}
				else
				{
					// Setting false writes 0, 0 rather than restoring any earlier values.
					X = Y = 0.0f;
				}
			}
		}

		public Boolean IsEqual(PointF p)
		{
			if (X.Equals(p.X) && Y.Equals(p.Y))
			{
				return true;
			}
			return false;

		}

		public override String ToString()
		{
			if (!IsNaN)
			{
				return String.Format("PointF ({0:##0.###}, {1:##0.###})", X, Y);
			}

			return "PointF (-,-)";
		}
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EEPromPointFs : List<EEPromPointF>
	{

		public EEPromPointFs(Byte[] bytes, int capacity, int offset)
		{
			for (int i = 0; i < capacity; i++)
			{
				// Point i starts at offset + 8 * i, so with offset 7, point 2 starts at byte 23.
				Add(new EEPromPointF(bytes, offset + i * EEPromPointF.PointFLength));
			}
		}

		public IEnumerable<EEPromPointF> ValidEEPoints
		{
			get
			{
				// Evaluated lazily, so it reflects the bytes as they are at the time of
				// enumeration.
				foreach (EEPromPointF p in this)
				{
					if (!p.IsNaN)
					{
						yield return p;
					}
				}
			}
		}

		public List<PointF> ValidPointFs()
		{
			var resultList = new List<PointF>();
			foreach (EEPromPointF p in ValidEEPoints)
			{
				resultList.Add(new PointF((Single)p.X, (Single)p.Y));
			}
			return resultList;
		}

		public Boolean IsNaN
		{
			get
			{
				// True when every point has a NaN coordinate, and also for an empty list. Setting
				// false does nothing.
				foreach (EEPromPointF p in this)
				{
					if (!p.IsNaN)
					{
						return false;
					}
				}
				return true;
			}
			set
			{
				if (!value)
				{
					return;
				}

				foreach (EEPromPointF v in this)
				{
					v.IsNaN = true;
				}
			}
		}
	}
}
