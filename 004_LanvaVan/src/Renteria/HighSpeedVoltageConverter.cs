using System.Collections.Generic;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Linear mapping between 16-bit offset-binary readings and volts. Full scale is 10 times the
    /// multiplier passed in.
    /// </summary>
    public class HighSpeedVoltageConverter
    {
        readonly double _multiplier;

        internal HighSpeedVoltageConverter(double multiplier)
        {
            _multiplier = multiplier;
            _multiplier *= 10;
        }

        /// <summary>
        /// Gets the voltage for a raw w16 value based on the current gain/userchannel setting
        /// Keep in Mind that you have to calculate new settings, if the gain/Channel changes for your dataset
        /// </summary>
        /// <param name="rawValue"></param>
        /// <returns></returns>
        public double ToVoltage(ushort rawValue)
        {           
            // 32768 is zero volts. Example with a final multiplier of 10: raw 49152 gives 0.5 * 10
            // = 5 V, and raw 0 gives -10 V.
            return ((short)(rawValue - 32768) / 32768.0d) * _multiplier;
        }

        /// <summary>
        /// Gets a list of voltages for raw w16 values based on the current gain/userchannel setting
        /// Keep in Mind that you have to calculate new settings, if the gain/Channel changes for your dataset
        /// </summary>
        /// <param name="rawValues"></param>
        /// <returns></returns>
        public List<double> ToVoltage(List<ushort> rawValues)
        {
            List<double> voltages = new List<double>(rawValues.Count);
            foreach (var i in rawValues)
            {
                voltages.Add(ToVoltage(i));
            }
            return voltages;
        }

        /// <summary>
        /// Gets the raw value for the current gain/userchannel/voltage setting
        /// Keep in Mind that you have to calculate new settings, if the gain/Channel changes
        /// </summary>
        /// <param name="voltage"></param>
        /// <returns></returns>
        public ushort ToRawValue(double voltage)
        {
            // Inverse of ToVoltage. Voltages at or above full scale exceed 65535, and those below
            // minus full scale become negative, so Convert.ToUInt16 throws OverflowException.
            // Convert rounds to the nearest integer, ties to even.
            voltage /= _multiplier;
            voltage *= 32768D;
            voltage += 32768D;
            return System.Convert.ToUInt16(voltage);
        }
    }
}
