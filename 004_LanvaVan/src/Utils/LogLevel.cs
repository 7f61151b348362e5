namespace LanvaVan.Utils
{
    /// <summary>
    /// How much EcoTrace writes; each level includes the ones below it.
    /// </summary>
    public enum LogLevel
    {
        Off = 0,
        Error = 1,
        Warning = 2,
        Info = 3,
        Debug = 4
    }
}
