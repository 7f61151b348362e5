using System;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// The measured charge of an integrator module: the embedded controller calculates it
	/// (CalcType.EC_QMEAS_PROP_CURRENT) from the integrator's raw signal, the current of the
	/// electrochemical interface in use and that interface's current range. The instrument binds
	/// the current and the current range when it selects an interface.
	/// </summary>
	[Serializable]
	public class HCalcQMeasProperty : HCalcEmbeddedProperty
	{
		private HCalcProperty _hCalcCurrentProperty;
		private GetSetValue _hGetCurrentRange;

		private HCalcQMeasProperty()
		{
		}

		public HCalcQMeasProperty(HEIObjectBase integrator, HCalcProperty calcCurrentProperty, HRawProperty rawProperty, float multiplier, float offset, int function, string name, string unit)
			: base(integrator, rawProperty, multiplier, offset, function, name, unit)
		{
			_hCalcCurrentProperty = calcCurrentProperty;
		}

		protected HCalcQMeasProperty(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// The current of the electrochemical interface whose charge is measured.
		/// </summary>
		public HCalcProperty HCalcCurrentProperty
		{
			get { return _hCalcCurrentProperty; }
			set { _hCalcCurrentProperty = value; }
		}

		/// <summary>
		/// The current range value of that interface, read by the embedded calculation.
		/// </summary>
		public GetSetValue HGetCurrentRange
		{
			get { return _hGetCurrentRange; }
			set { _hGetCurrentRange = value; }
		}

		public override int CreateTheEmbObject(FunctionCallLayer fcl)
		{
			CreateSubComponents(fcl);
			EObjectBase = CreateEmbeddedObject(fcl);
			return 1;
		}

		protected override void CreateSubComponents(FunctionCallLayer fcl)
		{
			if (HRawProperty == null || _hCalcCurrentProperty == null || PropertyProvider == null)
				throw new ApkException(string.Format("{0}: integrator, current or raw property missing", this));
			HRawProperty.CreateOrAddRefEmbObject(fcl);
			_hCalcCurrentProperty.CreateOrAddRefEmbObject(fcl);
			PropertyProvider.CreateOrAddRefEmbObject(fcl);
			if (_hGetCurrentRange != null)
				_hGetCurrentRange.CreateOrAddRefEmbObject(true, fcl);
			base.CreateSubComponents(fcl);
		}

		protected override void ReleaseSubComponents()
		{
			if (_hGetCurrentRange != null && _hGetCurrentRange.IsConnected)
				_hGetCurrentRange.ReleaseConnection();
			if (_hCalcCurrentProperty != null && _hCalcCurrentProperty.IsConnected)
				_hCalcCurrentProperty.ReleaseConnection();
			if (PropertyProvider != null && PropertyProvider.IsConnected)
				PropertyProvider.ReleaseConnection();
			base.ReleaseSubComponents();
		}

		/// <summary>
		/// Without a current range value the range handle is 0; the calibration factor is 1, the
		/// multiplier carries the scaling.
		/// </summary>
		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return EObjectFactory.CreateECalcQMeasProperty(
				HRawProperty.ERawProperty,
				Multiplier,
				false,
				_hCalcCurrentProperty.ECalcProperty,
				PropertyProvider.EObjectBase,
				_hGetCurrentRange != null ? _hGetCurrentRange.EObjectBase : null,
				1.0f,
				fcl);
		}
	}
}
