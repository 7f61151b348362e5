/*
 * Identifies the controller model by comparing one read-only register against three known codes.
 * Any other code yields ControllerType.Unknown rather than an exception.
 */
using BRILATO.MicrocellHC.Modbus;

namespace BRILATO.MicrocellHC.ValuePairs
{
    /// <summary>
    /// Value pair for reading a <see cref="ControllerType"/>.
    /// </summary>
    public class ReadOnlyControllerTypeValuePair : ReadOnlyValuePair<ControllerType>
    {
        public ReadOnlyControllerTypeValuePair(ModbusRTUProtocol protocol, ushort registerIndex) 
            : base(protocol, registerIndex)
        { }

        public override ControllerType Get()
        {
            var value = this.Protocol.ReadUshort(this.Register);
            
            if (value == 0xE260)
                return ControllerType.ET3216;
            if (value == 0x2480)
                return ControllerType.ET2408;
            if (value == 0x2460)
                return ControllerType.ET2416;

            // Every unmatched code ends here, so callers must handle Unknown.
            return ControllerType.Unknown;
        }
    }
}
