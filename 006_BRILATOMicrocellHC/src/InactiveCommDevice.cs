namespace BRILATO.MicrocellHC
{
    /// <summary>
    /// A device which does nothing, to be attached to a controller that hasn't been initialized.
    /// </summary>
    internal class InactiveCommDevice : ICommDevice
    {
        /// <summary>
        /// Reports false, so callers can test for a missing device without triggering the
        /// exceptions that Read and Write throw.
        /// </summary>
        public bool IsConnected()
        {
            // never connected
            return false;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            throw new MicrocellHCException("This device can't read data. Is MicrocellHCController initialized?");
        }

        public void Write(byte[] buffer, int offset, int length)
        {
            throw new MicrocellHCException("This device can't write data. Is MicrocellHCController initialized?");
        }
    }
}
