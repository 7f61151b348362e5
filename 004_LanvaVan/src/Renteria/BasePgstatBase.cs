/*
 * Presents an embedded pgstat object on the PC. Its properties either read and write numbered
 * values through GetValue and SetValue, or call numbered embedded functions directly with an
 * object array whose last slot receives the return code. Public wrappers pass each value through a
 * VariableMonitor. The monitor remembers the last value seen, and the matching changed event fires
 * only when a read or a write differs from it. Subclasses supply the current-overload reading.
 * Initialize pushes mode, bandwidth, current range and cell state in a single embedded call, and
 * Delete clears _handle after a successful delete.
 */
using System;
using System.ComponentModel;
using LanvaVan.Utils;
using LanvaVan.Renteria.Ats;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Properties;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Base for the PC-side pgstat objects. Every property forwards to the embedded object selected
    /// by GroupId and _handle. The public wrappers also raise a change event when the value read
    /// or written differs from the last one seen.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class BasePgstatBase : EmbObjectBase
    {
        /// <summary>
        /// Value ids passed to GetValue and SetValue. CellRelayClosed also passes the values of the
        /// two public switch constants as embedded function indices.
        /// </summary>
        private const int Value_Id_CellRelay = 1;
        private const int Value_Id_FeedbackRelay = 2;
        private const int Value_Id_IsInitialized = 3;
        private const int Value_Id_RenteriaModuleType = 4;
        private const int Value_Id_GetSetCellOnOff = 5;
        private const int Value_Id_GetSetMode = 6;
        public const int Value_Id_Switch_CellRelay = 10;
        public const int Value_Id_Switch_FeedbackRelay = 11;
        /// <summary>
        /// Value ids whose reads return the embedded object's own get-value and set-value function
        /// pointers as ints, exposed through the PointerToMy overrides.
        /// </summary>
        private const int GetValuePointer = 200;
        private const int SetValuePointer = 201;

        private RenteriaModule _typeBaseStat;

        protected abstract OnOff CurrentOverloadProperty { get; }

        /// <summary>
        /// Each monitor starts at a fixed value, so a first read that returns that same value
        /// raises no event. For example, reading Off from a fresh _cellOnOff returns quietly, while
        /// reading On fires CellOnOffChanged once.
        /// </summary>
        private readonly VariableMonitor _cellOnOff = new VariableMonitor(OnOff.Off);
        private readonly VariableMonitor _mode = new VariableMonitor(Mode.Potentiostatic);
        private readonly VariableMonitor _currentRange = new VariableMonitor(Utils.CurrentRange.CR09_10mA);
        private readonly VariableMonitor _bandWidth = new VariableMonitor(Bandwidth.High_Stability);
        private readonly VariableMonitor _cellStatus = new VariableMonitor(OnOff.Off);
        private readonly VariableMonitor _currentOverload = new VariableMonitor(OnOff.Off);

        public BasePgstatBase(FunctionCallLayer fcl)
            : base(fcl)
        {
            // Passes group id 17 and the set and get value function indices 30 and 29 to the base
            // class; the direct calls below use GroupId.
            InitializeIndices(groupId: 17, functionIndexSetValue: 30, functionIndexGetValue: 29);
        }

        public override int PointerToMyGetValueMethod
        {
            // Reads the int stored under value id 200; the set-value pointer below uses 201 the
            // same way.
            get { return GetValue(GetValuePointer).intVal; }
        }

        public override int PointerToMySetValueMethod
        {
            get { return GetValue(SetValuePointer).intVal; }
        }

        /// <summary>
        /// Sets the relay settle times from the hardware properties
        /// </summary>
        /// <param name="p"></param>
        protected void InitializeHardwareDataSettings(SignalModuleProperties p)
        {
            // A null argument leaves both settle times unchanged.
            if (p == null) return;

            // RelayTimings index 0 is taken as the cell relay and index 1 as the feedback relay,
            // so the list needs at least two entries. Convert.ToUInt16 throws OverflowException
            // for values outside 0..65535.
            CellRelay_SettleTime = Convert.ToUInt16(p.RelayTimings[0].TimeToClose.IntValue);
            FeedbackRelay_SettleTime = Convert.ToUInt16(p.RelayTimings[1].TimeToClose.IntValue);
        }

        /// <summary>
        /// We don't INITIALIZE all the electronics with this function
        /// </summary>
        internal virtual void InitializeMinimal()
        {
        }

        public bool IsInitialized
        {
            get
            {
                // Asked of the embedded object on every read rather than cached.
                return GetValue(Value_Id_IsInitialized).boolVal;
            }
        }

        protected OnOff CellOnOffProperty
        {
            get
            {
                return GetIntValueAsOnOff(Value_Id_GetSetCellOnOff);
            }
            set
            {
                SetValue(Value_Id_GetSetCellOnOff, value);
            }
        }

        /// <summary>
        /// Gets/Sets switch In(True)/Out(False) control sequence
        /// </summary>
        [Description("Get set cell on or off using a bool")]
        [Category(PGStatDescriptionStrings.Category_BasicSettings)]
        public bool CellOn
        {
            // Goes through CellOnOff so that boolean callers also trigger the change event.
            get { return (CellOnOff == OnOff.On); }
            set { CellOnOff = (value) ? OnOff.On : OnOff.Off; } //still write
        }

        /// <summary>
        /// Gets/Sets switch In(True)/Out(False) control sequence
        /// </summary>
        [Description("Get set cell on or off using the OnOff enumeration")]
        [Category(PGStatDescriptionStrings.Category_BasicSettings)]
        public OnOff CellOnOff
        {
            get
            {
                // A read also updates the monitor, so polling this getter is what reports changes
                // made elsewhere, for example by the hardware.
                var v = CellOnOffProperty;
                if (_cellOnOff.Differs(v)) OnCellOnOffChanged(new OnOffChangeEventArgs(v));
                return v;
            }
            set
            {
                CellOnOffProperty = value; //still write
                // The device write happens first and does not depend on the monitor. Writing the
                // current value again therefore still sends it, but raises no event.
                if (_cellOnOff.Differs(value)) OnCellOnOffChanged(new OnOffChangeEventArgs(value));
            }
        }

        public event OnOffChangeEventHandler CellOnOffChanged;

        protected void OnCellOnOffChanged(OnOffChangeEventArgs e)
        {
            // Handlers run synchronously, inside the getter or setter that detected the change.
            if (CellOnOffChanged != null) CellOnOffChanged(this, e);
        }

        /// <summary>
        /// Gets/Sets cell settle time
        /// </summary>
        public UInt16 CellRelay_SettleTime
        {
            get
            {
                // Settle times travel as 16-bit words (wordVal) under the relay's value id.
                return GetValue(Value_Id_CellRelay).wordVal;
            }
            set
            {
                SetValue(Value_Id_CellRelay, new EmbValue(value));
            }
        }

        /// <summary>
        /// Gets/Sets FeedbackRelaySettle time
        /// </summary>
        public UInt16 FeedbackRelay_SettleTime
        {
            get
            {
                return GetValue(Value_Id_FeedbackRelay).wordVal;
            }
            set
            {
                SetValue(Value_Id_FeedbackRelay, new EmbValue(value));
            }
        }

        /// <summary>
        /// Gets/Sets switch In(True)/Out(False) control sequence
        /// </summary>
        public bool FeedbackRelay_Closed
        {
            // Any nonzero value counts as closed, and writes send 1 or 0 under the switch value
            // id. CellRelayClosed and FeedBackRelayClosed instead call embedded functions.
            get { return GetValue(Value_Id_Switch_FeedbackRelay).intVal != 0; }
            set { SetValue(Value_Id_Switch_FeedbackRelay, new EmbValue((value) ? 1 : 0)); }
        }

        /// <summary>
        /// Gets/Sets switch In(True)/Out(False) control sequence
        /// </summary>
        public bool CellRelay_Closed
        {
            get { return GetValue(Value_Id_Switch_CellRelay).intVal != 0; }
            set { SetValue(Value_Id_Switch_CellRelay, new EmbValue((value) ? 1 : 0));}
        }

        protected Mode ModeProperty
        {
            get
            {
                // The embedded int is cast straight to Mode, with no range check.
                return (Mode)GetValue(Value_Id_GetSetMode).intVal;
            }
            set
            {
                SetValue(Value_Id_GetSetMode, (int)value);
            }
        }

        [Description("Potentiostatic or galvanostatic operating mode of the pgstat")]
        [Category(PGStatDescriptionStrings.Category_BasicSettings)]
        public Mode Mode
        {
            get
            {
                Mode m = ModeProperty;
                // Differs has already stored m, so ValueChangeEventArgs carries the new mode.
                // Calling it before Differs would report the old value.
                if (_mode.Differs(m)) OnModeChanged(_mode.ValueChangeEventArgs());
                return m;
            }
            set
            {
                ModeProperty = value;
                if (_mode.Differs(value)) OnModeChanged(_mode.ValueChangeEventArgs());
            }
        }

        public event ValueChangeEventHandler ModeChanged;

        protected void OnModeChanged(ValueChangeEventArgs e)
        {
            if (ModeChanged != null) ModeChanged(this, e);
        }

        protected Utils.CurrentRange CurrentRangeProperty
        {
            get
            {
                // Slot 0 holds the handle, slot 1 receives the range as a 16-bit value and slot 2
                // the return code; function 0x12 reads and 0x11 writes.
                object[] param = { _handle, (short)0, 0 };
                _fcl.CallEmbeddedFunction(GroupId, 0x12, ref param);

                EmbRetVal retVal = (EmbRetVal)Convert.ToInt32(param[2]);
                // The return code is checked before the value is used. Any code other than S_OK
                // becomes an ApkException, and no range is returned.
                if (retVal != EmbRetVal.S_OK)
                    throw ApkException.CreateException("Error getting current range from embedded BaseStat object.", retVal);

                Int16 value = Convert.ToInt16(param[1]);

                return (Utils.CurrentRange)value;
            }
            set
            {
                object[] param = { _handle, (Int16)value, 0 };
                _fcl.CallEmbeddedFunction(GroupId, 0x11, ref param);

                EmbRetVal retVal = (EmbRetVal)Convert.ToInt32(param[2]);
                if (retVal != EmbRetVal.S_OK)
                    throw ApkException.CreateException("Error setting current range of embedded BaseStat object.", retVal);
            }
        }

        [Description("Current-range of the pgstat")]
        [Category(PGStatDescriptionStrings.Category_BasicSettings)]
        public Utils.CurrentRange CurrentRange
        {
            get
            {
                Utils.CurrentRange cr = CurrentRangeProperty;
                if (_currentRange.Differs(cr)) OnCurrentRangeChanged(new CurrentRangeChangeEventArgs(cr));
                return cr;
            }
            set
            {
                CurrentRangeProperty = value;
                if (_currentRange.Differs(value)) OnCurrentRangeChanged(new CurrentRangeChangeEventArgs(value));
            }
        }

        public event CurrentRangeChangeEventHandler CurrentRangeChanged;

        protected void OnCurrentRangeChanged(CurrentRangeChangeEventArgs e)
        {
            if (CurrentRangeChanged != null) CurrentRangeChanged(this, e);
        }

        /// <summary>
        /// Sets the range and an on/off flag in one call to embedded function 28. Unlike the other
        /// members, it checks _fcl first and treats any nonzero int in slot 3 as failure.
        /// </summary>
        public void WriteCurrentRangeOn(Utils.CurrentRange cr, bool on)
        {
            if (_fcl == null)
                throw new ApkException("BaseStat/BasePGStat not instantiated with ast. Cannot call this function!");

            int retVal = -1;
            // Slot 3 starts at -1, so if the call leaves that slot untouched the method throws.
            object[] param = { _handle, (Int16)cr, ((on) ? OnOffConvert.ON_OFF.s_ON : OnOffConvert.ON_OFF.s_OFF), retVal };
            _fcl.CallEmbeddedFunction(GroupId, 28, ref param);

            retVal = Convert.ToInt32(param[3]);
            if (retVal != 0) throw new ApkException("WriteCurrentRange returned " + retVal);
        }

        protected Bandwidth BandwidthProperty
        {
            get
            {
                // Function 7 reads and function 6 writes the bandwidth. BandwidthConvert
                // translates between the embedded PGSTAT_BANDWIDTH code and the Bandwidth enum.
                object[] param = { _handle, 0, 0 };
                _fcl.CallEmbeddedFunction(GroupId, 7, ref param);

                EmbRetVal retVal = (EmbRetVal)Convert.ToInt32(param[2]);
                if (retVal != EmbRetVal.S_OK)
                    throw ApkException.CreateException("Error getting bandwidth from embedded BaseStat object.", retVal);

                int bw = Convert.ToInt32(param[1]);
                return BandwidthConvert.ToNet((BandwidthConvert.PGSTAT_BANDWIDTH)bw);
            }
            set
            {
                object[] param = { _handle, (int)BandwidthConvert.ToAdk(value), 0 };
                _fcl.CallEmbeddedFunction(GroupId, 6, ref param);

                EmbRetVal retVal = (EmbRetVal)Convert.ToInt32(param[2]);
                if (retVal != EmbRetVal.S_OK)
                    throw ApkException.CreateException("Error setting bandwidth of embedded BaseStat object.", retVal);
            }
        }

        [Description("Bandwidth-range of the pgstat")]
        [Category(PGStatDescriptionStrings.Category_BasicSettings)]
        public Bandwidth Bandwidth
        {
            get
            {
                Bandwidth i = BandwidthProperty;
                if (_bandWidth.Differs(i)) OnBandwidthChanged(_bandWidth.ValueChangeEventArgs());
                return i;
            }
            set
            {
                BandwidthProperty = value;
                if (_bandWidth.Differs(value)) OnBandwidthChanged(_bandWidth.ValueChangeEventArgs());
            }
        }

        public event ValueChangeEventHandler BandwidthChanged;

        protected void OnBandwidthChanged(ValueChangeEventArgs e)
        {
            if (BandwidthChanged != null) BandwidthChanged(this, e);
        }

        public event OnOffChangeEventHandler CellStatusChanged;

        protected OnOff CellStatusProperty
        {
            get
            {
                // Read-only: function 14 returns the cell status as an embedded ON_OFF code, which
                // is converted to OnOff.
                object[] param = { _handle, 0, 0 };
                _fcl.CallEmbeddedFunction(GroupId, 14, ref param);

                EmbRetVal retVal = (EmbRetVal)Convert.ToInt32(param[2]);
                if (retVal != EmbRetVal.S_OK)
                    throw ApkException.CreateException("Error getting cell status of embedded BaseStat object.", retVal);

                OnOffConvert.ON_OFF i = (OnOffConvert.ON_OFF)Convert.ToInt32(param[1]);
                return OnOffConvert.ToOnOff(i);
            }
        }

        [Description("Read the cell status, uses the OnOff enumeration")]
        [Category("Readings")]
        public OnOff CellStatusOnOff
        {
            get
            {
                // CellStatusChanged fires only from this getter, so reads must be repeated for
                // changes to be reported.
                OnOff i = CellStatusProperty;
                if (_cellStatus.Differs(i)) OnCellStatusChanged(new OnOffChangeEventArgs(i));
                return i;
            }
        }

        protected void OnCellStatusChanged(OnOffChangeEventArgs e)
        {
            if (CellStatusChanged != null) CellStatusChanged(this, e);
        }

        [Description("Read the cell status, uses a boolean")]
        [Category("Readings")]
        public bool CellStatusOn
        {
            get { return CellStatusOnOff == OnOff.On; }
        }

        public event OnOffChangeEventHandler CurrentOverloadChanged;

        [Description("Read the CurrentOverload status, uses the OnOff enumeration")]
        [Category("Readings")]
        public OnOff CurrentOverloadOnOff
        {
            get
            {
                // The subclass supplies CurrentOverloadProperty; this wrapper adds only the change
                // detection.
                OnOff i = CurrentOverloadProperty;
                if (_currentOverload.Differs(i)) OnCurrentOverloadChanged(new OnOffChangeEventArgs(i));
                return i;
            }
        }

        protected void OnCurrentOverloadChanged(OnOffChangeEventArgs e)
        {
            if (CurrentOverloadChanged != null) CurrentOverloadChanged(this, e);
        }

        [Description("Read the CurrentOverload status, uses a boolean")]
        [Category("Readings")]
        public bool CurrentOverloadOn
        {
            get { return CurrentOverloadOnOff == OnOff.On; }
        }

        public RenteriaModule TypeBaseStat
        {
            get
            {
                return _typeBaseStat;
            }
            protected set
            {
                _typeBaseStat = value; //first store, to support reading during kernel-exception
                // The module is translated to its embedded id and written under the module-type
                // value id.
                int val = (int)RenteriaModuleConvert.ToADKEmbeddedID(value);
                EmbValue v = new EmbValue(val);
                SetValue(Value_Id_RenteriaModuleType, v);
            }
        }

        public bool FeedBackRelayClosed
        {
            get
            {
                // Function 13 reads and function 12 writes the feedback relay state, converted by
                // RelayStateClosedConvert.
                object[] param = { _handle, 0, 0 };
                _fcl.CallEmbeddedFunction(GroupId, 13, ref param);

                EmbRetVal retVal = (EmbRetVal)Convert.ToInt32(param[2]);
                if (retVal != EmbRetVal.S_OK)
                    throw ApkException.CreateException("Error getting feedback relay of embedded BaseStat object.", retVal);

                int rs = Convert.ToInt32(param[1]);
                return RelayStateClosedConvert.ToNet((RelayStateClosedConvert.RELAY_STATE)rs);
            }
            set
            {
                object[] param = { _handle, (int)RelayStateClosedConvert.ToAdk(value), 0 };
                _fcl.CallEmbeddedFunction(GroupId, 12, ref param);

                EmbRetVal retVal = (EmbRetVal)Convert.ToInt32(param[2]);
                if (retVal != EmbRetVal.S_OK)
                    throw ApkException.CreateException("Error setting feedback relay of embedded BaseStat object.", retVal);
            }
        }

        public bool CellRelayClosed
        {
            get
            {
                object[] param = { _handle, 0, 0 };
                // Reads through function 11 and writes through function 10, the values of the two
                // switch constants. It uses the same three-slot layout and conversion as
                // FeedBackRelayClosed.
                _fcl.CallEmbeddedFunction(GroupId, Value_Id_Switch_FeedbackRelay, ref param);

                EmbRetVal retVal = (EmbRetVal)Convert.ToInt32(param[2]);
                if (retVal != EmbRetVal.S_OK)
                    throw ApkException.CreateException("Error getting cell relay of embedded BaseStat object.", retVal);

                int rs = Convert.ToInt32(param[1]);
                return RelayStateClosedConvert.ToNet((RelayStateClosedConvert.RELAY_STATE)rs);
            }
            set
            {
                object[] param = { _handle, (int)RelayStateClosedConvert.ToAdk(value), 0 };
                _fcl.CallEmbeddedFunction(GroupId, Value_Id_Switch_CellRelay, ref param);

                EmbRetVal retVal = (EmbRetVal)Convert.ToInt32(param[2]);
                if (retVal != EmbRetVal.S_OK)
                    throw ApkException.CreateException("Error setting cell relay of embedded BaseStat object.", retVal);
            }
        }

        protected void Delete()
        {
            // Function 2 deletes the embedded object, and its return code comes back in slot 1.
            object[] param = { _handle, 0 };
            _fcl.CallEmbeddedFunction(GroupId, 2, ref param);

            EmbRetVal retVal = (EmbRetVal)Convert.ToInt32(param[1]);
            if (retVal != EmbRetVal.S_OK)
                throw ApkException.CreateException("Error deleting embedded BaseStat object.", retVal);

            // Reached only on S_OK, so a failed delete keeps the handle. BaseStat checks for zero
            // before deleting.
            _handle = 0;
        }

        protected void Initialize(Mode mode,
                                BandwidthConvert.PGSTAT_BANDWIDTH bandwidth,
                                Utils.CurrentRange currentRange,
                                OnOffConvert.ON_OFF cell)
        {
            // Mode, bandwidth and cell are passed as ints and the range as a 16-bit value; the
            // return code comes back in slot 5. Callers convert Bandwidth and OnOff to embedded
            // codes first.
            object[] param = { _handle, (int)mode, (int)bandwidth, (Int16)currentRange, (int)cell, 0 };
            _fcl.CallEmbeddedFunction(GroupId, 3, ref param);

            EmbRetVal retVal = (EmbRetVal)Convert.ToInt32(param[5]);
            if (retVal != EmbRetVal.S_OK)
                throw ApkException.CreateException("Error initializing embedded BaseStat object.", retVal);
        }
    }

    /// <summary>
    /// Remembers one value and reports whether a newly seen value differs from it, replacing the
    /// stored value when it does.
    /// </summary>
    internal class VariableMonitor
    {
        private object _variable;

        public VariableMonitor(object Value)
        {
            _variable = Value;
        }

        public bool Differs(object Value)
        {
            // Differs both compares and stores. For example, starting at Off, Differs(On) returns
            // true and keeps On; a second Differs(On) returns false; Differs(null) then returns
            // true and keeps null.
            if (_variable == null && Value == null)
            {
                return false;
            }
            else if (_variable == null && Value != null)
            {
                _variable = Value;
                return true;
            }
            else if (_variable != null && Value == null)
            {
                _variable = null;
                return true;
            }
            else if (!_variable.Equals(Value))
            {
                _variable = Value;
                return true;
            }
            return false;
        }

        public ValueChangeEventArgs ValueChangeEventArgs()
        {
            // Wraps the currently stored value, so call it after Differs to get the new value.
            return new ValueChangeEventArgs(_variable);
        }

        public object Value
        {
            get
            {
                return _variable;
            }
        }
    }
}
