/*
 * Exposes one boolean to a property grid. It is stored as a named key-value entry on the module
 * properties and, when set, is mirrored onto the availability of the output with the potential
 * role.
 */
using System.ComponentModel;
using LanvaVan.Utils;
using System.Windows.Forms;
using LanvaVan.Utils.Controls;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.AutolabHardware
{
    internal class BAPropertyMapper : PropertyMapper
    {
        const string SupportPotentialMeasurement = "SupportPotentialMeasurement";

        public BAPropertyMapper(RenteriaModuleProperties moduleProperties)
            : base(moduleProperties)
        {
        }

        [DisplayName("Multi BA instrument")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool PotentialMeasurementSupport
        {
            get
            {
                // Reading creates the entry with false when it is missing, so an untouched module
                // shows the option off.
                return GetOrCreateKvp<bool>(SupportPotentialMeasurement, false).Value;
            }
            set
            {
                RenteriaModuleProperties.GetKeyValuePairXml<bool>(SupportPotentialMeasurement).Value = value;

                // The output's Available flag follows the setting and is flagged as overridden
                // before the mapper is marked dirty.
                OutputProperties op = RenteriaModuleProperties.FindOutputWithRole(SystemSignal.Potential.ToString());
                op.Available.BoolValue = value;
                op.Available.Override = true;
                SetDirty();
            }
        }
    }
}
