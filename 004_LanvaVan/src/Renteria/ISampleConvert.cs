namespace LanvaVan.Renteria
{
    /// <summary>
    /// Measured samples and setpoints are converted along separate paths, and each path has its own
    /// raw converter.
    /// </summary>
    public interface ISampleConvert
    {
        /// <summary>
        /// Converts sample value in real value
        /// </summary>
        /// <param name="rawSample"></param>
        /// <returns></returns>
        double SampleToRealValue(object rawSample);
        /// <summary>
        /// params overloads take several raw arguments when one value is not enough to convert.
        /// </summary>
        double SampleToRealValue(params object[] rawSampleArgs);
        /// <summary>
        /// Converts real value in sample value
        /// </summary>
        /// <param name="realValue"></param>
        /// <returns></returns>
        object RealToSampleValue(object realValue);
        object RealToSampleValue(params object[] realSampleArgs);

        /// <summary>
        /// Converts setpoint sample value in real value
        /// </summary>
        /// <param name="rawSample"></param>
        /// <returns></returns>
        double SetpointToRealValue(object rawSample);
        double SetpointToRealValue(params object[] rawSampleArgs);
        /// <summary>
        /// Converts real value to setpoint sample value 
        /// </summary>
        /// <param name="realValue"></param>
        /// <returns></returns>
        object RealToSetpointValue(object realValue);
        object RealToSetpointValue(params object[] realSampleArgs);

        /// <summary>
        /// These expose the raw converters behind the setpoint path and the sample path.
        /// </summary>
        IRawDataConvert SetpointDataConvert { get; }
        IRawDataConvert SampleDataConvert { get; }
    }
}
