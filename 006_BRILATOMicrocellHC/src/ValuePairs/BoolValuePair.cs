using BRILATO.MicrocellHC.Modbus;

namespace BRILATO.MicrocellHC.ValuePairs
{
    /// <summary>
    /// Value pair for reading and writing a simple 16-bit boolian value.
    /// </summary>
    public class BoolValuePair : ValuePair<bool>
    {
        public BoolValuePair(ModbusRTUProtocol protocol, ushort registerIndex)
            : base(protocol, registerIndex)
        { }

        public override bool Get()
        {
            // Only a raw 1 reads as true; 0, 2 or any other value reads false.
            return this.Protocol.ReadUshort(this.Register) == 1;
        }

        public override void Set(bool value)
        {
            this.Protocol.WriteUshort(this.Register, value ? (ushort)1 : (ushort)0);
        }
    }
}
