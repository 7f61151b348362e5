/*
 * Controller calculation holding Input and Output values, a gain PGain, a sampling frequency, and
 * a DoCalculation step.
 */
namespace LanvaVan.Utils
{
    public interface IProcessControllerCalculation
    {
        double Input { get; set; }
        double Output { get; set; }

        double PGain { get; set; }

        void DoCalculation();

        double SamplingFrequency { get; set; }
    }
}
