namespace LanvaVan.Renteria
{
    /// <summary>
    /// DA_20V needs twice the OverallDac step of DA_10V.
    /// </summary>
    public enum SystatHighVoltageDiffAmp
    {
        DA_10V, // Requires OverallDac step 20uV but resolutions is 1uV
        DA_20V, // Requires OverallDac step 40uV but resolutions is 1uV
    }
}
