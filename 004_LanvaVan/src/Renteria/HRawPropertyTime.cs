/*
 * Raw property for elapsed time. Its value is read from an embedded ETimeProperty made by
 * EObjectFactory. Host-to-embedded sync does nothing, and channels are rejected.
 */
using System;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{

    [Serializable]
    public class HRawPropertyTime : HRawProperty
    {
        public HRawPropertyTime()
        {
            // Naming the property after SystemSignal.Time lets the collection's signal indexer
            // find it.
            Name = SystemSignal.Time.ToString();
        }
        protected HRawPropertyTime(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
        {
            return EObjectFactory.CreateETimeProperty(fcl);
        }

        public override void SyncHostToEmbedded()
        {
            /* nothing to be done */
        }

        private ETimeProperty ETimeProperty
        {
            // The "as" cast gives null if the embedded object is not an ETimeProperty, and
            // ElapsedTime then fails when it reads through it.
            get { return EObjectBase as ETimeProperty; }
        }

        public long ElapsedTime
        {
            get { return ETimeProperty.TimeValue.Int64Value; }
        }


		public override double GetValue2()
		{	
			return CalculateValue(ElapsedTime);
		}
		public override double CalculateValue(object rawValue)
		{
            return CalculateValue(Convert.ToInt64(rawValue));
		}
		public double CalculateValue(long rawValue)
		{
			// Converting long to double loses precision above 2^53; for example, 9007199254740993
			// becomes 9007199254740992.
			return (Convert.ToDouble(rawValue));
		}
        public override object RawValue2
        {
            get
            {
                return ElapsedTime;
            }
            set
            {
                var emb = new EmbValue(Convert.ToInt64(value));
                AsEmbValue = emb;
            }
        }

        /// <summary>
        /// Reading or writing Channel throws, so code that walks mixed raw properties must not
        /// touch Channel on this type.
        /// </summary>
        public override int Channel
        {
            get { throw new NotSupportedException("Channels not supported for HRawPropertyTime"); }
            set { throw new NotSupportedException("Channels not supported for HRawPropertyTime"); }
        }
    }
}
