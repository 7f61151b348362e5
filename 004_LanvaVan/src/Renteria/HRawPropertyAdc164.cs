using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// A raw signal read from a channel of the ADC164 module. Its raw value is an
    /// <see cref="Adc164RawSample"/> (AD word and gain); the value is the converter input in volts.
    /// </summary>
    [Serializable]
    public class HRawPropertyAdc164 : HRawProperty
    {
        public HRawPropertyAdc164() { }
        protected HRawPropertyAdc164(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public HRawPropertyAdc164(HAdc164 adc164, int channel, string name, HEIObjectBase propertyProvider)
            : base(channel, name, propertyProvider)
        {
            HAdc164 = adc164;
        }

        /// <summary>
        /// The module the channel belongs to; null when the module was replaced by another type.
        /// </summary>
        [Browsable(false)]
        public HAdc164 HAdc164
        {
            get { return HRenteriaModule as HAdc164; }
            private set { HRenteriaModule = value; }
        }

        public override double GetValue2()
        {
            return CalculateValue(AsAdc164Sample);
        }

        /// <summary>
        /// Takes an <see cref="Adc164RawSample"/>, <see cref="Adc164RawCrSample"/>,
        /// <see cref="Adc164Sample"/> or <see cref="EmbValue"/>; any other value is taken as volts.
        /// </summary>
        public override double CalculateValue(object rawValue)
        {
            if (rawValue is Adc164RawSample)
                return CalculateValue((Adc164RawSample)rawValue);
            if (rawValue is Adc164RawCrSample)
                return CalculateValue(((Adc164RawCrSample)rawValue).adc164RawSample);
            if (rawValue is Adc164Sample)
                return ((Adc164Sample)rawValue).Value;
            if (rawValue is EmbValue)
                return CalculateValue(((EmbValue)rawValue).adc164RawSample);
            return Convert.ToDouble(rawValue);
        }

        public double CalculateValue(Adc164RawSample sample)
        {
            return sample.ToDouble();
        }

        public override object RawValue2
        {
            get
            {
                return AsAdc164Sample;
            }
            set
            {
                // value must be a boxed Adc164RawSample, or the cast throws InvalidCastException.
                EmbValue emb = new EmbValue(0);
                emb.adc164RawSample = (Adc164RawSample)value;
                AsEmbValue = emb;
            }
        }
    }

    /// <summary>
    /// An ADC164 channel whose samples carry a value of another module with them: the current range
    /// (<see cref="GetSetValueObject"/>) and, with an ECD module, its operation mode
    /// (<see cref="GetSetValueEcdMode"/>). Its raw value is an <see cref="Adc164RawCrSample"/>.
    /// </summary>
    [Serializable]
    public class HRawPropertyAdc164GetValue : HRawPropertyAdc164
    {
        private GetSetValue _getSetValueObject;
        private GetSetValue _getSetValueEcdMode;

        public HRawPropertyAdc164GetValue() { }
        protected HRawPropertyAdc164GetValue(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public HRawPropertyAdc164GetValue(HAdc164 adc164, int channel, string name, HEIObjectBase propertyProvider)
            : base(adc164, channel, name, propertyProvider)
        {
        }

        /// <summary>
        /// The value sampled with each reading, e.g. the current range of the EI.
        /// </summary>
        [Browsable(false)]
        public GetSetValue GetSetValueObject
        {
            get { return _getSetValueObject; }
            set { _getSetValueObject = value; }
        }

        /// <summary>
        /// The operation mode that tells whether the ECD module measured the reading; null without
        /// an ECD module.
        /// </summary>
        [Browsable(false)]
        public GetSetValue GetSetValueEcdMode
        {
            get { return _getSetValueEcdMode; }
            set { _getSetValueEcdMode = value; }
        }

        public override double GetValue2()
        {
            return CalculateValue(AsAdc164RawCrSample);
        }

        public override object RawValue2
        {
            get
            {
                return AsAdc164RawCrSample;
            }
            set
            {
                // value must be a boxed Adc164RawCrSample, or the cast throws InvalidCastException.
                EmbValue emb = new EmbValue(0);
                emb.adc164RawCrSample = (Adc164RawCrSample)value;
                AsEmbValue = emb;
            }
        }
    }
}
