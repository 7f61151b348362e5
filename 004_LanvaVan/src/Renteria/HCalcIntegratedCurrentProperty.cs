using System;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// The integrated current of an integrator module: the embedded controller calculates it
	/// (CalcType.EC_ICAL_PROP_CURRENT) from the integrator's raw signal, the integrator's calculated
	/// property and the integrator module itself. The raw integrator property keeps it in its own
	/// slot (<see cref="HRawPropertyIntegrator.CalcICProperty"/>).
	/// </summary>
	[Serializable]
	public class HCalcIntegratedCurrentProperty : HCalcEmbeddedProperty
	{
		private HCalcProperty _calcProperty;

		private HCalcIntegratedCurrentProperty()
		{
		}

		public HCalcIntegratedCurrentProperty(HEIObjectBase integrator, HCalcProperty calcProperty, HRawProperty rawProperty)
			: base(integrator, rawProperty, 1.0f, 0.0f, 0, "IntegratedCurrent", "C")
		{
			_calcProperty = calcProperty;
		}

		protected HCalcIntegratedCurrentProperty(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public override int CreateTheEmbObject(FunctionCallLayer fcl)
		{
			CreateSubComponents(fcl);
			EObjectBase = CreateEmbeddedObject(fcl);
			return 1;
		}

		/// <summary>
		/// Connects the integrator's calculated property and the integrator module; the base
		/// connects the raw property.
		/// </summary>
		protected override void CreateSubComponents(FunctionCallLayer fcl)
		{
			if (HRawProperty == null || _calcProperty == null || PropertyProvider == null)
				throw new ApkException(string.Format("{0}: integrator, its calculated or its raw property missing", this));
			HRawProperty.CreateOrAddRefEmbObject(fcl);
			_calcProperty.CreateOrAddRefEmbObject(fcl);
			PropertyProvider.CreateOrAddRefEmbObject(fcl);
			base.CreateSubComponents(fcl);
		}

		protected override void ReleaseSubComponents()
		{
			if (_calcProperty != null && _calcProperty.IsConnected)
				_calcProperty.ReleaseConnection();
			if (PropertyProvider != null && PropertyProvider.IsConnected)
				PropertyProvider.ReleaseConnection();
			base.ReleaseSubComponents();
		}

		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return EObjectFactory.CreateECalcIntegratedCurrentProperty(
				HRawProperty.ERawProperty,
				Multiplier,
				false,
				_calcProperty.ECalcProperty,
				PropertyProvider.EObjectBase,
				fcl);
		}
	}
}
