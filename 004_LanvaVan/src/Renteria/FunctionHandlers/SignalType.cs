namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// Function ids of function handlers that run asynchronously and create their embedded object
    /// through their own class rather than through the function id.
    /// </summary>
    public static class SignalType
    {
        /// <summary>
        /// The id their embedded object is created with (EPotentiometricStrippingAnalysis passes 0).
        /// </summary>
        public const int Async = 0;
    }
}
