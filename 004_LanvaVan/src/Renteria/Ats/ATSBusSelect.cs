namespace LanvaVan.Renteria.Ats
{
    /// <summary>
    /// ATS_ISA is 0; ATS_DIO and ATS_D2XX follow as 1 and 2.
    /// </summary>
    public enum ATSBusSelect
    {
        ATS_ISA = 0,
        ATS_DIO,
        ATS_D2XX,
    }
}
