/*
 * A signal-module mapper whose C1 writes span every current range from the module's own highest
 * one. The base class instead starts the span at the fixed CR11_100uA.
 */
using LanvaVan.Utils;
using LanvaVan.Renteria.RenteriaHardware;

namespace LanvaVan.Renteria.AutolabHardware
{
    internal class FullRangeSignalModulePropertyMapper : SignalModulePropertyMapper
    {
        public FullRangeSignalModulePropertyMapper(SignalModuleProperties moduleProperties) : base(moduleProperties) { }

        protected override CurrentRange HighestC1CurrentRange
        {
            get
            {
                return SignalModuleProperties.Currentrange_Highest.CurrentRange;
            }
        }
    }

}
