namespace BRILATO.SerialCommunication
{
    /// <summary>
    /// Stop bits of each frame; numbered as System.IO.Ports.StopBits.
    /// </summary>
    public enum StopBits
    {
        None = 0,
        One = 1,
        Two = 2,
        OnePointFive = 3,
    }
}
