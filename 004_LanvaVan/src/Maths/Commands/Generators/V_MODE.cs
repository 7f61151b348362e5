/*
 * Internal mode codes, CV 1 and LSV 2; zero names no member.
 */
namespace LanvaVan.Maths.Commands.Generators
{
    internal enum V_MODE { CV = 0x1, LSV = 0x2 }
}
