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
        MANUAL_CELL_SW,
        // Bit of the combined alarm word that EStackBooster.IsManualCellOn tests.
        ARRAY_ALARM_COMMUNICATION = 0x100
    }

    public enum SBModuleAlarm
    {
        DC_FAILURE = 1,
        T_OVERLOAD,
        T_OVERLOAD_WARNING,
        MAINS_FAILURE,
        IBIAS_OVL,
        MAINS_SW,
        // Bit of the combined alarm word that EStackBooster's alarm check tests.
        ALARM_COMBINED = 0x100
    }

    /// <summary>
    /// Value ids of the embedded stack booster (EStackBooster), passed to its GetValue and SetValue.
    /// </summary>
    public enum SBValueId
    {
        GetModuleHandle = 1,
        CheckConnection = 2,
        ResetFailures = 3,
        ResetWarnings = 4,
        SBCheckAlarms = 5,
        CellState = 6,
        InputSignal = 7,
        ActiveCurrentRange = 8,
        StaticCurrentRange = 9,
        BypassMode = 10
    }

    /// <summary>
    /// Value ids of the stack booster's master module (EStackBoosterMasterModule).
    /// </summary>
    public enum SBMasterValueId
    {
        CellState = 1,
        ByPassMode = 2,
        InputSingnal = 3,
        CurrentRange = 4,
        AlarmStatus = 5,
        BoosterID = 6,
        SlaveSwitchStatus = 7
    }

    /// <summary>
    /// Value ids of a stack booster module (EStackBoosterModule).
    /// </summary>
    public enum SBModuleValueId
    {
        ModuleEnable = 1,
        CurrentEnable = 2,
        AlarmStatus = 3,
        ResetAlarms = 4,
        ResetWarnings = 5,
        GetMasterModuleHandle = 6
    }
}
