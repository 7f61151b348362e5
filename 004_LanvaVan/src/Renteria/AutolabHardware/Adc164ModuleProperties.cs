/*
 * Holds ADC164 module settings on top of the shared module properties. It adds a gain settling
 * time that starts at 40 and is carried along when merging with another ADC164 property set.
 */
using System.Xml.Serialization;
using LanvaVan.Utils;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.AutolabHardware
{
    public class Adc164ModuleProperties : RenteriaModuleProperties
    {
        IntSpecValue _gainSettlingTime = new IntSpecValue(40);

        public Adc164ModuleProperties()
        {
            this.RenteriaModule = LanvaVan.Renteria.RenteriaModule.ADC164;
            ItemRoleAsModuleRole = ModuleRole.Adc;
        }

        public IntSpecValue GainSettlingTime
        {
            get { return _gainSettlingTime; }
            set { _gainSettlingTime = value; }
        }


        /// <summary>
        /// Base fields merge first. Gain settling time merges only when the source is also an
        /// Adc164ModuleProperties; otherwise it keeps its current value.
        /// </summary>
        public override void Merge(RenteriaModuleProperties source)
        {
            base.Merge(source);
            if (source is Adc164ModuleProperties)
            {
               this.GainSettlingTime.Merge(((Adc164ModuleProperties)source).GainSettlingTime);
            }
        }
    }
}
