/*
 * Exposes an ADC750r4 module's memory size as an enum property for a property grid. The value is
 * stored as the enum's name string under the "MemorySize" key of the wrapped module properties,
 * and reading creates that entry with Internal_1Mb when it is absent.
 */
using System;
using LanvaVan.Renteria.AutolabHardware;
using System.ComponentModel;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.AutolabHardware
{
    internal class Adc750r4PropertyMapper : PropertyMapper
    {
        private const string id1 = "MemorySize";

        public Adc750r4PropertyMapper(RenteriaModuleProperties moduleProperties)
            : base(moduleProperties)
        {

        }

        [DisplayName("Internal memory size")]
        public HAdc750r4.MemorySizeType MemorySize
        {
            get
            {
                string memString = this.GetOrCreateKvp<string>(id1, HAdc750r4.MemorySizeType.Internal_1Mb.ToString()).Value;
                // A stored string that names no member of MemorySizeType makes Enum.Parse throw.
                return (HAdc750r4.MemorySizeType)Enum.Parse(typeof(HAdc750r4.MemorySizeType), memString);
            }
            set
            {
                this.RenteriaModuleProperties.GetKeyValuePairXml<string>(id1).Value = value.ToString();
                this.SetDirty();
            }
        }
    }    
}
