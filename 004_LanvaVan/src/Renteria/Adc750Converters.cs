/*
 * Converts ADC750 samples between raw 16-bit counts and volts for a given gain. ToRealValueStatic
 * scales the count to a fraction of 65536 and maps it onto a span centred on zero, whose width is
 * 20 V divided by the gain. ToRawValueStatic applies the inverse and truncates the result to int.
 * The instance and params overloads only unpack their arguments and forward to these two static
 * methods, and a small converter gives EmbAdcDataPoint a fixed display name in property grids.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Property-grid converter that shows any EmbAdcDataPoint as the literal text
    /// "EmbAdcDataPoint"; other conversions fall back to ExpandableObjectConverter.
    /// </summary>
    internal class Adc750Converter : ExpandableObjectConverter 
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(EmbAdcDataPoint))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string)) && (value is EmbAdcDataPoint))
            {
                return "EmbAdcDataPoint";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

    }

    [Serializable]
    public class Adc750Convert : RawDataConvertBase
    {
        private const double VoltageScale = 20; // +/- 10V
        /// <summary>
        /// Count range used as the divisor, so raw 65536 would map to the top of the span, while
        /// raw 65535 sits one step below it.
        /// </summary>
        private const int MaxRawValue = 0x10000;

        public static double ToRealValueStatic(int rawValue, Adc750.HighSpeedAdcGain gain)
        {
            // Example at Gain_1: raw 0 gives -10 V, raw 32768 gives 0.5 * 20 - 10 = 0 V, and raw
            // 65535 gives about 9.9997 V.
            double fRealValue = (double)rawValue/(double)MaxRawValue;

            switch (gain)
            {
                case Adc750.HighSpeedAdcGain.Gain_1:
                    return (fRealValue * VoltageScale) - (VoltageScale / 2);
                case Adc750.HighSpeedAdcGain.Gain_2andHalf:
                    return (fRealValue * (VoltageScale / 2.5)) - ((VoltageScale / 2.5) / 2);
                case Adc750.HighSpeedAdcGain.Gain_5:
                    return (fRealValue * (VoltageScale / 5)) - ((VoltageScale / 5) / 2);
                case Adc750.HighSpeedAdcGain.Gain_10:
                    return (fRealValue * (VoltageScale / 10)) - ((VoltageScale / 10) / 2);
                case Adc750.HighSpeedAdcGain.Gain_20:
                    return (fRealValue * (VoltageScale / 20)) - ((VoltageScale / 20) / 2);
                // The span is 20 / 10 / 10 = 0.2 V, so Gain_100 covers -0.1 V to just under +0.1
                // V.
                case Adc750.HighSpeedAdcGain.Gain_100:
                    return (fRealValue * (VoltageScale / 10) / 10) - ((VoltageScale / 10) / 10 / 2);
                default:
                    throw new ApkException("Adc750Convert.ToRealValue: Gain value is not supported");
            }
        }
        public double ToRealValue(int rawValue, Adc750.HighSpeedAdcGain gain)
        {
            return ToRealValueStatic(rawValue, gain);
        }

        /// <summary>
        /// At Gain_1, 0 V gives (0 + 10) / 20 = 0.5, times 65536 = 32768. The cast truncates toward
        /// zero and nothing is clamped, so voltages outside the span give counts below 0 or above
        /// 65536. Gains without a case here throw ApkException.
        /// </summary>
        public static int ToRawValueStatic(double realValue, Adc750.HighSpeedAdcGain gain)
        {
            double fRawValue;
            switch (gain)
            {
                case Adc750.HighSpeedAdcGain.Gain_1:
                    fRawValue = (realValue + (VoltageScale / 2))/VoltageScale;
                    break;

                case Adc750.HighSpeedAdcGain.Gain_2andHalf:
                    fRawValue = (realValue + ((VoltageScale / 2.5)/2))/(VoltageScale / 2.5);
                    break;

                case Adc750.HighSpeedAdcGain.Gain_5:
                    fRawValue = (realValue + ((VoltageScale / 5) / 2)) / (VoltageScale / 5);
                    break;

                case Adc750.HighSpeedAdcGain.Gain_10:
                    fRawValue = (realValue + ((VoltageScale / 10) / 2)) / (VoltageScale / 10);
                    break;

                case Adc750.HighSpeedAdcGain.Gain_100:
                    fRawValue = (realValue + ((VoltageScale / 10) / 10 / 2)) / (VoltageScale / 10 / 10);
                    break;

                default:
                    throw new ApkException("Adc750Convert.ToRawValue: Gain value is not supported");
            }
            return (int)(fRawValue * (double)MaxRawValue);
        }
        public int ToRawValue(double realValue, Adc750.HighSpeedAdcGain gain)
        {
            return ToRawValueStatic(realValue, gain);
        }

        public object ToRawValue(object realValue)
        {
            throw new ApkException("ADC750Convert.ToRawValue(object realValue): Interface function is not supported");
        }

        /// <summary>
        /// Expects at least two elements: the voltage, convertible to double, then the gain as a
        /// value convertible to int. Fewer elements throw IndexOutOfRangeException.
        /// </summary>
        public object ToRawValue(params object[] rawSampleArgs)
        {
            double realValue = Convert.ToDouble(rawSampleArgs[0]);
            Adc750.HighSpeedAdcGain gain = (Adc750.HighSpeedAdcGain)Convert.ToInt32(rawSampleArgs[1]);
            return ToRawValueStatic(realValue, gain);
        }

        public double ToRealValue(object rawSample)
        {
            throw new ApkException("ADC750Convert.ToRealValue(object rawSample): : Interface function is not supported");
        }

        /// <summary>
        /// Uses the same argument layout as the params ToRawValue, except that element 0 is the raw
        /// count, read as an int.
        /// </summary>
        public double ToRealValue(params object[] rawSampleArgs)
        {
            int rawValue = Convert.ToInt32(rawSampleArgs[0]);
            Adc750.HighSpeedAdcGain gain = (Adc750.HighSpeedAdcGain)Convert.ToInt32(rawSampleArgs[1]);
            return ToRealValueStatic(rawValue, gain);
        }

        /// <summary>
        /// With one object argument this call binds to ToRealValue(object), not to the params
        /// overload, so it throws ApkException.
        /// </summary>
        public override double RawDataToRealValue(object rawData)
        {
            return ToRealValue(rawData);
        }

        /// <summary>
        /// This call likewise binds to ToRawValue(object) and throws ApkException.
        /// </summary>
        public override object RealToRawDataValue(object realValue)
        {
            return ToRawValue(realValue);
        }

        public override object MinimumRawData
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        public override object MaximumRawData
        {
            get
            {
                // Returns the boxed int 65536, the same divisor both conversions use.
                return Adc750Convert.MaxRawValue;
            }
        }

    }

}
