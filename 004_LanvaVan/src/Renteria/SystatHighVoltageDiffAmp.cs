namespace LanvaVan.Renteria
{
    /// <summary>
    /// DA_20V needs twice the OverallDac step of DA_10V.
    /// These values mirror bit 4 of the Systat register: clear means DA_10V, set means DA_20V.
    /// </summary>
    public enum SystatHighVoltageDiffAmp
    {
        DA_10V = 0, // Requires OverallDac step 20uV but resolutions is 1uV
        DA_20V = 1, // Requires OverallDac step 40uV but resolutions is 1uV
    }
}
