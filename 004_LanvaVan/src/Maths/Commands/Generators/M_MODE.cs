/*
 * Internal mode codes, potentiostat 1 and galvanostat 2; zero names no member.
 */
namespace LanvaVan.Maths.Commands.Generators
{
    internal enum M_MODE { POTENTIOSTAT = 0x1, GALVANOSTAT = 0x2 }
}
