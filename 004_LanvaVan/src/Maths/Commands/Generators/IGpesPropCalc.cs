/*
 * Internal single-method contract turning a uint argument named next into a double.
 */
namespace LanvaVan.Maths.Commands.Generators
{
    internal interface IGpesPropCalc
    {
        double Calc(uint next);
    }
}
