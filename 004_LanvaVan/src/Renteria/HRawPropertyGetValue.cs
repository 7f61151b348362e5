/*
 * Raw property for a value read by ID from its parent module; the ID is stored in the base
 * Channel. Values come from the EmbValue's intVal.
 */
using System;
using System.Runtime.Serialization;

namespace LanvaVan.Renteria
{
    [Serializable]
	public class HRawPropertyGetValue: HRawProperty
    {
		protected HRawPropertyGetValue() { }
		protected HRawPropertyGetValue(SerializationInfo info, StreamingContext context)
			: base(info, context) {}
		
        public HRawPropertyGetValue(HRenteriaModuleBase parent, int valueId, string name)
            : base(valueId, name, parent)
		{
            HRenteriaModule = parent;
		}

        public int ValueId
        {
             get { return Channel; }
             set { Channel = value; }
        }
		public override double CalculateValue(object rawValue)
		{
            if (rawValue is EmbValue)
            {
                return CalculateValue((EmbValue) rawValue);
            }
            return Convert.ToDouble(rawValue);
		}
		public double CalculateValue(EmbValue rawValue)
		{
            return Convert.ToDouble(rawValue.intVal);
		}
		public GetSetValue GetValueObject()
		{
            // Builds a new GetSetValue on each call from the current module, ID and name.
            return new GetSetValue(HRenteriaModule, ValueId, Name);
		}
        public override object RawValue2 
        { 
            get
            {
                return AsEmbValue;
            }
            set
            {
                // The cast demands an EmbValue; any other type throws InvalidCastException.
                AsEmbValue = (EmbValue) value;
            }
        }
   }
}
