using LanvaVan.Renteria.RenteriaHardware;
namespace LanvaVan.Renteria.AutolabHardware
{
    /// <summary>
    /// Properties zu einem Modul vom Typ DAC164. Der ModuleRole ist auf den Wert "DAC-Ausgang" gesetzt.
    /// </summary>
    public class Dac164ModuleProperties : RenteriaModuleProperties
    {
        /// <summary>
        /// 9 is the starting settling time until a Merge overwrites it.
        /// </summary>
        private IntSpecValue _settlingTime = new IntSpecValue(9);
        
        /// <summary>
        /// Standard-Konstruktor ohne Angabe von ModuleType. Initialisiert diese Instanz auf ModuleType vom Typ DAC.
        /// </summary>
        public Dac164ModuleProperties()
        {
            this.RenteriaModule = RenteriaModule.DAC164;
            this.ItemRoleAsModuleRole = ModuleRole.Dac;
        }


        public IntSpecValue SettlingTime
        {
            get { return _settlingTime; }
            set { _settlingTime = value; }
        }


        /// <summary>
        /// Always merges the base data, and SettlingTime only when source is a DAC164. A null
        /// source reaches base.Merge unchecked.
        /// </summary>
        public override void Merge(RenteriaModuleProperties source)
        {
            base.Merge(source);
            if (source is Dac164ModuleProperties)
            {
                this.SettlingTime.Merge(((Dac164ModuleProperties)source).SettlingTime);
            }
        }
    }
}
