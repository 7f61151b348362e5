using LanvaVan.Renteria.RenteriaHardware;
namespace LanvaVan.Renteria.AutolabHardware
{
    /// <summary>
    /// Properties zu einem Modul vom Typ DIO48. Der ModuleRole ist auf den "DAC-Ausgang" gesetzt.
    /// </summary>
    public class DioModuleProperties : RenteriaModuleProperties
    {
        /// <summary>
        /// Standard-Konstruktor ohne Angabe von ModuleType. Initialisiert diese Instanz auf ModuleType vom Typ DIO48.
        /// </summary>
        public DioModuleProperties()
        {
            this.RenteriaModule = RenteriaModule.DIO48;
            // DIO48 modules also report ModuleRole.Dac, the same role as a DAC164.
            this.ItemRoleAsModuleRole = ModuleRole.Dac;
        }
    }
}
