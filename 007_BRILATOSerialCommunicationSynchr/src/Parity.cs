namespace BRILATO.SerialCommunication
{
    /// <summary>
    /// Parity bit of each frame; numbered as System.IO.Ports.Parity, so settings stored as those
    /// numbers convert directly.
    /// </summary>
    public enum Parity
    {
        None = 0,
        Odd = 1,
        Even = 2,
        Mark = 3,
        Space = 4,
    }
}
