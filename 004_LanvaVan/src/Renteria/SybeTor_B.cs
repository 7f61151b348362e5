/*
 * Models an integrator hardware module and the value conversions around it. HI20 wraps an embedded
 * I20 object built from a function call layer. It keeps the AD channel locally and sends settings
 * to the device only while connected. Its nested descriptor maps five value names to FI20 value
 * ids, and HOptionIntegratorReset takes the reset command from that set. GetSetValueIntegratorTime
 * converts the integration-time enum to and from 16-bit words. FraSetpointConvert scales signed
 * 16-bit raw counts by 3276.8, and Setpoint uses a module's converter to hold a value snapped to
 * raw steps while checking and clamping requested contributions against its min/max.
 */
namespace LanvaVan.Renteria
{
	/// <summary>
	/// Integrator module whose device-facing properties go through the I20 embedded object; reads
	/// and writes are skipped, or fall back to defaults, while not connected.
	/// </summary>
	[global::System.Serializable]
	public class HI20 : global::LanvaVan.Renteria.HRenteriaModuleBase, global::LanvaVan.Renteria.IGetSetValueDescriptor
	{
		public class I20GetSetValueDescriptor : global::LanvaVan.Renteria.GetSetValueDescriptor
		{
			/// <summary>
			/// The same five strings appear here, in GetValueID and in GetSetValues, so renaming a
			/// value means changing all three places.
			/// </summary>
			public class ValueNames
			{
				public const string IntegrationTime = "IntegrationTime";

				public const string ResetDelayTime = "ResetDelayTime";

				public const string Discharge = "Discharge";

				public const string Drift = "Drift";

				public const string IntegratorReset = "IntegratorReset";

				/// <summary>
				/// Builds a new list on each call, so a caller can change the result without
				/// affecting other callers.
				/// </summary>
				internal static global::System.Collections.Generic.List<string> GetSupportValueNames()
				{
					return new global::System.Collections.Generic.List<string>
					{
						"IntegrationTime",
						"ResetDelayTime",
						"Discharge",
						"Drift",
						"IntegratorReset"
					};
				}
			}

			/// <summary>
			/// Uses an "as" cast, so this yields null rather than throwing if Target is not an
			/// HI20.
			/// </summary>
			private global::LanvaVan.Renteria.HI20 HI20
			{
				get
				{
					return base.Target as global::LanvaVan.Renteria.HI20;
				}
			}

			public I20GetSetValueDescriptor(global::LanvaVan.Renteria.HI20 module) : base(module)
			{
			}

			/// <summary>
			/// Starts from the base class's values and appends the five integrator values, each
			/// bound to this module and to its FI20 value id.
			/// </summary>
			public override global::LanvaVan.Renteria.GetSetValues GetSetValues()
			{
				global::LanvaVan.Renteria.GetSetValues getSetValues = base.GetSetValues();
				// Uses the enum-typed wrapper so the raw word read from the device comes back as
				// an IntegrationTimeDef.
				getSetValues.Add(new global::LanvaVan.Renteria.GetSetValueIntegratorTime(this.HI20, (int)global::LanvaVan.Renteria.FI20.ValueId.FI20_GetSet_IntegratorControl, "IntegrationTime"));
				getSetValues.Add(new global::LanvaVan.Renteria.GetSetValueInt32(this.HI20, (int)global::LanvaVan.Renteria.FI20.ValueId.FI20_GetSet_ResetDelay, "ResetDelayTime", 1));
				getSetValues.Add(new global::LanvaVan.Renteria.GetSetValueOnOff(this.HI20, (int)global::LanvaVan.Renteria.FI20.ValueId.FI20_GetSet_Discharge, "Discharge", global::LanvaVan.Renteria.GetSetValue.EnumReadWriteMode.ReadWrite));
				getSetValues.Add(new global::LanvaVan.Renteria.GetSetValueDouble(this.HI20, (int)global::LanvaVan.Renteria.FI20.ValueId.FI20_GetSet_IntegratorDrift, "Drift"));
				// Registered as write-only, so it acts as a command that can be sent but not read
				// back.
				getSetValues.Add(new global::LanvaVan.Renteria.GetSetValue(this.HI20, (int)global::LanvaVan.Renteria.FI20.ValueId.FI20_Set_IntegratorReset, "IntegratorReset", global::LanvaVan.Renteria.GetSetValue.EnumReadWriteMode.Write));
				return getSetValues;
			}

			/// <summary>
			/// Matches names case-sensitively and only against this descriptor's own five names;
			/// null or any other name, including values added by the base class, returns -1.
			/// </summary>
			public override int GetValueID(string name)
			{
				if (name != null)
				{
					if (name == "IntegrationTime")
					{
						return (int)global::LanvaVan.Renteria.FI20.ValueId.FI20_GetSet_IntegratorControl;
					}
					if (name == "ResetDelayTime")
					{
						return (int)global::LanvaVan.Renteria.FI20.ValueId.FI20_GetSet_ResetDelay;
					}
					if (name == "Discharge")
					{
						return (int)global::LanvaVan.Renteria.FI20.ValueId.FI20_GetSet_Discharge;
					}
					if (name == "Drift")
					{
						return (int)global::LanvaVan.Renteria.FI20.ValueId.FI20_GetSet_IntegratorDrift;
					}
					if (name == "IntegratorReset")
					{
						return (int)global::LanvaVan.Renteria.FI20.ValueId.FI20_Set_IntegratorReset;
					}
				}
				return -1;
			}

			public override global::System.Collections.Generic.List<string> GetSupportValueNames()
			{
				return global::LanvaVan.Renteria.HI20.I20GetSetValueDescriptor.ValueNames.GetSupportValueNames();
			}
		}

		/// <summary>
		/// Backing store for ADChannel, kept even while disconnected so OnInitialize can push the
		/// last chosen channel to the device.
		/// </summary>
		private ushort _adchannel;


		public override global::LanvaVan.Renteria.RenteriaModule RenteriaModule
		{
			get
			{
				return global::LanvaVan.Renteria.RenteriaModule.I20;
			}
		}

		public global::LanvaVan.Renteria.I20 I20
		{
			get
			{
				return base.EObjectBase as global::LanvaVan.Renteria.I20;
			}
		}

		/// <summary>
		/// Each access wraps the module properties in a fresh mapper, so nothing is cached here;
		/// the setter rounds to two decimals, e.g. 1.23456 is stored as 1.23.
		/// </summary>
		public double CalibrationFactor
		{
			get
			{
				LanvaVan.Renteria.AutolabHardware.I20PropertyMapper i20PropertyMapper = new LanvaVan.Renteria.AutolabHardware.I20PropertyMapper(base.GetRenteriaModuleProperties());
				return i20PropertyMapper.CalibrationFactor;
			}
			set
			{
				LanvaVan.Renteria.AutolabHardware.I20PropertyMapper i20PropertyMapper = new LanvaVan.Renteria.AutolabHardware.I20PropertyMapper(base.GetRenteriaModuleProperties());
				i20PropertyMapper.CalibrationFactor = global::System.Math.Round(value, 2);
			}
		}

		public ushort ADChannel
		{
			get
			{
				return this._adchannel;
			}
			// The value is always stored locally but reaches the device only when connected;
			// otherwise it waits for OnInitialize.
			set
			{
				this._adchannel = value;
				if (base.IsConnected)
				{
					this.I20.ADChannel = value;
				}
			}
		}

		/// <summary>
		/// Unlike ADChannel this has no local copy: reading while disconnected gives 0 and writing
		/// while disconnected is dropped. The ushort cast wraps out-of-range input in an unchecked
		/// context, e.g. 70000 becomes 4464 and -1 becomes 65535.
		/// </summary>
		public int ResetDelayTime
		{
			get
			{
				if (base.IsConnected)
				{
					return (int)this.I20.ResetDelayTime;
				}
				return 0;
			}
			set
			{
				if (base.IsConnected)
				{
					this.I20.ResetDelayTime = (ushort)value;
				}
			}
		}


		public HI20(int index) : base(index)
		{
		}

		/// <summary>
		/// Parameterless construction uses module index 0.
		/// </summary>
		public HI20() : this(0)
		{
		}

		/// <summary>
		/// The I20 property casts EObjectBase to this type, so the object created here has to be an
		/// I20 for that property to be non-null.
		/// </summary>
		protected override global::LanvaVan.Renteria.EObjectBase CreateEmbeddedObject(global::LanvaVan.Renteria.Apk.FunctionCallLayer fcl)
		{
			return new global::LanvaVan.Renteria.I20(fcl);
		}

		protected override global::LanvaVan.Renteria.ModuleRole GetModuleRole()
		{
			return global::LanvaVan.Renteria.ModuleRole.Integrator;
		}

		/// <summary>
		/// Turns discharge on, sets a one-second integration time, then reapplies the cached AD
		/// channel so a channel chosen while disconnected reaches the device.
		/// </summary>
		protected override void OnInitialize()
		{
			this.I20.Discharge = true;
			this.I20.IntegrationTime = global::LanvaVan.Renteria.I20.IntegrationTimeDef.I1s;
			this.I20.ADChannel = this.ADChannel;
		}

		/// <summary>
		/// Returns a new descriptor on every call; none is shared between callers.
		/// </summary>
		public global::LanvaVan.Renteria.GetSetValueDescriptor GetGetSetValueDescriptor()
		{
			return new global::LanvaVan.Renteria.HI20.I20GetSetValueDescriptor(this);
		}
	}
}
namespace LanvaVan.Renteria
{
	/// <summary>
	/// ConvertTo uses Enum.ToObject, so any word value, even one with no named IntegrationTimeDef
	/// member, converts without error; ConvertFrom casts the enum straight to ushort.
	/// </summary>
	[global::System.Serializable]
	public class GetSetValueIntegratorTime : global::LanvaVan.Renteria.GetSetValue<global::LanvaVan.Renteria.I20.IntegrationTimeDef>
	{
		public GetSetValueIntegratorTime(global::LanvaVan.Renteria.HI20 hI20, int valueId, string name) : base(hI20, valueId, name)
		{
		}

		protected override global::LanvaVan.Renteria.I20.IntegrationTimeDef ConvertTo(global::LanvaVan.Renteria.EmbValue e)
		{
			return (global::LanvaVan.Renteria.I20.IntegrationTimeDef)global::System.Enum.ToObject(typeof(global::LanvaVan.Renteria.I20.IntegrationTimeDef), e.WordValue);
		}

		protected override global::LanvaVan.Renteria.EmbValue ConvertFrom(global::LanvaVan.Renteria.I20.IntegrationTimeDef value)
		{
			return new global::LanvaVan.Renteria.EmbValue((ushort)value);
		}
	}
}
namespace LanvaVan.Renteria
{
	/// <summary>
	/// Value(double) returns its input unchanged, and Values(IList) returns a new list holding the
	/// same items, so the caller's list is never shared.
	/// </summary>
	public class IntegratorCalculator : global::LanvaVan.Maths.Functions.IFunction<double, double>, global::LanvaVan.Maths.Functions.IFunction
	{
		public double Value(double x)
		{
			return x;
		}

		public global::System.Collections.Generic.List<double> Values(global::System.Collections.Generic.IList<double> xList)
		{
			return new global::System.Collections.Generic.List<double>(xList);
		}

		public global::System.Collections.Generic.List<double> Values(params double[] xParams)
		{
			throw new global::System.Exception("The method or operation is not implemented.");
		}

		public global::System.Collections.Generic.List<double> Coefficients
		{
			get
			{
				throw new global::System.Exception("The method or operation is not implemented.");
			}
			set
			{
				throw new global::System.Exception("The method or operation is not implemented.");
			}
		}

		public double Value(params double[] x)
		{
			throw new global::System.Exception("The method or operation is not implemented.");
		}

		public double Value(global::System.Collections.Generic.IList<double> x)
		{
			throw new global::System.Exception("The method or operation is not implemented.");
		}

		public string ToString(string format)
		{
			throw new global::System.Exception("The method or operation is not implemented.");
		}

		public double Reverse(double x)
		{
			throw new global::System.Exception("The method or operation is not implemented.");
		}
	}
}
namespace LanvaVan.Renteria
{
	/// <summary>
	/// Option that holds only the integrator reset command.
	/// </summary>
	[global::System.Serializable]
	public class HOptionIntegratorReset : global::LanvaVan.Renteria.Options.HOptionGetSetValues
	{
		private HOptionIntegratorReset()
		{
		}

		/// <summary>
		/// Builds a temporary descriptor and looks up the reset value by name. The option gets the
		/// value and its Name only when the lookup finds it; otherwise it stays empty.
		/// </summary>
		public HOptionIntegratorReset(global::LanvaVan.Renteria.HI20 hi20)
		{
			global::LanvaVan.Renteria.GetSetValue getSetValue = new global::LanvaVan.Renteria.HI20.I20GetSetValueDescriptor(hi20).GetSetValues()["IntegratorReset"];
			if (getSetValue != null)
			{
				this.GetSetValues.Add(getSetValue);
				this.Name = "IntegratorReset";
			}
		}

		/// <summary>
		/// Fixed display text, independent of the option's contents.
		/// </summary>
		public override string ToString()
		{
			return "Integrator support (do not remove or alter)";
		}
	}
}
namespace LanvaVan.Renteria
{
	/// <summary>
	/// Raw setpoints are signed 16-bit counts at 3276.8 counts per real unit, e.g. raw 16384 is 5.0
	/// and real 2.5 is raw 8192.
	/// </summary>
	[global::System.Serializable]
	public class FraSetpointConvert : global::LanvaVan.Renteria.RawDataConvertBase
	{
		public int MaxRawValue
		{
			get
			{
				return 32767;
			}
		}

		public int MinRawValue
		{
			get
			{
				return -32768;
			}
		}

		public double MaxRealValue
		{
			get
			{
				return this.ToRealValue(global::System.Convert.ToDouble(this.MaxRawValue));
			}
		}

		public double MinRealValue
		{
			get
			{
				return this.ToRealValue(global::System.Convert.ToDouble(this.MinRawValue));
			}
		}

		public override object MinimumRawData
		{
			get
			{
				return -32768;
			}
		}

		public override object MaximumRawData
		{
			get
			{
				return 32767;
			}
		}

		/// <summary>
		/// Plain division with no range check, so any int converts, including values outside
		/// MinRawValue..MaxRawValue.
		/// </summary>
		public static double ToRealValueStatic(int rawValue)
		{
			return (double)rawValue / 3276.8;
		}

		public double ToRealValue(int rawValue)
		{
			return global::LanvaVan.Renteria.FraSetpointConvert.ToRealValueStatic(rawValue);
		}

		/// <summary>
		/// Math.Round rounds halves to even before the int cast, and the result is not clamped,
		/// e.g. 12.0 gives 39322, above MaxRawValue.
		/// </summary>
		public static int ToRawValueStatic(double realValue)
		{
			return (int)global::System.Math.Round(realValue * 3276.8);
		}

		public int ToRawValue(double realValue)
		{
			return global::LanvaVan.Renteria.FraSetpointConvert.ToRawValueStatic(realValue);
		}

		public object ToRawValue(object realValue)
		{
			return global::LanvaVan.Renteria.FraSetpointConvert.ToRawValueStatic(global::System.Convert.ToDouble(realValue));
		}

		/// <summary>
		/// Only the first argument is used; an empty array throws IndexOutOfRangeException.
		/// </summary>
		public object ToRawValue(params object[] rawSampleArgs)
		{
			return global::LanvaVan.Renteria.FraSetpointConvert.ToRawValueStatic(global::System.Convert.ToDouble(rawSampleArgs[0]));
		}

		/// <summary>
		/// These two object overloads delegate to Dac164Convert.SetpointToRealValue instead of
		/// using this class's 3276.8 scale.
		/// </summary>
		public double ToRealValue(object rawSample)
		{
			return global::LanvaVan.Renteria.Dac164Convert.SetpointToRealValue(global::System.Convert.ToInt32(rawSample));
		}

		public double ToRealValue(params object[] rawSampleArgs)
		{
			return global::LanvaVan.Renteria.Dac164Convert.SetpointToRealValue(global::System.Convert.ToInt32(rawSampleArgs[0]));
		}

		/// <summary>
		/// The base-class conversion pair repeats the 3276.8 scaling on objects; RealToRawDataValue
		/// returns a boxed int, which Setpoint.Value unboxes with an (int) cast.
		/// </summary>
		public override double RawDataToRealValue(object rawData)
		{
			return global::System.Convert.ToDouble(rawData) / 3276.8;
		}

		public override object RealToRawDataValue(object realValue)
		{
			return (int)global::System.Math.Round(global::System.Convert.ToDouble(realValue) * 3276.8);
		}
	}
}
namespace LanvaVan.Renteria
{
	/// <summary>
	/// Holds a real value that is always derived from a raw count through the corresponding
	/// setpoint's converter. SetpointContribution is that value times Multiplier, and
	/// MinValue/MaxValue bound the real value.
	/// </summary>
	[global::System.Serializable]
	public class Setpoint
	{
		private global::LanvaVan.Renteria.HEISetpoint _correspondingSetpoint;

		private double _value;

		private double _multiplier;

		private double _minValue;

		private double _maxValue;

		private double _smallestStep;

		private double _futureSetpointContribution;


		public global::LanvaVan.Renteria.HEISetpoint CorrespondingSetpoint
		{
			get
			{
				return this._correspondingSetpoint;
			}
			private set
			{
				this._correspondingSetpoint = value;
			}
		}

		/// <summary>
		/// The setter goes real to raw to real, so the value read back is snapped to converter
		/// resolution, e.g. with FraSetpointConvert 1.00001 becomes raw 3277, then about 1.000061.
		/// Requires CorrespondingSetpoint to be set.
		/// </summary>
		public virtual double Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this.SetRawDataValue((int)this.CorrespondingSetpoint.SetpointConvertor.RealToRawDataValue(value));
			}
		}

		/// <summary>
		/// The setter divides by Multiplier, e.g. multiplier 0.5 and contribution 1.0 give Value
		/// 2.0, which is then snapped as above.
		/// </summary>
		public double SetpointContribution
		{
			get
			{
				return this.Value * this.Multiplier;
			}
			set
			{
				this.Value = value / this.Multiplier;
			}
		}

		public double Multiplier
		{
			get
			{
				return this._multiplier;
			}
			set
			{
				this._multiplier = value;
			}
		}

		public double MinValue
		{
			get
			{
				return this._minValue;
			}
			set
			{
				this._minValue = value;
			}
		}

		public double MaxValue
		{
			get
			{
				return this._maxValue;
			}
			set
			{
				this._maxValue = value;
			}
		}

		public double SmallestStep
		{
			get
			{
				return this._smallestStep;
			}
			set
			{
				this._smallestStep = value;
			}
		}

		internal virtual double FutureSetpointContribution
		{
			get
			{
				return this._futureSetpointContribution;
			}
			set
			{
				this._futureSetpointContribution = value;
			}
		}

		/// <summary>
		/// Span of the real range expressed as a contribution, e.g. min -10, max 10 and multiplier
		/// 0.1 give 2.0.
		/// </summary>
		public double MaxVoltageRange
		{
			get
			{
				return this.RealValueToContribution(this.MaxValue - this.MinValue);
			}
		}

		/// <summary>
		/// Multiplier is 1 over DividefactorForResulting, e.g. a factor of 4 gives 0.25.
		/// SmallestStep is the real size of one raw count, about 0.000305 for FraSetpointConvert.
		/// CorrespondingSetpoint is assigned before Value, because the Value setter needs its
		/// converter.
		/// </summary>
		public Setpoint(global::LanvaVan.Renteria.HEISetpoint sp, bool syncWithEmbedded) : this(1.0 / (double)sp.DividefactorForResulting)
		{
			this.CorrespondingSetpoint = sp;
			this.MinValue = sp.Min_ActualSetpointValue;
			this.MaxValue = sp.Max_ActualSetpointValue;
			this.SmallestStep = global::System.Math.Abs(sp.SetpointConvertor.RawDataToRealValue(1) - sp.SetpointConvertor.RawDataToRealValue(0));
			double startValue = sp.Simulated_ActualSetPoint;
			double futureSetpointContribution = 0.0;
			// Reads the live setpoint and future value only when syncing is requested and the
			// device is connected; otherwise it starts from the simulated setpoint with a zero
			// future contribution.
			if (syncWithEmbedded && sp.IsConnected)
			{
				startValue = sp.SetPoint_Actual;
				futureSetpointContribution = sp.FutureValue;
			}
			// Writes the start value back to the simulated setpoint, then stores it here snapped
			// to raw resolution.
			this.Value = (sp.Simulated_ActualSetPoint = startValue);
			this.FutureSetpointContribution = futureSetpointContribution;
		}

		protected Setpoint(double multiplier)
		{
			this.Multiplier = multiplier;
		}

		/// <summary>
		/// Lets callers set the value from raw counts directly, skipping the real-to-raw rounding.
		/// </summary>
		internal void SetRawDataValue(int rawData)
		{
			this._value = this.CorrespondingSetpoint.SetpointConvertor.RawDataToRealValue(rawData);
		}

		public bool CanSetSetpointContribution(double value)
		{
			return this.CanSetRealValue(this.ContributionToRealValue(value));
		}

		private double RealValueToContribution(double realValue)
		{
			return realValue * this.Multiplier;
		}

		private double ContributionToRealValue(double setpointContribution)
		{
			return setpointContribution / this.Multiplier;
		}

		/// <summary>
		/// Both bounds are inclusive.
		/// </summary>
		private bool CanSetRealValue(double value)
		{
			return value >= this.MinValue && value <= this.MaxValue;
		}

		/// <summary>
		/// Converts to a real value, clamps it to MinValue..MaxValue, then converts back without
		/// snapping to SmallestStep, e.g. multiplier 0.5, range -10..10 and request 7 give real 14,
		/// clamped to 10, contribution 5.
		/// </summary>
		internal double CalculatedClosestSetpointContribution(double value)
		{
			double realValue = this.ContributionToRealValue(value);
			double closestValue = this.CalculatedClosestValue(realValue);
			return this.RealValueToContribution(closestValue);
		}

		private double CalculatedClosestValue(double value)
		{
			double result;
			if (value > this.MaxValue)
			{
				result = this.MaxValue;
			}
			else if (value < this.MinValue)
			{
				result = this.MinValue;
			}
			else
			{
				result = value;
			}
			return result;
		}

		internal double CalculateClosestSetpointContributionDifference(double reqdSetpointContribution)
		{
			double closestContribution = this.CalculatedClosestSetpointContribution(reqdSetpointContribution);
			return global::System.Math.Abs(reqdSetpointContribution - closestContribution);
		}

		/// <summary>
		/// A zero request is reported as 0% so the division below never divides by zero; for
		/// example, request 7 with closest 5 gives a difference of 2, which is about 28.57%.
		/// </summary>
		internal double CalculateClosestSetpointContributionDifferenceInPercentage(double reqdSetpointContribution)
		{
			double result;
			if (reqdSetpointContribution.Equals(0.0))
			{
				result = 0.0;
			}
			else
			{
				double difference = this.CalculateClosestSetpointContributionDifference(reqdSetpointContribution);
				result = 100.0 * difference / global::System.Math.Abs(reqdSetpointContribution);
			}
			return result;
		}

		/// <summary>
		/// True when the clamping error is within the allowed percentage, e.g. 28.57% against an
		/// allowed 30 returns true.
		/// </summary>
		internal bool CanFix(double reqdSetpointContribution, double allowedPercentageDifference)
		{
			return this.CalculateClosestSetpointContributionDifferenceInPercentage(reqdSetpointContribution) <= allowedPercentageDifference;
		}
	}
}
