using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// EStackBoosterBoosterMasterModule controls access to the master module.
    /// </summary>
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]     
    public class EStackBoosterMasterModule : EmbObjectBase
    {
        #region Members

        // General function indices of SditBoosterFkSet
        private const short BSTR_MASTER_Release_Index = 20;
        private const short BSTR_MASTER_SetValue_Index = 31;
        private const short BSTR_MASTER_GetValue_Index = 32;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EStackBoosterMasterModule"/> class.
        /// </summary>
        /// <param name="hBoosterMasterModule">The module handle.</param>
        /// <param name="fcl">The FCL.</param>
        public EStackBoosterMasterModule(int hBoosterMasterModule, Apk.FunctionCallLayer fcl)
            : base(hBoosterMasterModule, fcl)
        {
            // Uses the stack booster group but its own SetValue/GetValue indices, so master value
            // ids belong to SBMasterValueId.
            InitializeIndices(EStackBooster.ADK_GRPID_STACKBOOSTER, BSTR_MASTER_SetValue_Index, BSTR_MASTER_GetValue_Index);
        }

        #region Overrides

        protected override void ReleaseEmbeddedObjects()
        {
            ReleaseEmbeddedObject(BSTR_MASTER_Release_Index);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets or sets the cell state.
        /// </summary>
        /// <value>The cell state.</value>
        public OnOff CellState
        {
            get { return (OnOff)(GetValue((int)SBMasterValueId.CellState).intVal == 1 ? 1 : 0); }
            set { SetValue((int)SBMasterValueId.CellState, (value == OnOff.On) ? 1 : 0); }
        }
        /// <summary>
        /// Gets or sets the by pass mode.
        /// </summary>
        /// <value>The by pass mode.</value>
        public OnOff ByPassMode
        {
            get { return (OnOff)(GetValue((int)SBMasterValueId.ByPassMode).intVal == 1 ? 1 : 0); }
            set { SetValue((int)SBMasterValueId.ByPassMode, (value == OnOff.On) ? 1 : 0); }
        }
        /// <summary>
        /// Gets or sets the input signal.
        /// </summary>
        /// <value>The input signal.</value>
        public OnOff InputSignal
        {
            get { return (OnOff)(GetValue((int)SBMasterValueId.InputSingnal).intVal == 1 ? 1 : 0); }
            set { SetValue((int)SBMasterValueId.InputSingnal, (value == OnOff.On) ? 1 : 0); }
        }
        /// <summary>
        /// Gets or sets the current range.
        /// </summary>
        /// <value>The current range.</value>
        public CurrentRange CurrentRange
        {
            get { return (CurrentRange)(GetValue((int)SBMasterValueId.CurrentRange).intVal); }
            set { SetValue((int)SBMasterValueId.CurrentRange, (int)value); }
        }
        /// <summary>
        /// Reads the state of the activated alarm.
        /// </summary>
        /// <param name="alarm">The alarm.</param>
        private OnOff ReadAlarm(SBMasterAlarm alarm)
        {
            // The alarm to read is passed as the argument; only a reply of 1 counts as On.
            if (GetValue((int)SBMasterValueId.AlarmStatus, new EmbValue((int)alarm)).intVal == 1)
            {
                return OnOff.On;
            }
            return OnOff.Off;
        }
        /// <summary>
        /// Gets the booster ID.
        /// </summary>
        /// <value>The booster ID.</value>
        public byte BoosterID
        {
            get { return GetValue((int)SBMasterValueId.BoosterID).byteVal; }
        }

        /// <summary>
        /// Slaves the switch state.
        /// </summary>
        /// <param name="module">The sb module id.</param>
        public OnOff SlaveSwitchState(SBModule_ID module)
        {
            // Only a reply of 1 counts as On; any other reply reads as Off.
            if ((GetValue((int)SBMasterValueId.SlaveSwitchStatus, new EmbValue((int)module)).intVal == 1))
            {
                return OnOff.On;
            }
            return OnOff.Off;
        }

        /// <summary>
        /// Gets the switch state slave1.
        /// </summary>
        /// <value>The switch state slave1.</value>
        [Category("Slave Switch States")]
        public OnOff SwitchStateSlave1
        {
            get
            {
                return SlaveSwitchState(SBModule_ID.SLAVE_1);
            }
        }
        /// <summary>
        /// Gets the switch state slave2.
        /// </summary>
        /// <value>The switch state slave2.</value>
        [Category("Slave Switch States")]
        public OnOff SwitchStateSlave2
        {
            get
            {
                return SlaveSwitchState(SBModule_ID.SLAVE_2);
            }
        }
        /// <summary>
        /// Gets the switch state slave3.
        /// </summary>
        /// <value>The switch state slave3.</value>
        [Category("Slave Switch States")]
        public OnOff SwitchStateSlave3
        {
            get
            {
                return SlaveSwitchState(SBModule_ID.SLAVE_3);
            }
        }
        /// <summary>
        /// Gets the switch state slave4.
        /// </summary>
        /// <value>The switch state slave4.</value>
        [Category("Slave Switch States")]
        public OnOff SwitchStateSlave4
        {
            get
            {
                return SlaveSwitchState(SBModule_ID.SLAVE_4);
            }
        }
        /// <summary>
        /// Gets the alarm_ system failure.
        /// </summary>
        /// <value>The alarm_ system failure.</value>
        [Category("AlarmStatus Register")]
        public OnOff Alarm_SystemFailure
        {
            get
            {
                return this.ReadAlarm(SBMasterAlarm.SYSTEM_FAILURE);
            }
        }
        /// <summary>
        /// Gets the alarm_ current leakage.
        /// </summary>
        /// <value>The alarm_ current leakage.</value>
        [Category("AlarmStatus Register")]
        public OnOff Alarm_CurrentLeakage
        {
            get
            {
                return this.ReadAlarm(SBMasterAlarm.I_LEAK);
            }
        }
        /// <summary>
        /// Gets the alarm_ voltage overload.
        /// </summary>
        /// <value>The alarm_ voltage overload.</value>
        [Category("AlarmStatus Register")]
        public OnOff Alarm_VoltageOverload
        {
            get
            {
                return this.ReadAlarm(SBMasterAlarm.V_OVERLOAD);
            }
        }
        /// <summary>
        /// Gets the alarm_ current overload.
        /// </summary>
        /// <value>The alarm_ current overload.</value>
        [Category("AlarmStatus Register")]
        public OnOff Alarm_CurrentOverload
        {
            get
            {
                return ReadAlarm(SBMasterAlarm.I_OVERLOAD);
            }
        }
        /// <summary>
        /// Gets the alarm_ emergency stop.
        /// </summary>
        /// <value>The alarm_ emergency stop.</value>
        [Category("AlarmStatus Register")]
        public OnOff Alarm_EmergencyStop
        {
            get
            {
                return this.ReadAlarm(SBMasterAlarm.EM_STOP);
            }
        }
        /// <summary>
        /// Gets the alarm_ manual cell switch.
        /// </summary>
        /// <value>The alarm_ manual cell switch.</value>
        [Category("AlarmStatus Register")]
        public OnOff Alarm_ManualCellSwitch
        {
            get
            {
                return this.ReadAlarm(SBMasterAlarm.MANUAL_CELL_SW);
            }
        }
        #endregion
    }
}
