namespace LanvaVan.Renteria
{
    /// <summary>
    /// Two-way conversion between raw data and real values, with bounds in both domains.
    /// </summary>
    public interface IRawDataConvert
    {
        /// <summary>
        /// Converts rawdata value in real value
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        double RawDataToRealValue(object rawData);
        double RawDataToRealValue(params object[] rawData);
        /// <summary>
        /// Converts real value in raw value
        /// </summary>
        /// <param name="realValue"></param>
        /// <returns></returns>
        object RealToRawDataValue(object realValue);
        object RealToRawDataValue(params object[] realValue);

        /// <summary>
        /// Bounds are object-typed because the raw type is per implementation; cast accordingly.
        /// </summary>
        object MinimumRawData { get; }
        object MaximumRawData { get; }
        object MinimumReal { get; }
        object MaximumReal { get; }
    }
}
