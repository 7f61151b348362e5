/*
 * Select codes for local devices on ATS modules. Each name pairs a device kind with its module.
 * The codes are all distinct, so each value maps back to exactly one member.
 */
namespace LanvaVan.Renteria.Ats
{
    public enum ATSLocalDeviceSelect
    {
        EEProm_InstrumentAdc750r5 = 0x02,

        TrimdacSelect_uAutIIIAdc750r5 = 0x20,
        TrimdacSelect_BAModule = 0x32,

        Digipot_AD5262_Scan250 = 0x24,

        Digipot_DacSystat = 0x10,
        IDbyte_Systat = 0x03,

        TrimdacSelect_PowerPStat = 58,  //0x3a,    
        DigipotSelect_PowerPStat = 59,  //0x3b,  				
        IrCompDacSelect_PowerPStat = 57, //0x39,

        Digipot12_AD5262_ECI10M_E = 0x05,
        Digipot34_AD5262_ECI10M_E = 0x06,

        ParameterMemory_ECI10M_E = 0x04
    }
}
