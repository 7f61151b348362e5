using System;
using System.ComponentModel;

using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// EStackBooster class controls the acess to Stack Booster modules.
    /// </summary>
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]     
    public class EStackBooster : EmbObjectBase
    {
        #region Members

        /// <summary>
        /// ID for initializing the IADK function set.
        /// </summary>
        public const short ADK_GRPID_STACKBOOSTER = 20;

        // General function indices of SditBoosterFkSet.
        private const short BSTR_Create_Index = 22;
        private const short BSTR_Release_Index = 24;
        private const short BSTR_SetValue_Index = 27;
        private const short BSTR_GetValue_Index = 28;

        private readonly int _hDio;
        private readonly int _nrOfSlaveModules;
        private bool _isInitialized;
        private readonly DioGroup _dioGroup = DioGroup.P1;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EStackBooster"/> class.
        /// </summary>
        /// <param name="hDio">The h dio.</param>
        /// <param name="nrOfSlaves">The nr of slaves.</param>
        /// <param name="fcl">The FCL.</param>
        public EStackBooster(int hDio, DioGroup dioGroup, byte nrOfSlaves, Apk.FunctionCallLayer fcl)
            : base(fcl)
        {
            _hDio = hDio;
            _dioGroup = dioGroup;
            _nrOfSlaveModules = nrOfSlaves;

            if (_handle == 0)
            {
                int h = 0;

                InitializeIndices(ADK_GRPID_STACKBOOSTER, BSTR_SetValue_Index, BSTR_GetValue_Index);
                try
                {
                    // Any failure is replaced with a generic ApkException, so the inner exception
                    // is lost.
                    h = CreateEmbeddedObject(BSTR_Create_Index);
                }
                catch
                {
                    throw new ApkException("Error in StackBooster (interface not created) ");
                }
                _handle = h;
            }
        }

        /// <summary>
        /// Creates the embedded object.
        /// </summary>
        /// <param name="functionID">The function ID.</param>
        /// <returns>The handle of embedded object or 0.</returns>
        /// <exception cref="ApkException">Throws an exception if creation process fails.</exception>
        protected override int CreateEmbeddedObject(short functionID)
        {
            int handle = 0;
            // The last slot receives the handle as an output; it is read back from the parameters
            // array after the call.
            object[] parameters = new object[4] { _hDio, (int)_dioGroup, _nrOfSlaveModules, handle };

            try
            {
                _fcl.CallEmbeddedFunction(ADK_GRPID_STACKBOOSTER, functionID, ref parameters);
            }
            catch (Exception ex)
            {
                throw new ApkException("CreateEmbeddedObject failed, functionID:" + functionID + ", groupId:" + ADK_GRPID_STACKBOOSTER, ex);
            }

            handle = Convert.ToInt32(parameters[3]);
            return handle;
        }

        /// <summary>
        /// Frees up active memory space from embedded object.
        /// </summary>
        /// <exception cref="ApkException">Thrown if the release process fails.</exception>
        protected override void ReleaseEmbeddedObjects()
        {
            ReleaseEmbeddedObject(BSTR_Release_Index);
        }

        /// <summary>
        /// Initialize the object.
        /// </summary>
        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }
            // A read of value 0 acts as the initialization call; it runs only once per instance.
            GetValue(0);
            _isInitialized = true;
        }

        /// <summary>
        /// Gets a specific module.
        /// </summary>
        /// <param name="id">The module id.</param>
        /// <returns>A EStackBoosterModule.</returns>
        public EStackBoosterModule GetModule(SBModule_ID id)
        {
            // A zero handle means the module is not present, so this returns null instead of
            // creating a wrapper.
            int handle = GetValue((int)SBValueId.GetModuleHandle, new EmbValue((int)id)).intVal;
            if (handle == 0)
            {
                return null;
            }
            return new EStackBoosterModule(handle, _fcl);
        }

        /// <summary>
        /// Checks connection between all slaves of stackbooster-system.
        /// </summary>
        /// <returns>Returns whether the connection is intact or not.</returns>
        public bool CheckConnection()
        {
            // Any exception from the check counts as a lost connection, never as an error to the
            // caller.
            try
            {
                GetValue((int)SBValueId.CheckConnection);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// It deletes the ErrorStatus register.
        /// </summary>
        public void ResetFailures()
        {
            GetValue((int)SBValueId.ResetFailures);
        }

        /// <summary>
        /// It deletes the Warning register.
        /// </summary>
        public void ResetWarnings()
        {
            GetValue((int)SBValueId.ResetWarnings);
        }

        /// <summary>
        /// Check if the one of the alarms occurred or not.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="alarms">The alarms.</param>
        /// <returns>true if no alarm occurs</returns>
        public bool CheckAlarms(out SBModule_ID module, out int alarms)
        {
            // The low 32 bits carry the alarm flags and the high 32 bits carry the module. A
            // module code that is not defined falls back to MASTER.
            EmbValue e = GetValue((int)SBValueId.SBCheckAlarms);
            alarms = e.lowInt32;
            module = SBModule_ID.MASTER;

            if (Enum.IsDefined(typeof(SBModule_ID), e.highInt32))
            {
                module = (SBModule_ID)e.highInt32;
            }

            // Returns false only when a bit in ALARM_COMBINED is set; other alarm bits still give
            // true.
            return ((alarms & (int)SBModuleAlarm.ALARM_COMBINED) > 0) ? false : true;
        }

        /// <summary>
        /// Gets a value indicating whether manual cell is on.
        /// </summary>
        /// <value><c>true</c> if manual cell is on; otherwise, <c>false</c>.</value>
        public bool IsManualCellOn
        {
            get
            {
                SBModule_ID id;
                int i;
                CheckAlarms(out id, out i);
                // The manual-cell state is tested with the SBMasterAlarm.ARRAY_ALARM_COMMUNICATION
                // bit of the combined alarm word.
                i &= (int)SBMasterAlarm.ARRAY_ALARM_COMMUNICATION;  // check if the manual cell is on
                return i != 0 ? true : false;
            }
        }

        /// <summary>
        /// Gets or sets the cell state.
        /// </summary>
        /// <value>The cell state.</value>
        public OnOff CellState
        {
            // Only an exact 1 reads as On; every other value reads as Off.
            get { return (OnOff)((GetValue((int)SBValueId.CellState).intVal == 1) ? 1 : 0); }
            set { SetValue((int)SBValueId.CellState, ((value == OnOff.On) ? 1 : 0)); }
        }

        /// <summary>
        /// Gets or sets the input signal.
        /// </summary>
        /// <value>The input signal.</value>
        public OnOff InputSignal
        {
            get { return (OnOff)((GetValue((int)SBValueId.InputSignal).intVal == 1) ? 1 : 0); }
            set { SetValue((int)SBValueId.InputSignal, ((value == OnOff.On) ? 1 : 0)); }
        }

        /// <summary>
        /// Gets or sets the active current range.
        /// </summary>
        /// <value>The active current range.</value>
        public CurrentRange ActiveCurrentRange
        {
            get { return (CurrentRange)(GetValue((int)SBValueId.ActiveCurrentRange).intVal); }
            set { SetValue((int)SBValueId.ActiveCurrentRange, (int)value); }
        }
        /// <summary>
        /// Gets or sets the static current range.
        /// </summary>
        /// <value>The static current range.</value>
        public CurrentRange StaticCurrentRange
        {
            get { return (CurrentRange)(GetValue((int)SBValueId.StaticCurrentRange).intVal); }
            set { SetValue((int)SBValueId.StaticCurrentRange, (int)value); }
        }

        /// <summary>
        /// Gets or sets the bypass mode.
        /// </summary>
        /// <value>The bypass mode.</value>
        public OnOff BypassMode
        {
            get { return (OnOff)((GetValue((int)SBValueId.BypassMode).intVal == 1) ? 1 : 0); }
            set { SetValue((int)SBValueId.BypassMode, ((value == OnOff.On) ? 1 : 0)); }
        }

        [Browsable(false)]
        public bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
        }
    }
}
