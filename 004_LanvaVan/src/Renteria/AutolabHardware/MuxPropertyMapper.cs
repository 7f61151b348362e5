/*
 * Exposes a multiplexer module's channel count as an int stored under "MaxNrOfChannels" in the
 * module properties, editable in a property grid.
 */
using System.ComponentModel;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.AutolabHardware
{
    internal class MuxPropertyMapper : PropertyMapper
    {
        private const string id1 = "MaxNrOfChannels";

        public MuxPropertyMapper(RenteriaModuleProperties moduleProperties)
            : base(moduleProperties)
        {
        }

        [DisplayName("Number of channels")]
        public int MaxNrOfChannels
        {
            get
            {
                // An unset count is created and read back as 6.
                return this.GetOrCreateKvp<int>(id1, 6).Value;
            }
            set
            {
                this.RenteriaModuleProperties.GetKeyValuePairXml<int>(id1).Value = value;
                this.SetDirty();
            }
        }
    }
}
