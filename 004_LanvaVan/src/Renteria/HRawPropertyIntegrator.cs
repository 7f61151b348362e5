using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace LanvaVan.Renteria
{
    [Serializable]
    public class HRawPropertyIntegrator : HRawPropertyAdc164GetValue
    {
        public enum CalcTypes
        {
            /// <summary>
            /// Zero, so an unset value of this type reads as NotUsed.
            /// </summary>
            NotUsed = 0,
            Charge,
            IntegratedCurrent
        }

        /// <summary>
        /// calculated property for integrated current - i.e. charge or energy
        /// </summary>
        private HCalcIntegratedCurrentProperty _CalcICProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="HRawPropertyIntegrator"/> class.
        /// </summary>
        /// <param name="adc164">The adc164.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="name">The name.</param>
        /// <param name="propertyProvider">The property provider.</param>
        public HRawPropertyIntegrator(HAdc164 adc164, int channel, String name, HEIObjectBase propertyProvider)
            : base(adc164, channel, name, propertyProvider)
        {
        }

        public HRawPropertyIntegrator() : base() { }
        protected HRawPropertyIntegrator(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// calculated property for integrated current - i.e. charge or energy
        /// </summary>
        public HCalcIntegratedCurrentProperty CalcICProperty
        {
            get { return _CalcICProperty; }
            set { _CalcICProperty = value; }
        }

        /// <summary>
        /// Gets or sets the property for the PropertyProvider
        /// </summary>
        public override HCalcProperty CalcProperty
        {
            get
            {
                // Returns only the base slot; read an integrated-current property through
                // CalcICProperty.
                return base.CalcProperty;
            }
            internal set
            {
                // An integrated-current property is kept in its own slot rather than the base one,
                // so the getter never returns it.
                if (value is HCalcIntegratedCurrentProperty)
                {
                    // Only one integrated-current property is allowed per channel; a second one
                    // throws, even if it is the same instance.
                    if (CalcICProperty != null) throw new ApkException("HRawProperty.CalcICProperty already Set");
                    CalcICProperty = (HCalcIntegratedCurrentProperty) value;
                }
                else
                {
                    base.CalcProperty = value;
                }
            }
        }
    }
}
