namespace LanvaVan.Renteria
{
    /// <summary>
    /// MASTER is 0 and slave modules follow at 1 to 4.
    /// </summary>
    public enum SBModule_ID
    {
        MASTER = 0,
        SLAVE_1 = 1,
        SLAVE_2 = 2,
        SLAVE_3 = 3,
        SLAVE_4 = 4
    }

    public enum SBMasterAlarm
    {
        /// <summary>
        /// Alarm codes start at 1, so 0 has no named member.
        /// </summary>
        SYSTEM_FAILURE = 1,
        I_LEAK,
        V_OVERLOAD,
        I_OVERLOAD,
        EM_STOP,
        MANUAL_CELL_SW
    }

    public enum SBModuleAlarm
    {
        DC_FAILURE = 1,
        T_OVERLOAD,
        T_OVERLOAD_WARNING,
        MAINS_FAILURE,
        IBIAS_OVL,
        MAINS_SW
    }
}
