/*
 * Pairs an instrument serial number with the hardware setup file applied to it when connecting.
 */
namespace LanvaVan.Renteria.Sdk.MultiRenteria
{
    public class RenteriaConnectionData
    {
        public string SerialNr { get; set; }

        public string HardwareSetupFile { get; set; }
    }
}
