using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// A calculated property whose value the embedded controller calculates from other properties
	/// (charge, derivative, power, resistance, sum, ...) rather than from one raw property. Its
	/// source properties are connected before it and released with it; a buffer of it holds the
	/// calculated values only.
	/// </summary>
	[Serializable]
	public abstract class HCalcEmbeddedProperty : HCalcProperty
	{
		protected HCalcEmbeddedProperty()
			: base()
		{
		}

		protected HCalcEmbeddedProperty(HEIObjectBase propertyProvider, string name, string unit)
			: this(propertyProvider, null, 1.0f, 0.0f, 0, name, unit)
		{
		}

		protected HCalcEmbeddedProperty(HEIObjectBase propertyProvider, HRawProperty rawProperty, float multiplier, float offset, int function, string name, string unit)
			: base(propertyProvider, rawProperty, multiplier, offset, function, name, unit)
		{
		}

		protected HCalcEmbeddedProperty(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Connects every source property that is not the raw property (the base connects that
		/// one), so their embedded objects exist when this one is made from their handles.
		/// </summary>
		protected override void CreateSubComponents(FunctionCallLayer fcl)
		{
			foreach (HProperty source in SourceProperties)
			{
				if (source != null && !ReferenceEquals(source, HRawProperty))
					source.CreateOrAddRefEmbObject(fcl);
			}
			base.CreateSubComponents(fcl);
		}

		/// <summary>
		/// A buffer of it holds the values the controller calculated (floats): they are taken as
		/// they are, not calculated again from the sources.
		/// </summary>
		public override List<IList<double>> CalculateAllHostBuffers(List<IList> inputBufferValues)
		{
			List<IList<double>> values = new List<IList<double>>();
			foreach (IList entry in inputBufferValues)
			{
				List<double> doubles = new List<double>(entry.Count);
				foreach (object value in entry)
					doubles.Add(Convert.ToDouble(value));
				values.Add(doubles);
			}
			return values;
		}

		/// <summary>
		/// Releases what <see cref="CreateSubComponents"/> connected, then the raw property.
		/// </summary>
		protected override void ReleaseSubComponents()
		{
			foreach (HProperty source in SourceProperties)
			{
				if (source != null && !ReferenceEquals(source, HRawProperty) && source.IsConnected)
					source.ReleaseConnection();
			}
			base.ReleaseSubComponents();
		}
	}
}
