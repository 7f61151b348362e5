namespace LanvaVan.Renteria
{
    /// <summary>
    /// Values are not in name order: USB_IF041 is 5, after Unknown.
    /// </summary>
    public enum ProcessorType
    {
        ISA_IF020 = 0,
        USB_IF030 = 1,
        USB_IF040 = 2,
        USB_IF050 = 3,
        Unknown = 4,
        USB_IF041 = 5,
        /// <summary>EC03 embedded processor; the current-interrupt delay is shorter for it</summary>
        EC03 = 6,
        /// <summary>pc processor; the current-interrupt delay is shorter for it</summary>
        pc = 7,
        /// <summary>AC01 embedded processor; the current-interrupt delay is shorter for it</summary>
        AC01 = 8,
        /// <summary>memory-processor mode used to analyse where a timed sequence breaks</summary>
        Memory = 9
    }
}
