using System.Runtime.InteropServices;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// Wraps the BA (bipotentiostat/array) module of the instrument.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class BAModule : EcoObjectBase<HBAModule>
    {
        public BAModule(HBAModule hBAModule_eco)
            : base(hBAModule_eco)
        {
        }
    }
}
