namespace LanvaVan.Renteria
{
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Embedded object Systat.
	/// </summary>
	public class Systat : BasePGStat
	{
		/// <summary>
		/// Value id to set/get the Systat register.
		/// </summary>
		///<remark>Value: byte variable</remark>
		private const int Value_Id_GetSetSystatRegister = 7;

		public Systat(LanvaVan.Renteria.RenteriaModule module, LanvaVan.Renteria.Apk.FunctionCallLayer fcl) : base(module, fcl) { }

		/// <summary>
		/// Sets/Gets the systat register.
		/// </summary>
		[Description("Get or set the Systat register")]
		public byte SystatRegister
		{
		  get
		  {
				try
				{
					// Each bit property reads the register from the device. Each setter is a read
					// followed by a write, so two round trips, and the pair is not atomic.
					return GetValue(Value_Id_GetSetSystatRegister).byteVal;
				}
				catch (COMException ex)
				{
					// Only this COM error code becomes NotSupportedException naming the hardware
					// type. Any other COM error is rethrown.
					if (ex.ErrorCode == -2147467231)
					{
						string message = string.Format
						(
							 "SystatRegister is not supported by current hardware {0}",
							 this.TypeBaseStat
						);
						throw new NotSupportedException(message, ex);
					}
					else
					{
						throw ex;
					}
				}
		  }
		  set
		  {
				SetValue
				(
				  Value_Id_GetSetSystatRegister,
				  new EmbValue(value)
				);
		  }
		}

		/// <summary>
		/// Sets/Gets the systat SYNC bit.
		/// </summary>
		[Description("Get or set the Systat SYNC status")]
		public OnOff SystatSharedBit
		{
			get
			{
				if ((this.SystatRegister & 1) == 1)
					return OnOff.On;
				else
					return OnOff.Off;
			}
			set
			{
				// Bit 0. Clearing ANDs with 254, which keeps every bit except bit 0.
				if(value == OnOff.On)
					this.SystatRegister |= 1;
				else
					this.SystatRegister &= 254;
			}
		}

		/// <summary>
		/// Get the systat ID bit.
		/// </summary>
		public bool SystatIdBit()
		{
			// Bit 7 (mask 128). It is read-only here and has no setter.
			if ((this.SystatRegister & 128) == 128)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Sets/Gets the CB status.
		/// </summary>
		[Description("Get or set the Systat Daughter Bus status")]
		public OnOff SystatChildBusOnOff
		{
			get
			{
				// Bit 1. Clearing ANDs with 253.
				if ((this.SystatRegister & 2) == 2)
					return OnOff.On;
				else
					return OnOff.Off;
			}
			set
			{
				if(value == OnOff.On)
					this.SystatRegister |= 2;
				else
					this.SystatRegister &= 253;
			}
		}


		/// <summary>
		/// Sets/Gets the SystatLED color.
		/// </summary>
		public SystatLedColor SystatLEDColor
		{
			// The masked value casts straight to the enum. For example, a register of 141 gives
			// 141 & 12 = 12, which is Orange.
			get { return (SystatLedColor)(byte)(this.SystatRegister & 12); }
			set
			{
				// ANDing with 243 clears bits 2-3 first, so Off or any unlisted value leaves the
				// LED bits at zero. This clear is its own device write, separate from the set that
				// follows.
				this.SystatRegister &= 243;
				switch (value)
				{
					case SystatLedColor.Green:
						this.SystatRegister |= 4;
						break;
					case SystatLedColor.Red:
						this.SystatRegister |= 8;
						break;
					case SystatLedColor.Orange:
						this.SystatRegister |= 12;
						break;
				}
			}
		}

		/// <summary>
		/// Sets/Gets the High Voltage Diffamp on/off.
		/// </summary>
		[Description("Get or set the High Voltage Diffamp on/off")]
		public SystatHighVoltageDiffAmp HighVoltageDiffAmpOnOff
		{
			get
			{
				// Bit 4 (mask 16). Clearing ANDs with 239.
				if ((this.SystatRegister & 16) == 16)
					return SystatHighVoltageDiffAmp.DA_20V;
				else
					return SystatHighVoltageDiffAmp.DA_10V;
			}
			set
			{
				if (value == SystatHighVoltageDiffAmp.DA_20V)
					this.SystatRegister |= 16;
				else
					this.SystatRegister &= 239;
			}
		}

		/// <summary>
		/// Sets/Gets whether the internal dummy cell is used.
		/// </summary>
		[Description("Get or set the Systat Daughter Bus status")]
		public bool SystatUseInternalDummyCell
		{
			get
			{
				// Bit 5 (mask 32). Clearing ANDs with 223.
				if ((this.SystatRegister & 32) == 32)
					return true;
				else
					return false;
			}
			set
			{
				if (value == true)
					this.SystatRegister |= 32;
				else
					this.SystatRegister &= 223;
			}
		}
	}
}
