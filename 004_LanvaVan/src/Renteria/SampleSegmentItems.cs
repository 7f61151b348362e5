/*
 * Host-side sample segment items and a get-value segment that mirror embedded objects through a
 * FunctionCallLayer. Each item type creates its embedded item in CreateTheEmbObject and connects
 * its property, plus any get/set value objects, on the same layer. It then calls
 * SyncHostToEmbedded, which reassigns the stored values so their setters write them to the
 * embedded side. While connected, the Property setters connect the new property before releasing
 * the old one; while disconnected they only store it. SampleSegmentGetValues builds an
 * EEISampleSegment from its get-value items and releases them again in ReleaseSubComponents.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Host object for SampleSegmentItemGetValue
	/// </summary>
	[Serializable]
	public class HSampleSegmentGetValueItem : HObjectBase, ISampleSegmentItem
	{
		private HProperty _hProperty;
		/// <summary>
		/// Created in CreateTheEmbObject and released and cleared in ReleaseConnection once the
		/// base release returns 0.
		/// </summary>
		private GetSetValue _gv;
		/// <summary>
		/// Constructor
		/// </summary>
		public HSampleSegmentGetValueItem(HRawPropertyGetValue hRawProperty)
		{
			RawPropertyGetValue = hRawProperty;
		}

		internal HSampleSegmentGetValueItem()
		{ }

		public GetSetValue GetValueObject {
			get { return _gv; }
		}
		/// <summary>
		/// CreateTheEmbObject
		/// </summary>
		/// <param name="fcl"></param>
		/// <returns></returns>
		public override int CreateTheEmbObject(Renteria.Apk.FunctionCallLayer fcl)
		{
			ESampleSegmentItemGetValue item = new ESampleSegmentItemGetValue(fcl);
			// The embedded item is stored first because the later steps reach it through
			// ESampleSegmentItemGetValue.
			EObjectBase = item;
			if (Property != null)
			{
				Property.CreateOrAddRefEmbObject(fcl);
			}
			// The raw property supplies the get-value object, which is connected and synced before
			// its embedded handle is given to the item.
			_gv = RawPropertyGetValue.GetValueObject();
			_gv.CreateOrAddRefEmbObject(fcl);
			_gv.SyncHostToEmbedded();
			item.GetValueObject = _gv.GetSetValueEmb; 
			// Pushes the stored property to the embedded item through the Property setter.
			SyncHostToEmbedded();
			return 1;
		}

		internal ESampleSegmentItemGetValue ESampleSegmentItemGetValue
		{
			get
			{
				return EObjectBase as ESampleSegmentItemGetValue;
			}
		}

		/// <summary>
		/// Release connection.
		/// </summary>
		/// <returns></returns>
		public override int ReleaseConnection()
		{
			int result = base.ReleaseConnection();
			// The property and the get-value object are released only when the base release
			// returns 0.
			if (result == 0)
			{
				if (Property != null)
				{
					Property.ReleaseConnection();
				}
				_gv.ReleaseConnection();
				_gv = null;
			}
			return result;
		}
		/// <summary>
		/// SyncHostToEmbedded
		/// </summary>
		public override void SyncHostToEmbedded() 
		{
			// The setter connects the value before releasing the previous one, so reassigning the
			// same object keeps its connection.
			Property = _hProperty;
			base.SyncHostToEmbedded();
		}

		[Editor(typeof(HObjectSelectionDialogEditor), typeof(UITypeEditor))]
		private HRawPropertyGetValue RawPropertyGetValue
		{
			// Returns null when the property is not an HRawPropertyGetValue.
			get { return Property as HRawPropertyGetValue; }
			set { Property = value; }
		}

		/// <summary>
		/// Property
		/// </summary>
		[Editor(typeof(HObjectSelectionDialogEditor), typeof(UITypeEditor))]
		public HProperty Property
		{
			get
			{
				return _hProperty;
			}
			set
			{
				if (IsConnected) {
					// Only raw properties are connected here, and their embedded counterpart is
					// handed to the item; any other value, or null, clears the embedded raw
					// property.
					if (value != null && value is HRawProperty) {
						value.CreateOrAddRefEmbObject(ESampleSegmentItemGetValue.FunctionCallLayer);
						ESampleSegmentItemGetValue.ERawProperty = ((HRawProperty) value).ERawProperty;
					} else {
						ESampleSegmentItemGetValue.ERawProperty = null;
					}
					if (_hProperty != null) {
						_hProperty.ReleaseConnection();
					}
				}
				_hProperty = value;
			}
		}

		public HRawPropertyIntegrator.CalcTypes CalcIx {
			get { throw new NotSupportedException("CalcIx is not supported for get-value segment items."); }
		}
	}

	/// <summary>
	/// Host object for SampleSegmentGetValue
	/// </summary>
	[Serializable]
	public class SampleSegmentGetValues : SampleSegmentBase
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public SampleSegmentGetValues()
		{
			_items = new SampleSegmentGetValueItemCollection();
		}

		/// <summary>
		/// SampleSegmentGetValueItems
		/// </summary>
		public SampleSegmentGetValueItemCollection SampleSegmentGetValueItems
		{
			get
			{
				// Recreates the list if it was set to null through this setter or through Items.
				if (_items == null)
				{
					_items = new SampleSegmentGetValueItemCollection();
				}
				// Returns null when _items holds another list type, which the Items setter allows.
				return _items as SampleSegmentGetValueItemCollection;
			}
			set { _items = value; }
		}

		/// <summary>
		/// CreateEmbeddedObject
		/// </summary>
		/// <param name="fcl"></param>
		/// <returns></returns>
		protected override EObjectBase CreateEmbeddedObject(Renteria.Apk.FunctionCallLayer fcl) 
		{
			EEISampleSegment eei = new EEISampleSegment(fcl);
			// Each item is connected on the same layer before its embedded item is added; the
			// foreach cast throws if the list holds an item of another type.
			foreach (HSampleSegmentGetValueItem item in SampleSegmentGetValueItems)
			{
				item.CreateOrAddRefEmbObject(fcl);
				eei.Add(item.ESampleSegmentItemGetValue);
			}
			return eei;
		}

		/// <summary>
		/// ReleaseSubComponents
		/// </summary>
		protected override void ReleaseSubComponents() 
		{
			foreach (ISampleSegmentItem item in SampleSegmentGetValueItems)
			{
				((HSampleSegmentGetValueItem) item).ReleaseConnection();
			}
			// Items are released before the base release runs.
			base.ReleaseSubComponents();
		}
	}

	/// <summary>
	/// Host object for SampleSegmentItem
	/// </summary>
	[Serializable]
	public class HSampleSegmentItem : HObjectBase, ISampleSegmentItem
	{
		private ADCGain _gain;
		private HProperty _hProperty;
		private HRawPropertyIntegrator.CalcTypes _calcIx;

		#region constructors
		/// <summary>
		/// Standard constructor
		/// </summary>
		public HSampleSegmentItem()
			: this((HRawPropertyAdc164) null)
		{
		}

		/// <summary>
		/// Create a new HSampleSegmentItem
		/// </summary>
		/// <param name="hRawProperty"></param>
		public HSampleSegmentItem(HRawPropertyAdc164 hRawProperty)
			: this(hRawProperty, ADCGain.Gain_1)
		{
		}

		/// <summary>
		/// Create a new HSampleSegmentItem
		/// </summary>
		/// <param name="hCalcProperty"></param>
		public HSampleSegmentItem(HCalcProperty hCalcProperty)
		{
			// The gain is not set here, so it keeps the default value of ADCGain.
			Property = hCalcProperty;
		}

		public HRawPropertyIntegrator.CalcTypes CalcIx {
			get { return _calcIx; }
			set { _calcIx = value; }
		}

		/// <summary>
		/// Create a new HSampleSegmentItem
		/// </summary>
		/// <param name="hRawProperty"></param>
		/// <param name="gain"></param>
		public HSampleSegmentItem(HRawPropertyAdc164 hRawProperty, ADCGain gain)
		{
			// Property is set before Gain; the Property setter's type check always passes for an
			// HRawPropertyAdc164.
			Property = hRawProperty;
			Gain = gain;
		}
		#endregion

		/// <summary>
		/// CreateTheEmbObject
		/// </summary>
		/// <param name="fcl"></param>
		/// <returns></returns>
		public override int CreateTheEmbObject(Renteria.Apk.FunctionCallLayer fcl)
		{
			ESampleSegmentItem esampleSegmentItem = new ESampleSegmentItem(fcl);
			EObjectBase = esampleSegmentItem;
			if (_hProperty != null)
			{
				// The property is connected on the same layer before SyncHostToEmbedded hands it
				// to the embedded item.
				_hProperty.CreateOrAddRefEmbObject(true, fcl);
			}
			// The get/set values a get-value property is read with are given to the embedded item
			// by handle, so they are connected with it.
			GetSetValueObject?.CreateOrAddRefEmbObject(true, fcl);
			GetSetValueEcdMode?.CreateOrAddRefEmbObject(true, fcl);
			SyncHostToEmbedded();
			return 1;
		}

		internal ESampleSegmentItem ESampleSegmentItem
		{
			get
			{
				return EObjectBase as ESampleSegmentItem;
			}
		}

		/// <summary>
		/// ReleaseSubComponents
		/// </summary>
		protected override void ReleaseSubComponents()
		{
			// Releases the property and any get/set value objects connected in CreateTheEmbObject,
			// then the base components.
			if (_hProperty != null)
			{
				_hProperty.ReleaseConnection();
			}
			GetSetValueObject?.ReleaseConnection();
			GetSetValueEcdMode?.ReleaseConnection();
			base.ReleaseSubComponents();
		}

		/// <summary>
		/// SyncHostToEmbedded
		/// </summary>
		public override void SyncHostToEmbedded()
		{
			// Reassigning the stored values pushes property and gain to the embedded item.
			Property = _hProperty;
			Gain = _gain;
			base.SyncHostToEmbedded();
		}

		/// <summary>
		/// DumpObjectSettings
		/// </summary>
		public void DumpObjectSettings()
		{
			if (IsConnected)
			{
				ESampleSegmentItem.DumpObject(); 
			}
		}

		/// <summary>
		/// Gain
		/// </summary>
		public ADCGain Gain
		{
			get
			{
				if (IsConnected)
				{
					// While connected, the embedded gain is read and cached, so the host value
					// follows the embedded one.
					_gain = ESampleSegmentItem.AdcGain;
				}
				return _gain;
			}
			set
			{
				// The value is stored even when disconnected, so SyncHostToEmbedded can push it
				// later.
				_gain = value;
				if (IsConnected)
				{
					ESampleSegmentItem.AdcGain = _gain;
				}
			}
		}

		/// <summary>
		/// RawProperty
		/// </summary>
		public HProperty Property
		{
			get
			{
				return _hProperty;
			}
			set
			{
				// Null is accepted; any type other than HRawPropertyAdc164 or HCalcProperty throws
				// before anything changes.
				if (value != null && !(value is HRawPropertyAdc164) && !(value is HCalcProperty)) {
					throw new ArgumentException("HSampleSegmentItem.set_RawProperty: value != HRawPropertyAdc164 and value != HCalcProperty");
				}
				if (IsConnected) {
					// A raw property passes its embedded raw property to the item. A calc property
					// is connected, but the item's embedded raw property is set to null.
					if (value != null && value is HRawProperty) {
						((HRawProperty) value).CreateOrAddRefEmbObject(ESampleSegmentItem.FunctionCallLayer);
						ESampleSegmentItem.ERawProperty = ((HRawProperty) value).ERawProperty;
					}
					else {
						if (value != null) {
							value.CreateOrAddRefEmbObject(true, ESampleSegmentItem.FunctionCallLayer);
						}
						ESampleSegmentItem.ERawProperty = null;
					}
					if (_hProperty != null) {
						_hProperty.ReleaseConnection();
					}
				}
				_hProperty = value;
				// While disconnected, only the stored property changes.
				if (!IsConnected) {
					return;
				}
				GetSetValue gv = GetSetValueObject;
				// Only an HRawPropertyAdc164GetValue has get/set value objects; for other
				// properties the embedded get/set values are left as they are.
				if (gv == null) {
					return;
				}
				ESampleSegmentItem.GetSetValueObject = gv.GetSetValueEmb;

				GetSetValue gvecd = GetSetValueEcdMode;
				// The ECD-mode value is cleared on the embedded item when the property has none.
				if (gvecd == null) {
					ESampleSegmentItem.GetSetValueEcdMode = null;
					return;
				}
				ESampleSegmentItem.GetSetValueEcdMode = gvecd.GetSetValueEmb;
			}
		}

		private GetSetValue GetSetValueObject
		{
			get
			{
				// Null unless the property is an HRawPropertyAdc164GetValue.
				HRawPropertyAdc164GetValue rp = Property as HRawPropertyAdc164GetValue;
				return rp == null ? null : rp.GetSetValueObject;
			}
		}

		private GetSetValue GetSetValueEcdMode
		{
			get
			{
				HRawPropertyAdc164GetValue rp = Property as HRawPropertyAdc164GetValue;
				return rp == null ? null : rp.GetSetValueEcdMode;
			}
		}
	}

	/// <summary>
	/// Collection of SampleSegmentItems
	/// </summary>
	[Serializable]
	public class SampleSegmentGetValueItemCollection : SampleSegmentItemCollection
	{
		/// <summary>
		/// Add an item to the collection
		/// </summary>
		/// <param name="item"></param>
		public void Add(HSampleSegmentGetValueItem item)
		{
			// Restricts additions through this overload to get-value items.
			base.Add(item);
		}

		/// <summary>
		/// Indexer. Smart cast to the right type.
		/// </summary>
		public new HSampleSegmentGetValueItem this[int index]
		{
			get
			{
				// An item of another type yields null here instead of throwing.
				return List[index] as HSampleSegmentGetValueItem;
			}
			set
			{
				List[index] = value;
			}
		}
	}
}
