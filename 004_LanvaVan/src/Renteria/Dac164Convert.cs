using System;
using LanvaVan.Utils;

namespace LanvaVan.Renteria {
    /// <summary>
    /// This class is responsible for converting raw data values of the DAC164 to real world values and vice versa.
    /// </summary>
    [Serializable]
    public class Dac164Convert : RawDataConvertBase {
        /// <summary>
        /// Converts the rawValue to the real value. Raw values can be obtained from 
        /// <see cref="LanvaVan.Renteria.Dac164Channel.AsInt16"/> property.
        /// 
        /// The real value this method will convert the rawValue to is defined according to 
        /// <see cref="LanvaVan.Utils.RawDataConvertBase"/> regarding the outer World of RENTERIA.
        /// </summary>
        /// <param name="rawValue"> The value read from the Dac164.</param>
        /// <returns> A double value containing the real world value.</returns>
        public static double SetpointToRealValue(int rawValue) {
            // 3276.8 counts per unit: 16384 gives 5.0, -32768 gives exactly -10, and 32767 gives
            // about 9.9997.
            return rawValue / 3276.8;
        }

        /// <summary>
        /// Converts a real world value to a raw value for this DAC164 device. The raw value 
        /// is used by <see cref="LanvaVan.Renteria.Dac164Channel.AsInt16"/> property.
        /// </summary>
        /// <param name="realValue"> The real world value to convert. This value should be according
        /// to the user world of RENTERIA.</param>
        /// <returns> A raw data value which can be used for the device.</returns>
        public static int RealToSetpointValue(double realValue) {
            // Math.Round rounds .5 to even. The result is not clamped to the raw limits, so
            // callers must stay between -10 and about 9.9997; 10.0 gives 32768.
            return (int)Math.Round(realValue * 3276.8);
        }

        /// <summary>
        /// Converts the specified raw value to the real value as defined by the <see cref="LanvaVan.Utils.RawDataConvertBase"/> class.
        /// </summary>
        /// <param name="rawData">The raw data value for the hardware.</param>
        /// <returns></returns>
        public override double RawDataToRealValue(object rawData) {
            // Convert.ToInt32 accepts any boxed numeric type. A null object gives 0, which
            // converts to 0.0.
            return SetpointToRealValue(Convert.ToInt32(rawData));
        }

        /// <summary>
        /// Converts the specified read value to the raw value. 
        /// This means that is will convert the realValue double value to an integer value that can by used by the hardware.
        /// </summary>
        /// <param name="realValue">The real world value.</param>
        /// <returns></returns>
        public override object RealToRawDataValue(object realValue) {
            return RealToSetpointValue(Convert.ToDouble(realValue));
        }

        /// <summary>
        /// The minimum raw value returned by the device*.
        /// </summary>
        public override object MinimumRawData {
            // Limits of a signed 16-bit word, matching Dac164Channel.AsInt16.
            get { return -32768; }
        }

        /// <summary>
        /// The maximum raw value returned by the device*.
        /// </summary>
        public override object MaximumRawData {
            get { return 32767; }
        }

    }
}
