namespace BRILATO.SerialCommunication.Native
{
    /// <summary>
    /// Windows system error codes the port tests for.
    /// </summary>
    internal static class NativeErrors
    {
        public const int ERROR_INSUFFICIENT_BUFFER = 122;
    }
}
