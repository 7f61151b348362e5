/*
 * Internal technique codes numbered 1 to 9; zero names no member of ITechnique.
 */
namespace LanvaVan.Maths.Commands.Generators
{
    internal enum ITechnique { EA = 0x1, CV = 0x2, CX = 0x3, ECD = 0x4, PSA = 0x5, SAS = 0x6, ECN = 0x7, CLOCK = 0x8, PLATE = 0x9 }
}
