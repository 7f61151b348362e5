/*
 * Provides typed named values that are exchanged with an embedded object. Each subclass supplies
 * ConvertTo and ConvertFrom between T and EmbValue, and ValueT routes every typed read and write
 * of the base class's EmbValue through that pair. The untyped Value property boxes ValueT on read.
 * On write it passes an EmbValue through unchanged and casts anything else to T. Subclasses cover
 * doubles, ints, on/off, enumerations stored as integers, and raw EmbValues.
 */
using System;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// A named value of type T: ValueT converts to and from the <see cref="EmbValue"/> the
	/// embedded object reads and writes.
	/// </summary>
	[Serializable]
	public abstract class GetSetValue<T> : GetSetValue
	{
		protected GetSetValue(HObjectBase target, int valueId, string name)
			: base(target, valueId, name)
		{
		}

		protected GetSetValue(HObjectBase target, int valueId, string name, EnumReadWriteMode mode)
			: base(target, valueId, name, mode)
		{
		}

		protected abstract T ConvertTo(EmbValue e);

		protected abstract EmbValue ConvertFrom(T value);

		public T ValueT
		{
			get { return ConvertTo(EmbValue); }
			set { EmbValue = ConvertFrom(value); }
		}

		/// <summary>
		/// The value as T (boxed); setting accepts a T or an EmbValue.
		/// </summary>
		public override object Value
		{
			get { return ValueT; }
			set
			{
				// The EmbValue check comes before the cast, so a raw value is stored without
				// conversion. Any other object must be a boxed T exactly: a boxed int 5 given to a
				// double value makes the unboxing cast throw InvalidCastException.
				if (value is EmbValue)
					EmbValue = (EmbValue)value;
				else
					ValueT = (T)value;
			}
		}

		public override string ToString()
		{
			// Each call converts the current EmbValue again, so a double value named Gain holding
			// 2.5 prints "Gain=2.5".
			return string.Format("{0}={1}", Name, ValueT);
		}
	}

	[Serializable]
	public class GetSetValueDouble : GetSetValue<double>
	{
		public GetSetValueDouble(HObjectBase target, int valueId, string name, double value)
			: base(target, valueId, name)
		{
			ValueT = value;
		}

		/// <summary>
		/// Unlike the Int32 constructors, this one stores no initial value and leaves EmbValue as
		/// the base constructor set it.
		/// </summary>
		public GetSetValueDouble(HObjectBase target, int valueId, string name)
			: base(target, valueId, name)
		{
		}

		protected override double ConvertTo(EmbValue e)
		{
			return e.dblVal;
		}

		protected override EmbValue ConvertFrom(double value)
		{
			return new EmbValue(value);
		}
	}

	[Serializable]
	public class GetSetValueInt32 : GetSetValue<int>
	{
		public GetSetValueInt32(HObjectBase target, int valueId, string name)
			: base(target, valueId, name)
		{
			// Zero is written through ValueT, so the stored EmbValue is the one ConvertFrom builds
			// for an int.
			ValueT = 0;
		}

		public GetSetValueInt32(HObjectBase target, int valueId, string name, int value)
			: base(target, valueId, name)
		{
			ValueT = value;
		}

		public GetSetValueInt32(HObjectBase target, int valueId, string name, int value, EnumReadWriteMode mode)
			: base(target, valueId, name, mode)
		{
			ValueT = value;
		}

		protected override int ConvertTo(EmbValue e)
		{
			return e.intVal;
		}

		protected override EmbValue ConvertFrom(int value)
		{
			return new EmbValue(value);
		}
	}

	/// <summary>
	/// On/off written as 1/0; any nonzero value reads back as On.
	/// </summary>
	[Serializable]
	public class GetSetValueOnOff : GetSetValue<OnOff>
	{
		public GetSetValueOnOff(HObjectBase target, int valueId, string name, OnOff value)
			: base(target, valueId, name)
		{
			ValueT = value;
		}

		public GetSetValueOnOff(HObjectBase target, int valueId, string name, EnumReadWriteMode mode)
			: base(target, valueId, name, mode)
		{
			ValueT = OnOff.Off;
		}

		/// <summary>
		/// Setting also accepts a bool (true: On), as the monitors of the EI's bool properties give.
		/// </summary>
		public override object Value
		{
			get { return base.Value; }
			// Only a bool is translated here, with true becoming On and false becoming Off. An
			// OnOff or EmbValue goes on unchanged to the base setter.
			set { base.Value = value is bool on ? (on ? OnOff.On : OnOff.Off) : value; }
		}

		protected override OnOff ConvertTo(EmbValue e)
		{
			// Any nonzero integer reads as On. Reading 5 and writing the result back therefore
			// stores 1, since ConvertFrom writes only 0 or 1.
			return e.intVal == 0 ? OnOff.Off : OnOff.On;
		}

		protected override EmbValue ConvertFrom(OnOff value)
		{
			return new EmbValue(value == OnOff.Off ? 0 : 1);
		}
	}

	/// <summary>
	/// Enumerations are exchanged with the embedded object as their integer value.
	/// </summary>
	[Serializable]
	public abstract class GetSetValueEnum<T> : GetSetValue<T> where T : struct, Enum
	{
		protected GetSetValueEnum(HObjectBase target, int valueId, string name, T value)
			: base(target, valueId, name)
		{
			ValueT = value;
		}

		protected override T ConvertTo(EmbValue e)
		{
			// Enum.ToObject does not check for a named member, so an integer with no matching
			// member yields an enum holding that number.
			return (T)Enum.ToObject(typeof(T), e.intVal);
		}

		protected override EmbValue ConvertFrom(T value)
		{
			// Convert.ToInt32 goes through the enum's IConvertible, so an enum whose underlying
			// value lies outside the int range throws OverflowException.
			return new EmbValue(Convert.ToInt32(value));
		}
	}

	[Serializable]
	public class GetSetValueCurrentRange : GetSetValueEnum<CurrentRange>
	{
		public GetSetValueCurrentRange(HObjectBase target, int valueId, string name, CurrentRange value)
			: base(target, valueId, name, value)
		{
		}
	}

	[Serializable]
	public class GetSetValueMode : GetSetValueEnum<Mode>
	{
		public GetSetValueMode(HObjectBase target, int valueId, string name, Mode value)
			: base(target, valueId, name, value)
		{
		}
	}

	[Serializable]
	public class GetSetValueBandwidth : GetSetValueEnum<Bandwidth>
	{
		public GetSetValueBandwidth(HObjectBase target, int valueId, string name, Bandwidth value)
			: base(target, valueId, name, value)
		{
		}
	}

	[Serializable]
	public class GetSetValueOperationMode : GetSetValueEnum<OperationMode>
	{
		public GetSetValueOperationMode(HObjectBase target, int valueId, string name, OperationMode value)
			: base(target, valueId, name, value)
		{
		}
	}

	[Serializable]
	public class GetSetValueFI20Mode : GetSetValueEnum<FI20Mode>
	{
		public GetSetValueFI20Mode(HObjectBase target, int valueId, string name, FI20Mode value)
			: base(target, valueId, name, value)
		{
		}
	}

	/// <summary>
	/// The raw 8 bytes of the value, unconverted.
	/// </summary>
	[Serializable]
	public class GetSetValueEmbValue : GetSetValue<EmbValue>
	{
		public GetSetValueEmbValue(HObjectBase target, int valueId, string name)
			: base(target, valueId, name)
		{
			// A raw value starts as the EmbValue built from integer 0.
			ValueT = new EmbValue(0);
		}

		protected override EmbValue ConvertTo(EmbValue e)
		{
			// Both conversions return their argument, so ValueT and EmbValue hold the same value.
			return e;
		}

		protected override EmbValue ConvertFrom(EmbValue value)
		{
			return value;
		}
	}
}
