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
        USB_IF041 = 5
    }
}
