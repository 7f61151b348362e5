/*
 * Module type codes for ATS modules, as used by IRWAts.ModuleType. Codes 1, 2 and 16 to 63 have no
 * member, and Error is 0xFF.
 */
namespace LanvaVan.Renteria.Ats
{
    public enum ATSModuleType
    {
        MainInstrument = 0,
        Adc750r5 = 3,
        Scan250 = 4,
        EQCM = 5,
        BA = 6,
        Adc10M = 7,
        pX1000 = 8,
        IA = 9,
        ECI10M_I = 10,
        PGxxxDig = 11,
        Reserved = 12,
        SwitchBox = 13,
        AutoDummy = 14,
        ECI10M_E = 15,
        PowerPStat = 64, //PowerPStat etc ATS module 0x40
        Error = 0xFF
    }
}
