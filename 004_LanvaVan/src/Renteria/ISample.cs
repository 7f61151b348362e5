/*
 * A sample with a numeric value that can be turned into a byte array.
 */
namespace LanvaVan.Renteria
{
    public interface ISample
    {
        double Value { get; }
        byte[] ToByteArray();
    }
}
