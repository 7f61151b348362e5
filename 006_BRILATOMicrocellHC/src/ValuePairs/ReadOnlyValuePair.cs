using BRILATO.MicrocellHC.Modbus;

namespace BRILATO.MicrocellHC.ValuePairs
{
    /// <summary>
    /// Base abstract class for a readonly value pair of a specific type.
    /// </summary>
    public abstract class ReadOnlyValuePair<T>
    {
        /// <summary>
        /// Separate from ValuePair&lt;T&gt; rather than its base, so a read-only pair cannot be
        /// passed where a writable one is expected. Every Get reads the device, because nothing is
        /// cached.
        /// </summary>
        private readonly ushort register;

        private readonly ModbusRTUProtocol protocol;

        public ReadOnlyValuePair(ModbusRTUProtocol protocol, ushort register)
        {
            this.register = register;
            this.protocol = protocol;
        }

        /// <summary>
        /// Gets the register index.
        /// </summary>
        public ushort Register { get { return this.register; } }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public abstract T Get();

        /// <summary>
        /// Gets the protocol.
        /// </summary>
        protected ModbusRTUProtocol Protocol { get { return this.protocol; } }
    }
}
