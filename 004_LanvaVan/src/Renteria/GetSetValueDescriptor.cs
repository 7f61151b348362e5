using System;
using System.Collections.Generic;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Describes the named values (<see cref="GetSetValue"/>) a target object supports: which names
	/// it knows, their embedded value ids, the order in which they are applied and how long they
	/// take. Each target type derives its own descriptor and adds its values.
	/// </summary>
	public class GetSetValueDescriptor
	{
		private readonly HObjectBase _target;

		public GetSetValueDescriptor(HObjectBase target)
		{
			_target = target;
		}

		/// <summary>
		/// The object the values of this descriptor are read from and written to.
		/// </summary>
		public HObjectBase Target
		{
			get { return _target; }
		}

		/// <summary>
		/// A new list of all values the target supports, each with its default value; derived
		/// descriptors add theirs to the base list.
		/// </summary>
		public virtual GetSetValues GetSetValues()
		{
			return new GetSetValues();
		}

		/// <summary>
		/// The embedded value id of the value with this name, -1 for an unknown name.
		/// </summary>
		public virtual int GetValueID(string name)
		{
			return -1;
		}

		/// <summary>
		/// The names of the values this descriptor supports.
		/// </summary>
		public virtual List<string> GetSupportValueNames()
		{
			return new List<string>();
		}

		/// <summary>
		/// A new value with this name, null when the target does not support it.
		/// </summary>
		public virtual GetSetValue CreateGetSetValue(string name)
		{
			return GetSetValues()[name];
		}

		/// <summary>
		/// A new value with this name on the target, typed; null when the target does not support it.
		/// </summary>
		public static GetSetValue<T> CreateGetSetValue<T>(IGetSetValueDescriptor target, string name)
		{
			return target.GetGetSetValueDescriptor().CreateGetSetValue(name) as GetSetValue<T>;
		}

		public bool SupportsValue(string name)
		{
			return GetSupportValueNames().Contains(name);
		}

		/// <summary>
		/// True when the value belongs to this descriptor's target and its name is supported.
		/// </summary>
		public virtual bool SupportsValue(GetSetValue gsv)
		{
			if (gsv == null || !Equals(gsv.Target, _target))
				return false;
			return SupportsValue(gsv.Name);
		}

		/// <summary>
		/// Reads the actual setting of every readable value from the connected target into the
		/// value; values of a target that is not connected keep what they hold.
		/// </summary>
		public virtual void SyncValuesWithActualCurrentSettings(GetSetValues gsValues)
		{
			if (_target == null || !_target.IsConnected)
				return;
			foreach (GetSetValue gsv in gsValues)
			{
				if (gsv.ReadWriteMode != GetSetValue.EnumReadWriteMode.Write && SupportsValue(gsv))
					gsv.EmbValue = gsv.Execute_GetValue();
			}
		}

		/// <summary>
		/// Values are applied in increasing ranking; 0 unless a descriptor needs a value earlier or
		/// later than the others.
		/// </summary>
		public virtual int GetExecutionRanking(GetSetValue gsv)
		{
			return 0;
		}

		/// <summary>
		/// Estimated time in seconds the value takes to apply beyond the call itself.
		/// </summary>
		public virtual double GetEstimatedDuration(GetSetValue gsv)
		{
			return 0.0;
		}
	}

	/// <summary>
	/// A list of named values; the indexer finds a value by its name.
	/// </summary>
	[Serializable]
	public class GetSetValues : List<GetSetValue>
	{
		public GetSetValues()
		{
		}

		public GetSetValues(IEnumerable<GetSetValue> values)
			: base(values)
		{
		}

		/// <summary>
		/// The first value with this name, null when there is none.
		/// </summary>
		public GetSetValue this[string name]
		{
			get { return Find(gsv => gsv.Name == name); }
		}

		/// <summary>
		/// The value with this name as a value of type T, null when there is none of that type.
		/// </summary>
		public GetSetValue<T> Find<T>(string name)
		{
			return this[name] as GetSetValue<T>;
		}

		public bool Contains(string name)
		{
			return Exists(gsv => gsv.Name == name);
		}
	}
}
