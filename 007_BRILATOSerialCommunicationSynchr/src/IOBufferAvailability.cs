namespace BRILATO.SerialCommunication
{
    /// <summary>
    /// Bytes waiting in the driver's receive and transmit queues at the time of the query.
    /// </summary>
    public struct IOBufferAvailability
    {
        public IOBufferAvailability(uint bytesToRead, uint bytesToWrite)
        {
            this.BytesToRead = bytesToRead;
            this.BytesToWrite = bytesToWrite;
        }

        /// <summary>
        /// Gets the number of received bytes not yet read.
        /// </summary>
        public uint BytesToRead { get; }

        /// <summary>
        /// Gets the number of bytes not yet transmitted.
        /// </summary>
        public uint BytesToWrite { get; }
    }
}
