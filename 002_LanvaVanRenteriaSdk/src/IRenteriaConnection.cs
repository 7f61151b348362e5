namespace LanvaVan.Renteria.Sdk
{
    /// <summary>
    /// The connection with the instrument.
    /// </summary>
    public interface IRenteriaConnection
    {
        /// <summary>
        /// Set or retrieve the executable that will be started when connecting.
        /// </summary>
        string EmbeddedExeFileToStart { get; set; }

        /// <summary>
        /// Returns TRUE of an connection with an instrument is found.
        /// </summary>
        bool IsConnected { get; }
    }
}
