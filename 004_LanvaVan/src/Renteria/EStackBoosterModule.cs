using System;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// EStackBoosterModule controls access to the following modules: Booster, Stack and Compliance Modules.
    /// </summary>
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]     
    public class EStackBoosterModule : EmbObjectBase
    {
        #region Members

        // General function indices of SditBoosterFkSet
        private const short BSTR_MODULE_Release_Index = 9;
        private const short BSTR_MODULE_SetValue_Index = 29;
        private const short BSTR_MODULE_GetValue_Index = 30;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EStackBoosterModule"/> class.
        /// </summary>
        /// <param name="hStackModule">The handle of stackbooster module.</param>
        /// <param name="fcl">The FCL of this module.</param>
        public EStackBoosterModule(int hStackModule, Apk.FunctionCallLayer fcl)
            : base(hStackModule, fcl)
        {
            // Shares the stack booster group but uses separate module indices, so value ids come
            // from SBModuleValueId.
            InitializeIndices(EStackBooster.ADK_GRPID_STACKBOOSTER, BSTR_MODULE_SetValue_Index, BSTR_MODULE_GetValue_Index);
        }

        #region Overrides

        protected override void ReleaseEmbeddedObjects()
        {
            ReleaseEmbeddedObject(BSTR_MODULE_Release_Index);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets or sets the module enable.
        /// </summary>
        /// <value>The module enable.</value>
        public OnOff ModuleEnable
        {
            get { return (OnOff)(GetValue((int)SBModuleValueId.ModuleEnable).intVal == 1 ? 1 : 0); }
            set { SetValue((int)SBModuleValueId.ModuleEnable, (value == OnOff.On) ? 1 : 0); }
        }
        /// <summary>
        /// Gets or sets the current enable.
        /// </summary>
        /// <value>The current enable.</value>
        /// <exception cref="NotSupportedException">Thrown if the current enable is not supported.</exception>
        public OnOff CurrentEnable
        {
            // Any failure on read is reported as NotSupportedException, while the setter passes
            // device errors through unchanged.
            get
            {
                try
                {
                    return (OnOff)(GetValue((int)SBModuleValueId.CurrentEnable).intVal == 1 ? 1 : 0);
                }
                catch (Exception e)
                {
                    throw new NotSupportedException("CurrentEnable NOT supported.", e);
                }
            }

            set { SetValue((int)SBModuleValueId.CurrentEnable, (value == OnOff.On) ? 1 : 0); }
        }
        /// <summary>
        /// Reads the state of the activated alarm.
        /// </summary>
        /// <param name="alarm">The alarm.</param>
        private OnOff ReadAlarm(SBModuleAlarm alarm)
        {
            if (GetValue((int)SBModuleValueId.AlarmStatus, new EmbValue((int)alarm)).intVal == 1)
            {
                return OnOff.On;
            }
            return OnOff.Off;
        }
        /// <summary>
        /// Resets all alarms.
        /// </summary>
        public void ResetAlarms()
        {
            GetValue((int)SBModuleValueId.ResetAlarms);
        }
        /// <summary>
        /// Resets all warnings.
        /// </summary>
        public void ResetWarnings()
        {
            GetValue((int)SBModuleValueId.ResetWarnings);
        }
        /// <summary>
        /// Gets the master module.
        /// </summary>
        public EStackBoosterMasterModule GetMasterModule()
        {
            // A zero handle means there is no master module, so this returns null.
            int handle = GetValue((int)SBModuleValueId.GetMasterModuleHandle).intVal;
            if (handle == 0)
            {
                return null;
            }
            return new EStackBoosterMasterModule(handle, _fcl);
        }

        /// <summary>
        /// Gets the alarm_ D c_ failure.
        /// </summary>
        /// <value>The alarm_ D c_ failure.</value>
        public OnOff Alarm_DC_Failure
        {
            get
            {
                return ReadAlarm(SBModuleAlarm.DC_FAILURE);
            }
        }
        /// <summary>
        /// Gets the alarm_ temperature overload.
        /// </summary>
        /// <value>The alarm_ temperature overload.</value>
        public OnOff Alarm_TemperatureOverload
        {
            get
            {
                return ReadAlarm(SBModuleAlarm.T_OVERLOAD);
            }
        }
        /// <summary>
        /// Gets the alarm_ temperature overload_ warning.
        /// </summary>
        /// <value>The alarm_ temperature overload_ warning.</value>
        public OnOff Alarm_TemperatureOverload_Warning
        {
            get
            {
                return ReadAlarm(SBModuleAlarm.T_OVERLOAD_WARNING);
            }
        }
        /// <summary>
        /// Gets a value indicating whether [alarm_ mains failure].
        /// </summary>
        /// <value><c>true</c> if [alarm_ mains failure]; otherwise, <c>false</c>.</value>
        public OnOff Alarm_MainsFailure
        {
            get
            {
                return ReadAlarm(SBModuleAlarm.MAINS_FAILURE);
            }
        }
        /// <summary>
        /// Gets the alarm_ ibias overload.
        /// </summary>
        /// <value>The alarm_ ibias overload.</value>
        public OnOff Alarm_IbiasOverload
        {
            get
            {
                return ReadAlarm(SBModuleAlarm.IBIAS_OVL);
            }
        }
        /// <summary>
        /// Gets the alarm_ mains switch.
        /// </summary>
        /// <value>The alarm_ mains switch.</value>
        public OnOff Alarm_MainsSwitch
        {
            get
            {
                return ReadAlarm(SBModuleAlarm.MAINS_SW);
            }
        }
        #endregion
    }
}
