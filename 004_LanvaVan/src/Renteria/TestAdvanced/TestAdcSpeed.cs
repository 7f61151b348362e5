/*
 * Measures embedded ADC conversions for a pair of channel and gain settings. The five-argument
 * MeasureSpeed packs both settings into one int and sends it, together with the count, to
 * advanced-test value index 1. The parameterless MeasureSpeed uses the properties and divides the
 * returned total by Count. MeasureAdcSpeed stores that average when it is set.
 */
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace LanvaVan.Renteria.TestAdvanced
{
    /// <summary>
    /// 
    /// </summary>
    public class TestAdcSpeed : TestAdvBase
    {
        /// <summary>
        /// The last average stored by the MeasureAdcSpeed setter, which is 0 until the setter first
        /// runs.
        /// </summary>
        double _measuredAdcSpeed;
        /// <summary>
        /// 
        /// </summary>
        /// <param name="connection"></param>
        public TestAdcSpeed(RenteriaConnection connection)
            : base(connection)
        {
            Channel1 = 1;
            Channel1_Gain = ADCGain.Gain_10;
            Channel2 = 2;
            Channel2_Gain = ADCGain.Gain_100;
            Count = 100;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="count"></param>
        /// <param name="channel1"></param>
        /// <param name="gain1"></param>
        /// <param name="channel2"></param>
        /// <param name="gain2"></param>
        /// <returns></returns>
        public int MeasureSpeed(int count, int channel1, ADCGain gain1, int channel2, ADCGain gain2)
        {
            // Each value must fit in 0 to 255, or Convert.ToByte throws OverflowException.
            // BitConverter uses the machine byte order, so on a little-endian host channel1 ends
            // up in the lowest byte and gain2 in the highest.
            Int32 intList = BitConverter.ToInt32(new List<byte>() { Convert.ToByte(channel1), Convert.ToByte(gain1), Convert.ToByte(channel2), Convert.ToByte(gain2) }.ToArray(), 0);

            EmbValue argument = new EmbValue(count, intList);
            // Handle 0 is passed, and this GetValue overload makes the call while holding a lock
            // on the function call layer.
            return GetValue(1, 0, argument).intVal;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public double MeasureSpeed()
        {
            // For example, a total of 2500 with Count 100 gives 25.0. A Count of 0 gives infinity
            // or NaN instead of throwing.
            return Convert.ToDouble(MeasureSpeed(Count, Channel1, Channel1_Gain, Channel2, Channel2_Gain)) / Convert.ToDouble(Count);
        }
        /// <summary>
        /// 
        /// </summary>
        [Editor(typeof(ExecuteMethodUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Obsolete("For debugging/development only", error: true)]
        [Description("The conversion time per 1 ad conversion in µs.")]
        public double MeasureAdcSpeed
        {
            get { return _measuredAdcSpeed; }
            // The assigned value is ignored, and each set runs a new measurement.
            set { _measuredAdcSpeed = MeasureSpeed(); }
        }
        /// <summary>
        /// 
        /// </summary>
        [Description("Channel for conversion 1.")]
        public int Channel1 { get; set; }
        /// <summary>
        /// 
        /// </summary>
        [Description("Gain for conversion 1.")]
        public ADCGain Channel1_Gain { get; set; }
        /// <summary>
        /// 
        /// </summary>
        [Description("Channel for conversion 2.")]
        public int Channel2 { get; set; }
        /// <summary>
        /// 
        /// </summary>
        [Description("Gain for conversion 2.")]
        public ADCGain Channel2_Gain { get; set; }
        /// <summary>
        /// 
        /// </summary>
        [Description("Total number of conversion to measure")]
        public int Count { get; set; }
    }
}
