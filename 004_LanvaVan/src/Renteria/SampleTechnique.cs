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

        /// <summary>
        /// Staircase sampling (cyclic staircase procedures).
        /// </summary>
        Staircase,

        /// <summary>
        /// Amperometry sampling with time values.
        /// </summary>
        AmperometryAndTimeValues,

        /// <summary>
        /// Sample always (other choices: integrate, only on segment enter).
        /// </summary>
        Always,

        /// <summary>
        /// Sampled DC polarography sampling.
        /// </summary>
        DCPolarography,

        /// <summary>
        /// Normal sampling.
        /// </summary>
        Normal,

        /// <summary>
        /// Differential pulse sampling; shown apart in the sampler node.
        /// </summary>
        DPV,

        /// <summary>
        /// Continuous sampling; the CV simulator treats it apart when not optimized.
        /// </summary>
        Continuous,
    }
}
