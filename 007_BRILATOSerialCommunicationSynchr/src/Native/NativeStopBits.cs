namespace BRILATO.SerialCommunication.Native
{
    /// <summary>
    /// DCB stop bit values (ONESTOPBIT, ONE5STOPBITS, TWOSTOPBITS).
    /// </summary>
    internal enum NativeStopBits : byte
    {
        One = 0,
        OnePointFive = 1,
        Two = 2,
    }
}
