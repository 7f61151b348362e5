namespace LanvaVan.Renteria
{
    /// <summary>
    /// Byte values: Orange 0x0c is Green 0x04 and Red 0x08 combined.
    /// </summary>
    public enum SystatLedColor : byte
    {
        Off = 0x00,
        Green = 0x04,
        Red = 0x08,
        Orange = 0x0c
    }
}
