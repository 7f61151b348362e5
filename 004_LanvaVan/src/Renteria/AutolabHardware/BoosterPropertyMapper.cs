/*
 * Lets a property grid pick the DIO connector group a booster module uses, keeping the choice as
 * the enum's name string under "DioGroup" in the module properties.
 */
using System;
using System.ComponentModel;
using LanvaVan.Renteria.AutolabHardware;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.AutolabHardware
{
    class BoosterPropertyMapper : PropertyMapper
    {
        private const string id0 = "DioGroup";

        public BoosterPropertyMapper(RenteriaModuleProperties moduleProperties)
            : base(moduleProperties)
        {
        }

        [DisplayName("DIO connector")]
        public DioGroup Group
        {
            get
            {
                // Reading first adds the entry with P1 when the key is missing, so the setter's
                // lookup finds it afterward.
                string groupString = this.GetOrCreateKvp<string>(id0, DioGroup.P1.ToString()).Value;
                return (DioGroup)Enum.Parse(typeof(DioGroup), groupString);

            }
            set
            {
                this.RenteriaModuleProperties.GetKeyValuePairXml<string>(id0).Value = value.ToString();
                this.SetDirty();
            }
        }
    }
}
