/*
 * Five baseline function shapes for fitting, with Exponential as the zero default.
 */
namespace LanvaVan.Maths.CurveFitting
{
    public enum BaselineFunctionType
    {
        Exponential,
        PolynomialKnownOrder,
        PolynomialUnknownOrder,
        Circle,
        ElectrochemicalCircleFit
    }

}
