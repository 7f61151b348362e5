/*
 * Declares a manually driven FRA command: Frequency, Amplitude, WaveType and the minimum
 * integration time and cycles are set, Start runs it, and the Frequecies, Real, Imaginary, Modulus
 * and Phase arrays are read back.
 */
using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    public enum FraWaveType
    {
        Sine = 0,
        MultiSine5 = 1,
        MultiSine15 = 3
    }

    public interface IFraManualControlCommand : IFraCommand
    {
        double Frequency { get; set; }
        double Amplitude { get; set; }
        FraWaveType WaveType { get; set; }
        double MinimumIntegrationTime { get; set; }
        int MinimumIntegrationCycles { get; set; }
        void Start();

        //command result
        double[] Frequecies { get; }
        double[] Real { get; }
        double[] Imaginary { get; }
        double[] Modulus { get; }
        double[] Phase { get; }
    }
}
