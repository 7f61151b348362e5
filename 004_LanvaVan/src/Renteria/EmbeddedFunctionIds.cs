namespace LanvaVan.Renteria
{
    /// <summary>
    /// Function groups of the embedded objects called directly by group and function number (see
    /// <see cref="FGH.GroupId"/>).
    /// </summary>
    internal static class EMBED_FUNCTION
    {
        public const short EF_BasePgstat = FGH.GroupId.BaseStat;
    }

    /// <summary>
    /// Function numbers within the groups of <see cref="EMBED_FUNCTION"/> (see <see cref="FGH.BaseStat"/>).
    /// </summary>
    internal static class EMBED_METHOD
    {
        public const short BasePGStat_New = FGH.BaseStat.FunctionId.BasePGStat_New;
        public const short BasePGStat_SetItem = FGH.BaseStat.FunctionId.BasePGStat_SetSetting;
        public const short BasePGStat_GetItem = FGH.BaseStat.FunctionId.BasePGStat_GetSetting;
        public const short BasePGStat_GetRetValue = FGH.BaseStat.FunctionId.BasePGStat_ReadSetting;
    }
}
