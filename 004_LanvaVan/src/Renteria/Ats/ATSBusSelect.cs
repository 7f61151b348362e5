namespace LanvaVan.Renteria.Ats
{
    /// <summary>
    /// ATS bus selection.
    /// ATS_ISA is 0; ATS_DIO and ATS_D2XX follow as 1 and 2.
    /// </summary>
    public enum ATSBusSelect
    {
        /// <summary>
        /// Default value. ATS bus is ISA.
        /// </summary>
        ATS_ISA = 0,
        /// <summary>
        /// ATS bus is DIO.
        /// </summary>
        ATS_DIO,
        ATS_D2XX,
    }
}
