/*
 * Stores an I20 module's calibration factor as a double under the "Calibration1" key of the module
 * properties and shows it in a property grid.
 */
using LanvaVan.Renteria.AutolabHardware;
using System.ComponentModel;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.AutolabHardware
{
    internal class I20PropertyMapper : PropertyMapper
    {
        private const string id1 = "Calibration1";

        public I20PropertyMapper(RenteriaModuleProperties moduleProperties)
            : base(moduleProperties)         
        {
            
        }

        [DisplayName("Calibration factor")]
        public double CalibrationFactor
        {
            get
            {
                // Creates the entry with 1.0 on first read, so an unset factor reads as 1.0.
                return this.GetOrCreateKvp<double>(id1, 1.0).Value;
            }
            set
            {
                this.RenteriaModuleProperties.GetKeyValuePairXml<double>(id1).Value = value;
                this.SetDirty();
            }

        }

    }
}
