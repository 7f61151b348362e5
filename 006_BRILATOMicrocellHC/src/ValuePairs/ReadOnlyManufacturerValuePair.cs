using BRILATO.MicrocellHC.Modbus;

namespace BRILATO.MicrocellHC.ValuePairs
{
    /// <summary>
    /// Value pair for reading the <see cref="BRILATO.MicrocellHC.Manufacturer"/>.
    /// </summary>
    public class ReadOnlyManufacturerValuePair : ReadOnlyValuePair<Manufacturer>
    {
        public ReadOnlyManufacturerValuePair(ModbusRTUProtocol protocol, ushort registerIndex)
            : base(protocol, registerIndex)
        { }

        public override Manufacturer Get()
        {
            var value = this.Protocol.ReadUshort(this.Register);

            // Any other raw value gives Unknown rather than an exception, so an unexpected code
            // does not throw.
            if (value == 0x8000 || value == 500)  // either the manufacturer id or the unsuccessful modbus id 500
                return Manufacturer.Eurotherm;
            else
                return Manufacturer.Unknown;
        }
    }
}
