/*
 * Host-side counterpart of one external property. It keeps the scaling, limits, channel, type and
 * target GetSetValue given to its constructor, creates an EExternalProperty as its embedded
 * object, and pushes those settings down in SyncHostToEmbedded. CreateSubComponents creates or
 * add-refs the target GetSetValue before writing its handle, and ReleaseSubComponents releases
 * that target before the base release runs. Value reads and writes the embedded object only while
 * connected, caching the last value in a monitor that raises ValueChanged; the nested descriptor
 * exposes the same value under the name "Value". The file also declares HExternal_ADC3_DAC3, an
 * HExternal that reports the External_ADC3_DAC3 module.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils;
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths.Functions;
using System.Linq;


namespace LanvaVan.Renteria.External
{
    [Serializable]
	public class HExternalProperty : HEIObjectBase, IGetSetValueDescriptor
	{
		/// <summary>
		/// Not serialized, and field initializers do not run during formatter deserialization, so
		/// InitValueAfterLoad must recreate the monitor; otherwise Value and ValueChanged would hit
		/// a null field.
		/// </summary>
		[NonSerialized]
		private HEI.Monitor<double> _value = new HEI.Monitor<double>(0);

		[System.Runtime.Serialization.OnDeserialized]
		private void InitValueAfterLoad(System.Runtime.Serialization.StreamingContext context)
		{
			_value = new HEI.Monitor<double>(0);
		}

		/// <summary>
		/// Publishes exactly one value, "Value", mapped to ExternalProperty_GetSet_Value;
		/// GetValueID returns -1 for any other name.
		/// </summary>
		public class ExternalPropertyGetSetValueDescriptor : GetSetValueDescriptor
		{
			public class ValueNames
			{
				public const string Value = "Value";

				internal static List<string> GetSupportValueNames()
				{
					return new List<string> { Value };
				}
			}

			public ExternalPropertyGetSetValueDescriptor(HExternalProperty externalProperty)
				: base(externalProperty)
			{
			}

			private HExternalProperty HExternalProperty
			{
				get { return Target as HExternalProperty; }
			}

			public override GetSetValues GetSetValues()
			{
				// The base list is filled first and this value is appended after it.
				GetSetValues values = base.GetSetValues();
				values.Add(new GetSetValueDouble(HExternalProperty, (int)EExternalProperty.ValueId.ExternalProperty_GetSet_Value, ValueNames.Value));
				return values;
			}

			public override int GetValueID(string name)
			{
				if (name == ValueNames.Value)
					return (int)EExternalProperty.ValueId.ExternalProperty_GetSet_Value;

				return -1;
			}

			public override List<string> GetSupportValueNames()
			{
				return ValueNames.GetSupportValueNames();
			}
		}

		public HExternalProperty()
		{		
		}

		/// <summary>
		/// Only the host copies are set here; nothing reaches the embedded object until
		/// SyncHostToEmbedded runs.
		/// </summary>
		public HExternalProperty(
			string role, 
			HExternal parent,
			String name,
			String unit,
			Double multiplier,
			Double offset,
			GetSetValue gsv,
			int channel,
			bool useLimits = false,
			double upperLimit = 0,
			double lowerLimit = 0,
			int ptype = 0)
		{
			ItemRole = role;
			Parent = parent;

			Name = name;
			Unit = unit;

			Multiplier = multiplier;
			Offset = offset;
			UseLimits = useLimits;
			UpperLimit = upperLimit;
			LowerLimit = lowerLimit;
			GetSetValue = gsv;
			Channel = channel;
			PropertyType = ptype;
		}

		/// <summary>
		/// These are assigned only by the full constructor, so the sub-component and sync methods
		/// that read them need an instance built that way.
		/// </summary>
		private string ItemRole { get; }
		
        public String Name { get; }

        public String Unit { get; private set; }

		System.Double Multiplier { get; }
		System.Double Offset { get; }

		Boolean UseLimits { get; }
		Double UpperLimit { get; }
		Double LowerLimit { get; }

		GetSetValue GetSetValue { get; }

		public int Channel { get; }

		int PropertyType { get; }

		public HExternal Parent { get; set; }

		public EExternalProperty EExternalProperty
		{
			get { return EObjectBase as EExternalProperty; }
		}
		
		/// <summary>
		/// Offset plus ten times the magnitude of Multiplier, capped by UpperLimit when UseLimits
		/// is on; e.g. Offset 1, Multiplier -0.5 gives 6, or min(6, 4) = 4 with UpperLimit 4.
		/// </summary>
		public Double Maximum
		{
			get { return Math.Min(Offset + Math.Abs(Multiplier) * 10, UseLimits ? UpperLimit : double.MaxValue); }
		}

		/// <summary>
		/// Mirror of Maximum: Offset 1 with Multiplier -0.5 gives 1 - 5 = -4, raised to LowerLimit
		/// when UseLimits is on and LowerLimit is higher.
		/// </summary>
		public Double Minimum
		{
			get { return Math.Max(Offset + Math.Abs(Multiplier) * (-10), UseLimits ? LowerLimit : double.MinValue); }
		}

		public Double Value
		{
			get
			{
				// When disconnected, the cached value is returned; when connected, the embedded
				// value is fetched, stored in the monitor, and the result of SetValue is returned.
				if (!IsConnected) return _value.Value;
				return _value.SetValue(EExternalProperty.Value);
			}
			set
			{
				// Writes while disconnected are dropped without touching the cache. The comparison
				// reads Value, so every connected set first does one embedded read.
				if (!IsConnected) return;
				if (Value != value)
				{
					EExternalProperty.Value = value;
					_value.SetValue(value);
				}
			}
		}

		public event ValueChangeEventHandler<double> ValueChanged
		{
			add { _value.ValueChanged += value; }
			remove { _value.ValueChanged -= value; }
		}
		
		protected override string GetRoleUri()
		{
			return ItemRole;
		}

		public override string GetDisplayName()
		{
			return Name;
		}


		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return new EExternalProperty(fcl);
		}

		protected override void CreateSubComponents(FunctionCallLayer fcl)
		{
			base.CreateSubComponents(fcl);

			// The handle written on the next line is read only after CreateOrAddRefEmbObject has
			// run.
			GetSetValue.CreateOrAddRefEmbObject( true, fcl);
			EExternalProperty.TargetGetSetValue = GetSetValue.Handle;
		}

		protected override void ReleaseSubComponents()
		{
			// This is the reverse of creation: the target connection is released before the base
			// releases this object's own components.
			GetSetValue.ReleaseConnection();
			base.ReleaseSubComponents();
		}

		public override void SyncHostToEmbedded()
		{
			// All host settings, the target handle included, are written before the base sync
			// runs.
			EExternalProperty.Multiplier = Multiplier;
			EExternalProperty.Offset = Offset;
			EExternalProperty.UseLimits = UseLimits;
			EExternalProperty.UpperLimit = UpperLimit;
			EExternalProperty.LowerLimit = LowerLimit;
			EExternalProperty.TargetGetSetValue = GetSetValue.Handle;
			EExternalProperty.TargetChannel = Channel;
			EExternalProperty.PropertyType = PropertyType;
			
			base.SyncHostToEmbedded();
		}


		public GetSetValueDescriptor GetGetSetValueDescriptor()
		{
			return new ExternalPropertyGetSetValueDescriptor(this);
		}


	}
}

namespace LanvaVan.Renteria.External
{
	[Serializable]
	public class HExternal_ADC3_DAC3 : HExternal
	{
		/// <summary>
		/// The parameterless constructor uses index 0.
		/// </summary>
		public HExternal_ADC3_DAC3()
			: this(0)
		{
		}

		public HExternal_ADC3_DAC3(int index)
			: base(index)
		{
		}

		public override RenteriaModule RenteriaModule
		{
			get
			{
				return RenteriaModule.External_ADC3_DAC3;
			}
		}
	}

}
