using System;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// The resulting setpoint of an electrochemical interface: the embedded sum
	/// (<see cref="ECalcSumProperty"/>) of the calculated properties of its setpoints. The setpoint
	/// control connects it to the sum it holds.
	/// </summary>
	[Serializable]
	public class HCalcSumProperty : HCalcEmbeddedProperty
	{
		private HCalcSumProperty()
		{
		}

		public HCalcSumProperty(string name)
			: base(null, name, string.Empty)
		{
		}

		protected HCalcSumProperty(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return EObjectFactory.CreateECalcSumProperty(fcl);
		}
	}
}
