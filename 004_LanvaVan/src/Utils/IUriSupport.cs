namespace LanvaVan.Utils
{
    /// <summary>
    /// Read-only, so the identifier is fixed by the implementing object.
    /// </summary>
    public interface IUriSupport
    {
        /// <summary>
        /// A unique resource identifier for this (webserver) resource
        /// </summary>
        string Uri { get; }
    }
}
