/*
 * Reads and writes the control mode as one ushort register, casting between the raw number and the
 * ControlMode enum.
 */
using BRILATO.MicrocellHC.Modbus;

namespace BRILATO.MicrocellHC.ValuePairs
{
    /// <summary>
    /// Value pair for reading and writing a <see cref="ControlMode"/>.
    /// </summary>
    public class ControlModeValuePair : ValuePair<ControlMode>
    {
        public ControlModeValuePair(ModbusRTUProtocol protocol, ushort registerIndex) 
            : base(protocol, registerIndex)
        { }

        public override ControlMode Get()
        {
            var value = this.Protocol.ReadUshort(this.Register);

            // Only raw values 0 to 2 are accepted; anything larger raises MicrocellHCException
            // instead of producing an undefined enum value.
            if (value > 2)
                throw new MicrocellHCException($"Invalid control mode value: {value}");
            else
                return (ControlMode)value;
        }

        public override void Set(ControlMode value)
        {
            // The enum is cast straight to ushort, with no range check before writing.
            this.Protocol.WriteUshort(this.Register, (ushort)value);
        }
    }
}
