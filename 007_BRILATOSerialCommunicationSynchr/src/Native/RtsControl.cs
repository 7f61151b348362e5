namespace BRILATO.SerialCommunication.Native
{
    /// <summary>
    /// DCB fRtsControl values (RTS_CONTROL_DISABLE to RTS_CONTROL_TOGGLE).
    /// </summary>
    internal enum RtsControl : uint
    {
        Disable = 0,
        Enable = 1,
        Handshake = 2,
        Toggle = 3,
    }
}
