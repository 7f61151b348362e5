namespace LanvaVan.Renteria
{
    /// <summary>
    /// SystatLED colors for blinking SYSTAT led.
    /// Byte values: Orange 0x0c is Green 0x04 and Red 0x08 combined.
    /// The LED colour uses bits 2-3 (mask 12) of the Systat register; the enum values equal those
    /// bit patterns.
    /// </summary>
    public enum SystatLedColor : byte
    {
        /// <summary>
        /// LED is turned off.
        /// </summary>
        Off = 0x00,
        Green = 0x04,
        Red = 0x08,
        Orange = 0x0c
    }
}
