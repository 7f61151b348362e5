namespace BRILATO.MicrocellHC
{
	/// <summary>
	/// Wrapper around a serial /bluetooth port to support both Windows and iOS deployment
	/// </summary>
    public interface ICommDevice
    {
        /// <summary>
        /// May return fewer bytes than asked for, or 0; the receive loops keep polling until the
        /// timeout.
        /// </summary>
        int Read(byte[] buffer, int offset, int count);	// Read the comms port

		void Write(byte[] buffer, int offset, int length);	// Write to comms port

		/// <summary>
		/// Checked before each Read; false ends a receive with Disconnect.
		/// </summary>
		bool IsConnected();			// Is the serial port / bluetooth (etc.) connected
    }
}
