using System.ComponentModel;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Values are implicit by position, so a member added before None shifts None's value.
    /// </summary>
    [TypeConverter(typeof(SystemSignalTypeConverter))]
    public enum SystemSignal
    {
        Current,
        Potential,
        PotentialDivX,
        ACCurrent,
        DCCurrent,
        ACPotential,
        DCPotential,
        OffsetSetpoint,
        FastSetpoint,
        ACSetpoint,
        DsgSetpoint,
        EextSetpoint,
        EScangenSetpoint,
        SetpointApplied,
        MeasuredCharge,
        CalculatedCharge,
        PotentialEBuf,
        Time,
        Index,
        External1,
        External2,
        FraDCOffset1,
        FraDCOffset2,
        FraDsgOut,
        ScanNumber,
        Temperature,
        pX,
        pH,
        CurrentEcd,
        CurrentFI20,
        Integrator,
        CurrentPowerPStat,
        /// <summary>
        /// None marks no signal; it is not the default, because Current is 0.
        /// </summary>
        None,
        /// <summary>cycle position signal, first auto-link choice of the cycle plots</summary>
        Controller_Enum_CyclePosition,
        /// <summary>tau values of the Q+/Q- analysis</summary>
        TauArray,
        /// <summary>counter electrode signal; fallback of the increment-with-signal command</summary>
        CE,
        /// <summary>charge signal looked for by the charge analysis</summary>
        Charge
    }
}
