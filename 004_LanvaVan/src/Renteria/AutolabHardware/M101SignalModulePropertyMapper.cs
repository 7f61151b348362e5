/*
 * A current-follower mapper built from the module's properties and the fixed CR10_1mA current
 * range.
 */
using LanvaVan.Renteria.RenteriaHardware;
namespace LanvaVan.Renteria.AutolabHardware
{
    internal class M101SignalModulePropertyMapper : CurrentFollowerPropertyMapper
    {
        public M101SignalModulePropertyMapper(SignalModuleProperties moduleProperties) : 
            base(moduleProperties, LanvaVan.Utils.CurrentRange.CR10_1mA) { }
    }
}
