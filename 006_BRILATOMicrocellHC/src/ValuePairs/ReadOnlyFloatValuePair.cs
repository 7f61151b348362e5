/*
 * Exposes a two-register float parameter for reading only; Get goes through ReadFloat, so a failed
 * Modbus read surfaces as MicrocellHCException.
 */
using BRILATO.MicrocellHC.Modbus;

namespace BRILATO.MicrocellHC.ValuePairs
{
    /// <summary>
    /// Value pair for reading a Eurotherm-style float.
    /// </summary>
    public class ReadOnlyFloatValuePair : ReadOnlyValuePair<float>
    {
        public ReadOnlyFloatValuePair(ModbusRTUProtocol protocol, ushort registerIndex) 
            : base(protocol, registerIndex)
        { }

        public override float Get()
        {
            return this.Protocol.ReadFloat(this.Register);
        }
    }
}
