/*
 * Roles a module can have. The members take implicit values from 0 upward, so inserting or
 * reordering members changes the numbers that a serialized value holds.
 */
using System;

namespace LanvaVan.Renteria
{
    [Serializable]
    public enum ModuleRole
    {
        MainModule,
        Dac,
        Adc,
        Fra,
        HighSpeedAdc,
        ElectroChemInterface,
        Setpoint,
        RawProperty,
        CalcProperty,
        ECD,
        ScanGen,
        Booster,
        External,
        Unknown,
        Dio,
        Eqcm,
        BipotArray,
        pX1000,
        Ecn,
        Mux,
        Mde,
        Filter,
        Integrator,
        Cba,
        DacCba,
        /// <summary>Main DAC40 module; required by the ECD cyclic voltammetry profile.</summary>
        MainDac40,
    }
}
