namespace LanvaVan.Renteria
{
    /// <summary>
    /// Values are implicit; FixedAutoGain is 0 and therefore the default value.
    /// </summary>
    public enum SampleTechnique
    {
        /// <summary>
        /// Autogain is fixed in advance.
        /// This means that autogain does not change for each new sample.
        /// </summary>
        FixedAutoGain,

        /// <summary>
        /// Autogain changes for each new sample.
        /// </summary>
        GainSwitching,

        /// <summary>
        /// Error.
        /// </summary>
        Error,
    }
}
