/*
 * Maps the PX1000 module's specific data: a digipot byte at 2, a float calibration temperature at
 * bytes 3-6, ten calibration points from byte 7 through 86, then a flag and two electrode bytes at
 * 87-89. Only layout Version_0 is accepted. DefaultCalibrationPoints compares the points against a
 * fixed reference set or overwrites them with it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace LanvaVan.Renteria.Ats
{
	public class EEPromPX1000 : EEPromModule
	{
		private EEPromPointFs _eePromPointFs;

		public EEPromPX1000(Byte[] specificData)
			: base(specificData)
		{ }

		public override LayoutVersion Version
		{
			get { return base.Version; }
			set
			{
				if (value == LayoutVersion.Version_0)
				{
					base.Version = value;
				}
				else
				{
					throw new NotSupportedException(String.Format("EEPromPX1000.set_Version: Layout version {0}, not supported", value));
				}
			}
		}

		public Byte Digipot
		{
			get { return _specificData[2]; }
			set { _specificData[2] = value; }
		}

		public Single CalibrationTemperature
		{
			get { return BitConverter.ToSingle(_specificData, 3); }
			set { Array.Copy(BitConverter.GetBytes(value), 0, _specificData, 3, 4); }
		}

		public EEPromPointFs EEPromPointFs
		{
			get
			{
				if (_eePromPointFs == null)
				{
					// Created on first use as ten points of eight bytes each, starting at byte 7;
					// in this constructor the capacity comes before the offset.
					EEPromPointFs = new EEPromPointFs(_specificData, 10, 7);
				}
				return _eePromPointFs;
			}
			private set { _eePromPointFs = value; }
		}

		static List<PointF> GetDefaultCalibrationPoints()
		{
			var points = new List<PointF>();
			points.Add(new PointF(4.0f, 0.177f));
			points.Add(new PointF(7.0f, 0.0f));
			points.Add(new PointF(9.0f, -0.118f));
			for (int i = 0; i < 7; i++)
			{
				// Unused slots are NaN. IsEqual uses Single.Equals, which treats NaN as equal to
				// NaN, so these slots match stored NaN points.
				points.Add(new PointF(Single.NaN, Single.NaN));
			}
			return points;
		}

		public Boolean DefaultCalibrationPoints
		{
			get
			{
				List<PointF> referencePoints = GetDefaultCalibrationPoints();
				for (int i = 0; i < 10; i++)
				{
					if (!EEPromPointFs[i].IsEqual(referencePoints[i]))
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
					// Setting false leaves the points untouched.
					return;
				}
				List<PointF> referencePoints = GetDefaultCalibrationPoints();
				for (int i = 0; i < 10; i++)
				{
					EEPromPointFs[i].X = referencePoints[i].X;
					EEPromPointFs[i].Y = referencePoints[i].Y;
				}
			}
		}

		public Boolean UseFunctionWithOffset
		{
			// Any nonzero byte reads as true, and setting writes 1 or 0.
			get { return Convert.ToBoolean(_specificData[87]); }
			set { _specificData[87] = Convert.ToByte(value); }
		}

		public Byte ElectrodeType
		{
			get { return _specificData[88]; }
			set { _specificData[88] = value; }
		}

		public Byte ElectrodeIndex
		{
			get { return _specificData[89]; }
			set { _specificData[89] = value; }
		}
	}
}
