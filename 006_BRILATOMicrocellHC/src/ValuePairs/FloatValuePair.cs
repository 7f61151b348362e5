using BRILATO.MicrocellHC.Modbus;

namespace BRILATO.MicrocellHC.ValuePairs
{
    /// <summary>
    /// A value pair for reading and writing a Eurotherm-style float-number.
    /// </summary>
    public class FloatValuePair : ValuePair<float>
    {
        public FloatValuePair(ModbusRTUProtocol protocol, ushort registerIndex) 
            : base(protocol, registerIndex)
        { }

        public override float Get()
        {
            // The register is a float index. ReadFloat turns it into a two-register address above
            // 32768.
            return this.Protocol.ReadFloat(this.Register);
        }

        public override void Set(float value)
        {
            this.Protocol.WriteFloat(this.Register, value);
        }
    }
}
