/*
 * Raw property for one channel of an HDac164 module that holds a 16-bit setpoint word and turns it
 * into a real value through Dac164Convert.SetpointToRealValue.
 */
using System;
using System.Runtime.Serialization;

namespace LanvaVan.Renteria
{
    [Serializable]
    public class HRawPropertyDac164 : HRawProperty
    {
        protected HRawPropertyDac164() { }
        protected HRawPropertyDac164(SerializationInfo info, StreamingContext context)
            : base(info, context) {}
        
        public HRawPropertyDac164(HDac164 dac164, int channel, string name, HEIObjectBase propertyProvider)
            : base(channel, name, propertyProvider)
        {
            // Stored as HRenteriaModule. The HDac164 getter returns null if that module is later
            // replaced by one of another type.
            HDac164 = dac164;
        }

        public HDac164 HDac164 
		{
			get { return HRenteriaModule as HDac164; }
			private set { HRenteriaModule = value; }
		}

		public override double GetValue2()
		{
			return CalculateValue(AsEmbValue.wordVal);
		}
		public override double CalculateValue(object rawValue)
		{
            // Convert.ToUInt16 throws OverflowException for values outside 0–65535; for example,
            // 70000 fails here.
            return CalculateValue(Convert.ToUInt16(rawValue));
		}
		public double CalculateValue(ushort wordVal)
		{
			return (Dac164Convert.SetpointToRealValue(wordVal));
		}
        public override object RawValue2 
        { 
            get
            {
                return AsEmbValue.wordVal;
            }
            set
            {
                // The (ushort) cast unboxes, so the value must be a boxed ushort; a boxed int such
                // as 5 throws InvalidCastException.
                var emb = new EmbValue((ushort) value);
                AsEmbValue = emb;
            }
        }
    }
}
