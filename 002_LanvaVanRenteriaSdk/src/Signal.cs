using System.Runtime.InteropServices;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// Wraps one signal (a property of the instrument). Value is read from the property on every
    /// access, so it shows what the sampler last sampled.
    /// </summary>
    [ComDefaultInterface(typeof(ISignal))]
    [ClassInterface(ClassInterfaceType.None)]
    public class Signal : EcoObjectBase<HProperty>, ISignal
    {
        public Signal(HProperty hProperty_eco)
            : base(hProperty_eco)
        {
        }

        public double Value
        {
            get
            {
                return EcoObject.Value;
            }
        }
    }
}
