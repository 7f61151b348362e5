using System;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Abstract class defines methods for conversion between EC data representations.
    /// </summary>
	/// @ingroup byhand
    public abstract class RawDataConvertBase : IRawDataConvert
    {
        /// <summary>
        /// Convert Raw value to real value.
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        public abstract double RawDataToRealValue(object rawData);

        /// <summary>
        /// Convert Raw value to real value.
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        public virtual double RawDataToRealValue(params object[] rawData) {
            // Only the first element is converted; the rest are ignored and an empty array throws
            // IndexOutOfRangeException.
            return RawDataToRealValue(rawData[0]);
        }

        /// <summary>
        /// Convert real value to raw value.
        /// </summary>
        /// <param name="realValue"></param>
        /// <returns></returns>
        public abstract object RealToRawDataValue(object realValue);

        /// <summary>
        /// Convert real value to raw value.
        /// </summary>
        /// <param name="realValue"></param>
        /// <returns></returns>
        public virtual object RealToRawDataValue(params object[] realValue) {
            // Same rule as above: only realValue[0] counts.
            return RealToRawDataValue(realValue[0]);
        }

        /// <summary>
        /// Minimum raw data value possible to represent
        /// </summary>
        public abstract object MinimumRawData { get; }

        /// <summary>
        /// Maximum raw data value possible to represent
        /// </summary>
        public abstract object MaximumRawData { get; }

        /// <summary>
        /// Minimum real value possible to represent (is calculated from MinimumRawData)
        /// </summary>
        public virtual object MinimumReal {
            // Derived by converting the raw limit each time, so a nonlinear conversion still gives
            // the matching real limit.
            get { return RawDataToRealValue(this.MinimumRawData); }
        }

        /// <summary>
        /// Maximum real value possible to represent (is calculated from MaximumRawData)
        /// </summary>
        public virtual object MaximumReal {
            get { return RawDataToRealValue(this.MaximumRawData); }
        }
    }
}
