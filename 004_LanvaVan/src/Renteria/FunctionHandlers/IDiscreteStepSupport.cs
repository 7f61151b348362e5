/*
 * Implemented by objects that report a discrete step through GetDiscreteStep.
 */
namespace LanvaVan.Renteria.FunctionHandlers
{
    public interface IDiscreteStepSupport
    {
        double GetDiscreteStep();
    }
}
