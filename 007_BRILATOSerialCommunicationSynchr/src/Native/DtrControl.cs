namespace BRILATO.SerialCommunication.Native
{
    /// <summary>
    /// DCB fDtrControl values (DTR_CONTROL_DISABLE to DTR_CONTROL_HANDSHAKE).
    /// </summary>
    internal enum DtrControl : uint
    {
        Disable = 0,
        Enable = 1,
        Handshake = 2,
    }
}
