using BRILATO.MicrocellHC.Modbus;

namespace BRILATO.MicrocellHC.ValuePairs
{
    /// <summary>
    /// Value pair for reading and writing an unsigned 16-bit integer (ushort).
    /// </summary>
    public class UshortValuePair : ValuePair<ushort>
    {
        public UshortValuePair(ModbusRTUProtocol protocol, ushort registerIndex)
            : base(protocol, registerIndex)
        { }

        public override ushort Get()
        {
            // The register is the raw Modbus address, unlike float pairs, whose index is
            // translated.
            return this.Protocol.ReadUshort(this.Register);
        }

        public override void Set(ushort value)
        {
            this.Protocol.WriteUshort(this.Register, value);
        }
    }
}
