using BRILATO.MicrocellHC.Modbus;

namespace BRILATO.MicrocellHC.ValuePairs
{
    /// <summary>
    /// Base abstract class for a value pair of a specific type.
    /// </summary>
    public abstract class ValuePair<T>
    {
        /// <summary>
        /// Register and protocol are fixed for the pair's life. Nothing is cached: each Get and Set
        /// goes through the protocol, and a Modbus error comes back as MicrocellHCException.
        /// </summary>
        private readonly ushort register;

        private readonly ModbusRTUProtocol protocol;

        public ValuePair(ModbusRTUProtocol protocol, ushort register)
        {
            this.register = register;
            this.protocol = protocol;
        }

        /// <summary>
        /// Gets the register number.
        /// </summary>
        public ushort Register { get { return this.register; } }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public abstract T Get();

        /// <summary>
        /// Sets the value.
        /// </summary>
        public abstract void Set(T value);

        /// <summary>
        /// Gets the modbus protocol.
        /// </summary>
        protected ModbusRTUProtocol Protocol { get { return this.protocol; } }
    }
}
