using BRILATO.MicrocellHC.Modbus;

namespace BRILATO.MicrocellHC.ValuePairs
{
    /// <summary>
    /// Value pair for reading a 16-bit boolean value.
    /// </summary>
    public class ReadOnlyBoolValuePair : ReadOnlyValuePair<bool>
    {
        public ReadOnlyBoolValuePair(ModbusRTUProtocol protocol, ushort registerIndex)
            : base(protocol, registerIndex)
        { }

        public override bool Get()
        {
            // Only a raw 1 reads as true; any other value reads false.
            return this.Protocol.ReadUshort(this.Register) == 1;
        }
    }
}
