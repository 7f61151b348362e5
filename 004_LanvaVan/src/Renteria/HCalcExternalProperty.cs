using System;
using System.Runtime.Serialization;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// A calculated property of an external input (External1, External2) that carries the name the
	/// user gave the signal in the hardware setup, shown instead of the role.
	/// </summary>
	[Serializable]
	public class HCalcExternalProperty : HCalcProperty
	{
		private string _displayName;

		private HCalcExternalProperty()
		{
		}

		public HCalcExternalProperty(HEIObjectBase propertyProvider, HRawProperty rawProperty, float multiplier, float offset, int function, string name, string unit, string displayName)
			: base(propertyProvider, rawProperty, multiplier, offset, function, name, unit)
		{
			_displayName = displayName;
		}

		protected HCalcExternalProperty(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// The name the user gave the external signal.
		/// </summary>
		public string DisplayName
		{
			get { return _displayName; }
		}
	}
}
