namespace BRILATO.SerialCommunication.Native
{
    /// <summary>
    /// DCB parity values (NOPARITY to SPACEPARITY).
    /// </summary>
    internal enum NativeParity : byte
    {
        None = 0,
        Odd = 1,
        Even = 2,
        Mark = 3,
        Space = 4,
    }
}
