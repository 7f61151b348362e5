using System.Runtime.InteropServices;

namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// Wraps the DAC module; each call writes one channel.
    /// </summary>
    [ComDefaultInterface(typeof(IDAC))]
    [ClassInterface(ClassInterfaceType.None)]
    public class DAC : EcoObjectBase<HDac164>, IDAC
    {
        public DAC(HDac164 hDAC_eco)
            : base(hDAC_eco)
        {
        }

        public void SetDac(int channel, double voltage)
        {
            EcoObject.Dac164.WriteVoltage(channel, voltage);
        }
    }
}
