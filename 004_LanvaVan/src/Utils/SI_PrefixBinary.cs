/*
 * Binary prefixes stored as powers of two: Ki 10 means 1024, Mi 20 means 1048576.
 */
namespace LanvaVan.Utils
{
    public enum SI_PrefixBinary : ushort
    {
        None = 0,
        Ki = 10, // base 2, kibi
        Mi = 20,
        Gi = 30,
        Ti = 40,
        Pi = 50,
        Ei = 60
    }
}
