/*
 * Exposes EEPromPowerPStat calibration data as named fields over the module's specific-data byte
 * array. The fields are two trimdac blocks starting at bytes 2 and 10, thirteen digipot bytes at
 * 18 through 30, and a 16-bit IrCompDac value at bytes 32-33. Every property reads and writes that
 * array directly, so a change shows up in the bytes the module holds. PowerPStatDescriptions
 * supplies display labels for the trimdac and digipot slots in slot order.
 */
using System;
using System.Text;
using System.ComponentModel;

namespace LanvaVan.Renteria.Ats
{
	public class EEPromPowerPStat : EEPromModule
	{
		private readonly EEPromTrimdac8 _trimdac81_8;
		private readonly EEPromTrimdac8 _trimdac89_16;

		public EEPromPowerPStat(Byte[] specificData)
			: base(specificData)
		{
			// Both blocks view the same specificData array, eight bytes apart.
			_trimdac81_8 = new EEPromTrimdac8(specificData, 2);
			_trimdac89_16 = new EEPromTrimdac8(specificData, 10);
		}

		public UInt16 IrCompDac
		{
			// BitConverter uses the platform byte order in both directions, so a set followed by a
			// get returns the same value. On a little-endian machine, 0x1234 is stored as 0x34 at
			// byte 32 and 0x12 at byte 33.
			get { return BitConverter.ToUInt16(_specificData, 32); }
			set
			{
				byte[] intBytes = BitConverter.GetBytes(value);
				_specificData[32] = intBytes[0];
				_specificData[33] = intBytes[1];
			}
		}

		public EEPromTrimdac8 Trimdacs1_8
		{
			get { return _trimdac81_8; }
		}

		public EEPromTrimdac8 Trimdacs9_16
		{
			get { return _trimdac89_16; }
		}

		/// <summary>
		/// Digipot N lives at byte 18 + N, so Digipot12 is byte 30.
		/// </summary>
		[Description("DAC4 input, Gain Calibration")]
		public Byte Digipot0
		{
			get { return _specificData[18]; }
			set { _specificData[18] = value; }
		}

		[Description("FRA2DSG input, Gain Calibration")]
		public Byte Digipot1
		{
			get { return _specificData[19]; }
			set { _specificData[19] = value; }
		}

		[Description("EXT.IN3 input, Gain Calibration")]
		public Byte Digipot2
		{
			get { return _specificData[20]; }
			set { _specificData[20] = value; }
		}

		[Description("EXT.IN4 input, Gain Calibration")]
		public Byte Digipot3
		{
			get { return _specificData[21]; }
			set { _specificData[21] = value; }
		}

		[Description("Not implemented")]
		public Byte Digipot4
		{
			get { return _specificData[22]; }
			set { _specificData[22] = value; }
		}

		[Description("IR.COMP.DAC, Gain Calibration")]
		public Byte Digipot5
		{
			get { return _specificData[23]; }
			set { _specificData[23] = value; }
		}

		[Description("Not implemented")]
		public Byte Digipot6
		{
			get { return _specificData[24]; }
			set { _specificData[24] = value; }
		}

		[Description("(CR) Divider, Gain Calibration")]
		public Byte Digipot7
		{
			get { return _specificData[25]; }
			set { _specificData[25] = value; }
		}

		[Description("VDIF Receiver, Gain Calibration")]
		public Byte Digipot8
		{
			get { return _specificData[26]; }
			set { _specificData[26] = value; }
		}

		[Description("WE.CURR.SRC., Gain Calibration")]
		public Byte Digipot9
		{
			get { return _specificData[27]; }
			set { _specificData[27] = value; }
		}

		[Description("0.5A CURR.FOLL., Gain Calibration")]
		public Byte Digipot10
		{
			get { return _specificData[28]; }
			set { _specificData[28] = value; }
		}

		[Description("5A CURR.FOLL., Gain Calibration")]
		public Byte Digipot11
		{
			get { return _specificData[29]; }
			set { _specificData[29] = value; }
		}

		[Description("50A CURR.FOLL., Gain Calibration")]
		public Byte Digipot12
		{
			get { return _specificData[30]; }
			set { _specificData[30] = value; }
		}
	}

	public class PowerPStatDescriptions
	{
		public static string[] TrimdacDescriptions()
		{
			// Holds sixteen entries, of which only entries 0-7 carry a label and entries 8-15 read
			// "Not assigned". Each call returns a new array, so a caller may change it without
			// affecting other callers.
			return new string[16]
			{
				@"VDIF. RECEIVER OFFSET",
				@"WE CURR.SRC OFFSET",
				@"0.5A CURR.FOLL.OFFSET",
				@"5A CURR.FOLL.OFFSET",
				@"50A CURR.FOLL.OFFSET",
				@"IR-COMP.DAC OFFSETT",
				@"(CP) MULTIPLIER OFFSET",
				@"(CR) DIVIDER OFFSET",
				"Not assigned",
				"Not assigned",
				"Not assigned",
				"Not assigned",
				"Not assigned",
				"Not assigned",
				"Not assigned",
				"Not assigned"
			};
		}

		public static string[] DigipotDescriptions()
		{
			// Holds thirteen entries, one for each of Digipot0 to Digipot12 in the same order.
			return new string[13]
			{	@"DAC4 input, Gain Calibration",
				@"FRA2DSG input, Gain Calibration",
				@"EXT.IN3 input, Gain Calibration",
				@"EXT.IN4 input, Gain Calibration",
				@"50A CF TC OFFSET",
				@"IR-COMP DAC, Gain Calibration",
				@"50 A CF TC SLOPE",
				@"(CR) Divider, Gain Calibration",
				@"VDIF Receiver, Gain Calibration",
				@"WE CURR.SRC., Gain Calibration",
				@"0.5A CURR.FOLL., Gain Calibration",
				@"5A CURR.FOLL., Gain Calibration",
				@"50A CURR.FOLL., Gain Calibration"
			};
		}
	}
}
