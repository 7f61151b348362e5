using System.Diagnostics.CodeAnalysis;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria {
    /// <summary>
    /// This is a class for accessing DAC (Digital to Analog Convertor) channels in a generic way
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")] 
    [System.Serializable]
    public class GetSetValueDac : GetSetValue<double>, IValueLimitsSupport{
        /// <summary>
        /// Defaults to channel 3. The HDac164 descriptor does not set Channel, so SetVoltage drives
        /// channel 3 unless this is changed.
        /// </summary>
        private int _channel = 3;

        /// <summary>
        /// Initializes a new instance of the <see cref="GetSetValueDac"/> class.
        /// </summary>
        /// <param name="target">The target device, this could be THE Dac164 connected to this value..</param>
        /// <param name="valueId">The value ID..</param>
        /// <param name="name">The (unique) name of this value in this target.</param>
        /// <param name="value">The value to be set..</param>
        public GetSetValueDac(HDac164 target, int valueId, string name, double value)
            : base(target, valueId, name) {
            ValueT = value;
        }

        /// <summary>
        /// Converts the DAC integer value to a real-word-double value.
        /// </summary>
        /// <param name="e">The embedded value.</param>
        /// <returns></returns>
        protected override double ConvertTo(EmbValue e) {
            // Only the high half is converted. The channel in the low half is ignored on read.
            return Dac164Convert.SetpointToRealValue(e.HighInt32Value);
        }

        /// <summary>
        /// Converts the real-world-double value to a DAC integer value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        protected override EmbValue ConvertFrom(double value) {
            // Same layout as Dac164GetSetValue.WriteWord: channel in the low half, raw word in the
            // high half. Values are not clamped here.
            int setPointValue = Dac164Convert.RealToSetpointValue(value);
            return new EmbValue {
                    HighInt32Value = setPointValue,
                    LowInt32Value = Channel
            };
        }

        /// <summary>
        /// Gets or sets the channel.
        /// </summary>
        /// <value>The channel.</value>
        public int Channel {
            get { return _channel; }
            set { _channel = value; }
        }

        #region Implementation member access
        /// <summary>
        /// Gets the HDac164.
        /// </summary>
        HDac164 HDac164 {get { return Target as HDac164; }}

        /// <summary>
        /// Gets the dac164 from the host side.
        /// </summary>
        /// <returns></returns>
        protected override EmbObjectBase GetIGetSetValueInterface() {
            return HDac164.Dac164.Dac164GetSetValue;
        }

        /// <summary>
        /// Limits come from Dac164Convert, so they follow the same conversion used by ConvertTo and
        /// ConvertFrom.
        /// </summary>
        ValueLimits IValueLimitsSupport.GetValueLimits() {
            return new ValueLimits<double> {
                MaximumT = System.Convert.ToDouble(new Dac164Convert().MaximumReal),
                MinimumT = System.Convert.ToDouble(new Dac164Convert().MinimumReal)
            };
        }
        #endregion Implementation member access
    }
}
