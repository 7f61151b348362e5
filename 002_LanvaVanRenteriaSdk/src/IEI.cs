/*
 * Declares the EI contract: settable Mode, Bandwidth, CurrentRange, cell on/off and Setpoint,
 * read-only Potential, PotentialApplied and Current readings, overload and oscillation flags, and
 * a Sampler.
 */
using LanvaVan.Shared;

namespace LanvaVan.Renteria.Sdk
{
    public interface IEI
    {
        EI.EIBandwidth Bandwidth { get; set; }
        bool Cell { get; }
        EI.EICellOnOff CellOnOff { get; set; }
        double Current { get; }
        bool CurrentOverload { get; }
        EI.EICurrentRange CurrentRange { get; set; }
        string[] EiStatusSupportedFor { get; }
        bool EnableDsgInput { get; set; }
        bool ManualCellSwitch { get; }
        EI.EIMode Mode { get; set; }
        bool Oscillation { get; }

        double Potential { get; }
        double PotentialApplied { get; }

        bool PotentialOverload { get; }

        Sampler Sampler { get; }
        double Setpoint { get; set; }
        bool TemperatureOverload { get; }
    }

}
