namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// Function ids of the function handlers that name theirs through this class.
    /// </summary>
    public static class FunctionType
    {
        /// <summary>
        /// Next to the linear sweep's 0x30105 in the scan group.
        /// </summary>
        public const int CyclicVoltammetry2 = 0x30106;
    }
}
