/*
 * Direction of an access: read or write.
 */
namespace LanvaVan.Renteria.AutolabHardware
{
    public enum ReadWrite
    {
        Read,
        Write
    }
}
