/*
 * Simulates an instrument so command sequences can be checked without driving hardware. For each
 * hardware object it keeps that object's collection of get/set values and answers reads and checks
 * from it, pulling a value from connected hardware once and then serving the cached copy. Writes
 * replayed through SimulateGetSetValue update those values and are remembered, so later checks
 * compare against them even when the hardware is absent. For the main electrochemical interface it
 * keeps one SetpointSimulator per active interface, picked from the current mode and current
 * range. That simulator plans an automatic offset DAC value so a command's fast setpoints fit the
 * main DAC range, and stores it in the command's PreGetSetValues. EnterRepeat and LeaveRepeat
 * bracket a repeat so the offset in force at entry can be handed to the repeat's first command.
 */
using LanvaVan.Renteria;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Renteria.External;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Properties;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LanvaVan.Renteria.Simulation
{
    [Serializable]
    public class InstrumentSimulator : IRepeatSimulator
    {
        /// <summary>
        /// May be null; then no setpoint simulators are created and EnterRepeat does nothing. It is
        /// serialized and used after deserialization to find the instrument again.
        /// </summary>
        private readonly HEI _mainElectrochemicalInterface;
        /// <summary>
        /// Not serialized; OnDeserialized restores it from the main interface, and it stays null if
        /// no matching instance is found.
        /// </summary>
        [NonSerialized]
        private Instrument _instrument;

        /// <summary>
        /// Receives the warnings from spSimulator_OffsetDacGsvInserted; while it is null, no
        /// warning is added.
        /// </summary>
        [NonSerialized]
        private IList<ResultInfo> _resultInfoList;

        /// <summary>
        /// Holds the offset-DAC get/set value that was in force when each repeat was entered, keyed
        /// by repeat. It is created on first use, and LeaveRepeat removes the entries.
        /// </summary>
        [NonSerialized]
        private Dictionary<ExecCommandRepeat2, GetSetValue> _repeats;

        /// explicitly cache setpoint simulators such that those can keep state information
        private readonly Dictionary<ActiveEI, SetpointCalculator> _setpointSimulators = new Dictionary<ActiveEI, SetpointCalculator>();

        /// <summary>
        /// Throws ArgumentNullException for a null instrument. The realtime flag is passed to every
        /// SetpointSimulator, where it turns off offset planning.
        /// </summary>
        public InstrumentSimulator(Instrument instrument, bool realtime = false)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }
            this._instrument = instrument;
            this._mainElectrochemicalInterface = instrument.ElectrochemicalInterface;

            if (this._mainElectrochemicalInterface != null)
            {
                Add(this._mainElectrochemicalInterface);
            }

            // Only modules that have a hardware object are registered. For external modules, each
            // external property is also registered as its own target.
            foreach (RenteriaModuleProperties properties in instrument.RenteriaModules.AvailableRenteriaModules)
            {
                if (properties.HRenteriaModule != null)
                {
                    Add(properties.HRenteriaModule);
                    if (properties.HRenteriaModule is HExternal)
                    {
                        foreach (HExternalProperty property in (properties.HRenteriaModule as HExternal).ExternalProperties)
                        {
                            Add(property);
                        }
                    }
                }
            }

            // Order matters here. The main interface must already be in the GetSetValues map
            // before CreateSetpointSimulator reads its Mode and potentials, because
            // GetSetValue_Get returns null for unregistered objects and reading ValueT would then
            // throw. Likewise, each setpoint's HEISetpoint is registered before its
            // FutureSetpointContribution value is looked up.
            if (this._mainElectrochemicalInterface != null)
            {
                // Both active interfaces get a simulator up front, so GetSetpointSimulator,
                // EnterRepeat and LeaveRepeat can index the map by whichever one the mode and
                // current range select.
                foreach (var ae in new[] { ActiveEI.PrimaryEI, ActiveEI.SecondaryEI })
                {
                    var setpointSimulator = CreateSetpointSimulator(this, ae, realtime);
                    this.SetpointSimulators.Add(ae, setpointSimulator);
                    setpointSimulator.OffsetDacGsvInserted += spSimulator_OffsetDacGsvInserted;
                    foreach (var setpointWithFutureGetSetValue in setpointSimulator.Setpoints.OfType<SetpointWithFutureGetSetValue>())
                    {
                        if (setpointWithFutureGetSetValue.CorrespondingSetpoint != null)
                        {
                            Add(setpointWithFutureGetSetValue.CorrespondingSetpoint);
                            // From here on, the setpoint's FutureSetpointContribution reads and
                            // writes this registered get/set value. The contributions a
                            // SetpointSimulator plans are therefore stored in the same value the
                            // simulator serves for that setpoint.
                            setpointWithFutureGetSetValue.GetSetFutureValue = GetSetValue_Get<double>(setpointWithFutureGetSetValue.CorrespondingSetpoint, "FutureSetpointContribution");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Seeds a new simulator with the main interface's mode, current range, reference potential
        /// and open circuit potential. Each is read through GetSetValue_Get, so it is synced from
        /// connected hardware once. GetSetpointSimulator refreshes the same four values before each
        /// use.
        /// </summary>
        private static SetpointSimulator CreateSetpointSimulator(InstrumentSimulator instr, ActiveEI activeEI, bool realtime)
        {
            var simulator = new SetpointSimulator(instr._mainElectrochemicalInterface, activeEI, realtime);

            var gsvMode = instr.GetSetValue_Get<Mode>(instr._mainElectrochemicalInterface, "Mode");
            simulator.Mode = gsvMode.ValueT;

            var gsvCR = instr.GetSetValue_Get<CurrentRange>(instr._mainElectrochemicalInterface, "CurrentRange");
            simulator.CurrentRange = gsvCR.ValueT;

            var gsvRefPot = instr.GetSetValue_Get<double>(instr._mainElectrochemicalInterface, "ReferencePotential");
            simulator.ReferencePotential = gsvRefPot.ValueT;

            var gsvOCP = instr.GetSetValue_Get<double>(instr._mainElectrochemicalInterface, "OpenCircuitPotential");
            simulator.OpenCircuitPotential = gsvOCP.ValueT;
            return simulator;
        }

        private Dictionary<ActiveEI, SetpointCalculator> SetpointSimulators
        {
            get { return this._setpointSimulators; }
        }

        /// <summary>
        /// Picks the simulator for the active interface implied by the given interface's mode and
        /// current range, and refreshes its four state values. For a SetpointSimulator it also sets
        /// the command being planned, which can strip that command's earlier automatic offset
        /// values. Throws KeyNotFoundException when there was no main interface, since the map is
        /// then empty.
        /// </summary>
        public SetpointCalculator GetSetpointSimulator(HEI hei, FunctionHandler command)
        {
            var gsvMode = this.GetSetValue_Get<Mode>(hei, "Mode");
            var mode = gsvMode.ValueT;

            var gsvCR = this.GetSetValue_Get<CurrentRange>(hei, "CurrentRange");
            var cr = gsvCR.ValueT;

            // The returned simulator is shared, so its stored requests carry over between calls
            // that select the same active interface.
            var ae = MainModuleSelect.DetermineActiveEI(mode, cr);
            var simulator = SetpointSimulators[ae];
            simulator.Mode = mode;
            simulator.CurrentRange = cr;

            var gsvRefPot = GetSetValue_Get<Double>(hei, "ReferencePotential");
            simulator.ReferencePotential = gsvRefPot.ValueT;

            var gsvOCP = GetSetValue_Get<Double>(hei, "OpenCircuitPotential");
            simulator.OpenCircuitPotential = gsvOCP.ValueT;
            // Only a SetpointSimulator tracks the command; CreateSetpointSimulator creates nothing
            // else.
            var sps = simulator as SetpointSimulator;
            if (sps != null)
            {
                sps.CurrentCommand = command;
            }
            return simulator;
        }

        public Instrument Instrument
        {
            get { return this._instrument; }
        }

        public IList<ResultInfo> ResultInfoList
        {
            get { return this._resultInfoList; }
            set { this._resultInfoList = value; }
        }

        public DateTime? ResetIntegratorDriftTime { get; set; }

        public CurrentRange? ResetIntegratorDriftCurrentRange { get; set; }

        /// <summary>
        /// Registered targets and their get/set value collections; only Add, called from the
        /// constructor, fills this map.
        /// </summary>
        private readonly Dictionary<object, GetSetValues> GetSetValues = new Dictionary<object, GetSetValues>();
        /// <summary>
        /// Per target, the names already read from hardware. GetSetValue_Sync skips these, so a
        /// lookup fetches a value at most once; SyncAllValues reads again regardless.
        /// </summary>
        private readonly Dictionary<object, List<String>> SyncedValues = new Dictionary<object, List<String>>();
        /// <summary>
        /// Per target, the names replayed through SimulateGetSetValue. GetSetValue_Check compares
        /// these even when the hardware is disconnected. A name can appear more than once.
        /// </summary>
        private readonly Dictionary<object, List<String>> SimulatedValues = new Dictionary<object, List<String>>();

        public Boolean GetSetValues_Contains(Object o)
        {
            if (!GetSetValues.ContainsKey(o))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only when the target is registered and its collection contains the named value.
        /// </summary>
        public Boolean GetSetValues_Contains(Object o, String value)
        {
            if (!GetSetValues.ContainsKey(o) || !GetSetValues[o].Contains(value))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Syncs the value from hardware first when that is possible, then returns the registered
        /// value. Returns null when the target or the name is unknown.
        /// </summary>
        public GetSetValue GetSetValue_Get(Object o, String value)
        {
            GetSetValue_Sync(o, value);
            if (!GetSetValues_Contains(o, value))
            {
                return null;
            }
            return GetSetValues[o][value];
        }

        /// <summary>
        /// Also returns null when the value exists but is not a GetSetValue&lt;T&gt;, so callers
        /// that read ValueT without a null check rely on the name and type matching.
        /// </summary>
        public GetSetValue<T> GetSetValue_Get<T>(Object o, String value)
        {
            return GetSetValue_Get(o, value) as GetSetValue<T>;
        }

        /// <summary>
        /// Returns false for unknown values, and traces an error when the value exists with another
        /// type. Otherwise the value's own support check for its target decides.
        /// </summary>
        public bool GetSetValue_Supported<T>(object o, string value)
        {
            if (!GetSetValues_Contains(o, value))
            {
                return false;
            }
            var gsv = GetSetValue_Get(o, value) as GetSetValue<T>;
            if (gsv == null)
            {
                EcoTrace.TraceError("InstrumentSimulator.GetSetValue_Supported<T>(o={0}, value={1})", o, value);
                return false;
            }
            return gsv.IsSupportedByTarget();
        }

        /// <summary>
        /// Answers whether a required value holds, and treats anything that cannot be verified as
        /// satisfied. Example for Cell with Off: if the target does not support Cell, or the target
        /// is disconnected and Cell was never replayed, the result is true whatever is stored.
        /// After a simulated write of On, the result is false.
        /// </summary>
        public Boolean GetSetValue_Check<T>(Object o, String value, T requiredValue)
        {
            var gsv = GetSetValue_Get<T>(o, value);
            if (gsv == null)
            {
                EcoTrace.TraceError("InstrumentSimulator.GetSetValue_Check<T>(o={0}, value={1})", o, value);
                return false;
            }
            if (!gsv.IsSupportedByTarget())
            {
                return true; //CheckValue ok, because nothing to be checked
            }
            bool embeddedObjectSimulated = SimulatedValues.ContainsKey(o) && SimulatedValues[o].Contains(value);
            if (!gsv.Target.IsConnected && !embeddedObjectSimulated)
            {
                return true; //CheckValue OK because nothing to be checked
            }
            if (gsv.ValueT.Equals(requiredValue))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replays a command's get/set value against the simulated state. Automatic offset values
        /// are skipped, because the SetpointSimulators insert those themselves.
        /// </summary>
        public void SimulateGetSetValue(GetSetValue gsValue)
        {
            if (gsValue is GetSetValueAutomaticOffsetDac)
            {
                return;
            }
            // The registered counterpart is found by target and name. Unknown or unsupported
            // values are ignored and are not recorded as simulated.
            var gsv = GetSetValue_Get(gsValue.Target, gsValue.Name);
            if (gsv == null)
            {
                return;
            }
            if (!gsv.IsSupportedByTarget())
            {
                return;
            }
            // Read-only requests change no value, but they are still recorded below as simulated.
            if (gsValue.ReadWriteMode != GetSetValue.EnumReadWriteMode.Read)
            {
                gsv.CopyValueFrom(gsValue);
                // The simulated interface holds the range AUTO, ILIMIT or m15 stand for, as the
                // instrument does.
                if (gsv is HEIGetSetValueCurrentRange gsvCurrentRange && gsv.Target is HEI hei)
                    gsvCurrentRange.ValueT = HEIGetSetValueCurrentRange.Resolve(hei, gsvCurrentRange.ValueT);
            }
            // A replayed value whose target is a simulator's offset setpoint pins that simulator's
            // offset to the value. The simulator then stops writing automatic offset values until
            // Fix clears the pin. This happens for reads as well as writes.
            if (gsValue.Target is HEISetpoint)
            {
                foreach (var sps in SetpointSimulators.Values.OfType<SetpointSimulator>())
                {
                    if (sps.OffsetSetpoint != null && sps.OffsetSetpoint.CorrespondingSetpoint == gsValue.Target)
                    {
                        sps.SetFixedOffset(Convert.ToDouble(gsValue.Value));
                    }
                }
            }
            if (!SimulatedValues.ContainsKey(gsValue.Target))
            {
                SimulatedValues.Add(gsValue.Target, new List<String>());
            }
            SimulatedValues[gsValue.Target].Add(gsValue.Name);
        }

        /// <summary>
        /// Writes straight into the registered get/set value. Unlike SimulateGetSetValue, it leaves
        /// SimulatedValues unchanged, so GetSetValue_Check still treats the value as unverifiable
        /// while its target is disconnected.
        /// </summary>
        public void GetSetValue_Set(Object target, String name, Object value)
        {
            GetSetValue gsv = GetSetValue_Get(target, name);
            if (gsv == null)
            {
                return;
            }
            if (!gsv.IsSupportedByTarget())
            {
                return;
            }
            gsv.Value = value;
        }

        /// <summary>
        /// Refreshes every readable value of every registered target from hardware. Hardware
        /// modules that are not yet initialized are skipped. A failure on one value is traced, and
        /// the loop goes on with the next one.
        /// </summary>
        public void SyncAllValues()
        {
            foreach (Object target in GetSetValues.Keys)
            {
                var hRenteriaModuleBase = target as HRenteriaModuleBase;
                if (hRenteriaModuleBase != null && !hRenteriaModuleBase.IsInitialized)
                {
                    continue;
                }
                foreach (GetSetValue gsv in GetSetValues[target])
                {
                    try
                    {
                        // HDac164 values go through GetSetValue_Sync, which returns early for
                        // names already synced, so each of them is read at most once.
                        if (target is HDac164)
                        {
                            //logic to handle sync problems with Dac164
                            GetSetValue_Sync(target, gsv.Name);
                        }
                        else if (gsv.ReadWriteMode != GetSetValue.EnumReadWriteMode.Write && gsv.Target.IsConnected && gsv.IsSupportedByTarget())
                        {
                            // Reads the embedded object's current value by id, bypassing
                            // GetSetValue_Sync. It then marks the name as synced so later lookups
                            // do not read it again.
                            gsv.EmbValue = ((EmbObjectBase)gsv.Target.EObjectBase).GetValue(gsv.ValueId);
                            if (!SyncedValues.ContainsKey(target))
                            {
                                SyncedValues.Add(target, new List<String>());
                            }
                            if (!SyncedValues[target].Contains(gsv.Name))
                            {
                                SyncedValues[target].Add(gsv.Name);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        EcoTrace.TraceError(String.Format("Error syncing {0}: {1}", gsv.DisplayText(), e.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Adds a warning when an automatic offset value is inserted into a command while Cell has
        /// been replayed and is not Off. The text is a resource found by a key ending in the
        /// current mode, and the warning is tied to the sender's current command.
        /// </summary>
        void spSimulator_OffsetDacGsvInserted(object sender, EventArgs e)
        {
            Boolean cellOffState = GetSetValue_Check(_mainElectrochemicalInterface, "Cell", OnOff.Off);
            var simulatedValues = SimulatedValues.ContainsKey(_mainElectrochemicalInterface) && SimulatedValues[_mainElectrochemicalInterface].Contains("Cell");
            if (!cellOffState && simulatedValues && this.ResultInfoList != null)
            {
                var modeGsv = GetSetValue_Get<Mode>(_mainElectrochemicalInterface, "Mode");
                var key = String.Format("ValidationString_OffsetDacCellOn_{0}", modeGsv.ValueT);
                var cellOffWarningText = Resource.ResourceManager.GetString(key);
                this.ResultInfoList.Add(new ResultInfo(ResultInfo.ResultLevel.Warning, cellOffWarningText, ((SetpointSimulator)sender).CurrentCommand));
            }
        }

        /// <summary>
        /// Pulls one value from hardware on first access. It does not read when the object has no
        /// descriptor, the value was synced before, the value is not registered, or its target is
        /// disconnected. It also skips a module that is not available, a value the descriptor does
        /// not support, and a write-only value. Only a completed read is recorded in SyncedValues.
        /// </summary>
        private void GetSetValue_Sync(Object o, String value)
        {
            var gsvd = o as IGetSetValueDescriptor; //implicitly checks wheter not null
            if (gsvd == null)
            {
                return;
            }

            if (SyncedValues.ContainsKey(gsvd) && SyncedValues[gsvd].Contains(value))
            {
                return;
            }
            if (!GetSetValues_Contains(o, value))
            {
                return;
            }
            if (!GetSetValues[o][value].Target.IsConnected)
            {
                return;
            }
            if (GetSetValues[o][value].Target is HRenteriaModuleBase)
            {
                if (!((HRenteriaModuleBase)GetSetValues[o][value].Target).IsAvailable())
                {
                    return;
                }
            }
            if (!gsvd.GetGetSetValueDescriptor().SupportsValue(GetSetValues[o][value]))
            {
                return;
            }
            if (GetSetValues[o][value].ReadWriteMode == GetSetValue.EnumReadWriteMode.Write)
            {
                return;
            }
            GetSetValues[o][value].Execute_GetValue();
            if (!SyncedValues.ContainsKey(gsvd))
            {
                SyncedValues.Add(gsvd, new List<String>());
            }
            SyncedValues[gsvd].Add(value);
        }

        /// <summary>
        /// Registers the get/set value collection of an object that describes its own values; any
        /// other object is ignored. Registering the same object twice throws, because
        /// Dictionary.Add rejects duplicate keys.
        /// </summary>
        private void Add(HEIObjectBase o)
        {
            var gsvd = o as IGetSetValueDescriptor;
            if (gsvd == null)
            {
                return;
            }
            gsvd.GetGetSetValueDescriptor();
            GetSetValues getSetValues = gsvd.GetGetSetValueDescriptor().GetSetValues();
            GetSetValues.Add(gsvd, getSetValues);
        }

        /// <summary>
        /// Same selection as GetSetpointSimulator, but always from the main interface's mode and
        /// current range.
        /// </summary>
        private ActiveEI DetermineActiveEI()
        {
            var gsvMode = GetSetValue_Get<Mode>(this._mainElectrochemicalInterface, "Mode");
            var m = gsvMode.ValueT;
            var gsvCR = GetSetValue_Get<CurrentRange>(this._mainElectrochemicalInterface, "CurrentRange");
            var cr = gsvCR.ValueT;
            return MainModuleSelect.DetermineActiveEI(m, cr);
        }

        /// <summary>
        /// Re-links the non-serialized instrument after deserialization by finding the instance
        /// that owns the main interface.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            var theRenteria = TheRenteria.FindInstance(this._mainElectrochemicalInterface);
            if (theRenteria != null)
            {
                this._instrument = theRenteria.GetInstrument();
            }
        }

        #region IRepeatSimulator Members

        /// <summary>
        /// Remembers the offset value the active simulator is writing when a repeat starts. Nothing
        /// is stored when there is no main interface or no offset value is in force. Entering the
        /// same repeat twice without leaving it throws, since the map rejects duplicate keys.
        /// </summary>
        public void EnterRepeat(ExecCommandRepeat2 repeat)
        {
            if (this._mainElectrochemicalInterface == null)
            {
                return;
            }
            ActiveEI ae = DetermineActiveEI();
            var setpointSimulator = this._setpointSimulators[ae] as SetpointSimulator;

            if (setpointSimulator != null && setpointSimulator.CurrentGetSetValue != null)
            {
                if (this._repeats == null)
                {
                    this._repeats = new Dictionary<ExecCommandRepeat2, GetSetValue>();
                }
                this._repeats.Add(repeat, setpointSimulator.CurrentGetSetValue);
            }
        }

        /// <summary>
        /// Acts only when the active simulator has moved on to a different offset value object
        /// since entry. A copy of the value recorded on entry is then added to the PreGetSetValues
        /// of the repeat's first function handler, unless that handler already holds an automatic
        /// offset value. The entry is removed either way.
        /// </summary>
        public void LeaveRepeat(ExecCommandRepeat2 repeat)
        {
            if (this._repeats != null && this._repeats.ContainsKey(repeat))
            {
                ActiveEI ae = DetermineActiveEI();
                var setpointSimulator = this._setpointSimulators[ae] as SetpointSimulator;
                if (setpointSimulator != null && setpointSimulator.CurrentGetSetValue != null && !ReferenceEquals(setpointSimulator.CurrentGetSetValue, this._repeats[repeat]))
                {
                    var fh = CommandModel.CollectCommands<FunctionHandler>(repeat).FirstOrDefault();
                    if (fh != null)
                    {
                        if (fh.PreGetSetValues == null)
                        {
                            fh.PreGetSetValues = new List<GetSetValue>();
                        }
                        if (fh.PreGetSetValues.OfType<GetSetValueAutomaticOffsetDac>().Count() == 0)
                        {
                            fh.PreGetSetValues.Add(SerializeHelper.Clone(_repeats[repeat]));
                        }
                    }
                }
                this._repeats.Remove(repeat);
            }
        }

        #endregion

        /// <summary>
        /// Plans the offset DAC for the main, fast setpoint. Each accepted setpoint is stored as a
        /// request holding its absolute voltage and command. The offset is chosen so every stored
        /// voltage lies inside the main setpoint's range once that range is shifted by the offset.
        /// With no offset setpoint, in realtime mode, or for any other setpoint, CanApply, CanFix
        /// and Fix defer to the base calculator.
        /// </summary>
        [Serializable]
        protected class SetpointSimulator : SetpointCalculator
        {
            /// <summary>
            /// Offset voltage window computed by the last DetermineRange call and read by
            /// DetermineOffsetValue.
            /// </summary>
            [NonSerialized]
            private double _lowerBound;

            [NonSerialized]
            private double _upperBound;

            [NonSerialized]
            private FunctionHandler _currentCommand;

            /// <summary>
            /// Set by SetFixedOffset when a replayed value pins the offset. While it is set,
            /// CanApply and Fix leave the automatic offset value untouched. Fix clears it when the
            /// current command's requests fit.
            /// </summary>
            [NonSerialized]
            private Boolean _fixed;

            private readonly bool _realtime;

            public event EventHandler OffsetDacGsvInserted;

            /// <summary>
            /// Voltages accepted so far, each with the command that asked for it; recreated empty
            /// after deserialization.
            /// </summary>
            [NonSerialized]
            private List<SetpointRequest> _requests = new List<SetpointRequest>();

            public SetpointSimulator(HEI ei, ActiveEI activeEI, bool realtime)
                : base(ei, new List<Setpoint>())
            {
                this._realtime = realtime;

                // Only setpoints that support FutureSetpointContribution take part. Among them,
                // matched by name, the fast setpoint becomes the main setpoint and the offset
                // setpoint becomes the offset.
                foreach (var hsp in ei.HEISetpointControl.GetSetpointCollection(activeEI))
                {
                    if (hsp.GetGetSetValueDescriptor().SupportsValue("FutureSetpointContribution"))
                    {
                        var sp = new SetpointWithFutureGetSetValue(hsp, realtime);
                        this.Setpoints.Add(sp);
                        if (hsp.Name == SystemSignal.FastSetpoint.ToString())
                        {
                            MainSetpoint = sp;
                        }
                        else if (hsp.Name == SystemSignal.OffsetSetpoint.ToString())
                        {
                            OffsetSetpoint = sp;
                        }
                    }
                }
            }

            public Setpoint OffsetSetpoint { get; private set; }

            /// <summary>
            /// Switching to another command removes any automatic offset values left in that
            /// command's PreGetSetValues, so planning starts afresh for it. Setting the same
            /// command again keeps them. CurrentGetSetValue is not reset here.
            /// </summary>
            public FunctionHandler CurrentCommand
            {
                get { return this._currentCommand; }
                set
                {
                    if (!ReferenceEquals(this._currentCommand, value))
                    {
                        this._currentCommand = value;
                        if (this._currentCommand != null && this._currentCommand.PreGetSetValues != null)
                        {
                            this._currentCommand.PreGetSetValues.RemoveAll(gsv => gsv is GetSetValueAutomaticOffsetDac);
                        }
                    }
                }
            }

            /// <summary>
            /// Automatic offset value being written for the command. Fix resets it to null when the
            /// requests fit, and GetOrCreateGetSetValue supplies one when it is needed.
            /// </summary>
            public GetSetValue CurrentGetSetValue { get; set; }

            /// <summary>
            /// Converts the setpoint to an absolute voltage, adding the chosen potential in
            /// potentiostatic mode, and tests it against every stored request across all commands.
            /// When the window fits, the offset's contribution is set before the base check, so the
            /// base judges the setpoint with that offset. On success the offset goes into the
            /// automatic value unless pinned, and the voltage is stored. A failed base check leaves
            /// the changed contribution in place.
            /// </summary>
            public override bool CanApply(Setpoint sp, double setpoint, SetpointReference relativeTo = SetpointReference.ReferencePotential)
            {
                if (!ReferenceEquals(sp, this.MainSetpoint) || this.OffsetSetpoint == null || this._realtime)
                {
                    return base.CanApply(sp, setpoint, relativeTo);
                }

                var voltage = SetpointToVoltage(setpoint);

                if (this.Mode == Mode.Potentiostatic)
                {
                    voltage += relativeTo == SetpointReference.ReferencePotential ? this.ReferencePotential : this.OpenCircuitPotential;
                }

                if (DetermineRange(this._requests, voltage))
                {
                    this.OffsetSetpoint.FutureSetpointContribution = DetermineOffsetValue();
                    if (base.CanApply(sp, setpoint, relativeTo))
                    {
                        if (!this._fixed)
                        {
                            if (this.CurrentGetSetValue == null)
                            {
                                this.CurrentGetSetValue = GetOrCreateGetSetValue(this.CurrentCommand);
                            }
                            this.CurrentGetSetValue.Value = this.OffsetSetpoint.FutureSetpointContribution;
                        }
                        this._requests.Add(new SetpointRequest()
                                                 {
                                                     Command = CurrentCommand,
                                                     Voltage = voltage
                                                 });
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Unlike CanApply, the fit is tested only against the current command's requests. When
            /// they do not fit, a fallback offset is chosen from all stored requests before the
            /// base check, and nothing is stored. Example with main -1..1 and offset -4..4: prior
            /// voltages 0.5 and 1.5 and a new 3.0 do not fit, so the offset becomes min(0.5 - (-1),
            /// 4) = 1.5 V.
            /// </summary>
            internal override bool CanFix(Setpoint sp, double reqdSetpoint, SetpointReference relativeTo = SetpointReference.ReferencePotential,
                double allowedDifference = 0.00229, double allowedPercentageDifference = 3)
            {
                if (!ReferenceEquals(sp, this.MainSetpoint) || this.OffsetSetpoint == null || this._realtime)
                {
                    return base.CanFix(sp, reqdSetpoint, relativeTo, allowedDifference, allowedPercentageDifference);
                }
                var voltage = SetpointToVoltage(reqdSetpoint);

                if (this.Mode == Mode.Potentiostatic)
                {
                    voltage += relativeTo == SetpointReference.ReferencePotential ? this.ReferencePotential : this.OpenCircuitPotential;
                }

                if (DetermineRange(this._requests.Where(r => r.Command == this.CurrentCommand), voltage))
                {
                    this.OffsetSetpoint.FutureSetpointContribution = DetermineOffsetValue();
                    return base.CanFix(sp, reqdSetpoint, relativeTo, allowedDifference, allowedPercentageDifference);
                }

                // With no stored requests, the offset goes to its full positive or negative end by
                // the sign of the voltage; a voltage of exactly zero takes the negative end.
                if (this._requests == null || this._requests.Count() == 0)
                {
                    if (voltage > 0)
                    {
                        this.OffsetSetpoint.FutureSetpointContribution = VoltageToSetpoint(this.OffsetSetpoint.CorrespondingSetpoint.Max_SetpointContribution);
                    }
                    else
                    {
                        this.OffsetSetpoint.FutureSetpointContribution = VoltageToSetpoint(this.OffsetSetpoint.CorrespondingSetpoint.Min_SetpointContribution);
                    }
                }
                else if (voltage > this._requests.Max(r => r.Voltage))
                {
                    // A voltage above every stored one gets the largest offset that still keeps
                    // the lowest stored voltage at or above the main setpoint's bottom, capped at
                    // the offset maximum.
                    this.OffsetSetpoint.FutureSetpointContribution = VoltageToSetpoint(
                        Math.Min(this._requests.Min(r => r.Voltage) - this.MainSetpoint.CorrespondingSetpoint.Min_SetpointContribution,
                                 this.OffsetSetpoint.CorrespondingSetpoint.Max_SetpointContribution));
                }
                else
                {
                    // Otherwise the offset is the smallest one that keeps the highest stored
                    // voltage at or below the main setpoint's top, but no lower than the offset
                    // minimum.
                    this.OffsetSetpoint.FutureSetpointContribution = VoltageToSetpoint(
                        Math.Max(this._requests.Max(r => r.Voltage) - this.MainSetpoint.CorrespondingSetpoint.Max_SetpointContribution,
                                 this.OffsetSetpoint.CorrespondingSetpoint.Min_SetpointContribution));
                }
                return base.CanFix(sp, reqdSetpoint, relativeTo, allowedDifference, allowedPercentageDifference);
            }

            /// <summary>
            /// Uses the same planning as CanFix, but commits the result. When the current command's
            /// requests fit, requests tagged with other commands are dropped, including
            /// SetFixedOffset's entries once a command is set. The automatic value is then reset so
            /// a new one is fetched, and the pin is cleared. After that, the offset is written
            /// unless pinned, the base fixes the setpoint, and the returned setpoint's voltage is
            /// stored.
            /// </summary>
            internal override double Fix(Setpoint dynamicSetpoint, double reqdSetpoint, SetpointReference relativeTo = SetpointReference.ReferencePotential)
            {
                if (!ReferenceEquals(dynamicSetpoint, this.MainSetpoint) || this.OffsetSetpoint == null || this._realtime)
                {
                    return base.Fix(dynamicSetpoint, reqdSetpoint, relativeTo);
                }

                var voltage = SetpointToVoltage(reqdSetpoint);

                if (this.Mode == Mode.Potentiostatic)
                {
                    voltage += relativeTo == SetpointReference.ReferencePotential ? this.ReferencePotential : this.OpenCircuitPotential;
                }

                if (DetermineRange(this._requests.Where(r => r.Command == this.CurrentCommand), voltage))
                {
                    this.OffsetSetpoint.FutureSetpointContribution = DetermineOffsetValue();
                    this._requests.RemoveAll(r => r.Command != this.CurrentCommand);
                    this.CurrentGetSetValue = null;
                    this._fixed = false;
                }
                else if (this._requests == null || this._requests.Count() == 0)
                {
                    if (voltage > 0)
                    {
                        this.OffsetSetpoint.FutureSetpointContribution = VoltageToSetpoint(this.OffsetSetpoint.CorrespondingSetpoint.Max_SetpointContribution);
                    }
                    else
                    {
                        this.OffsetSetpoint.FutureSetpointContribution = VoltageToSetpoint(this.OffsetSetpoint.CorrespondingSetpoint.Min_SetpointContribution);
                    }
                }
                else if (voltage > this._requests.Max(r => r.Voltage))
                {
                    this.OffsetSetpoint.FutureSetpointContribution = VoltageToSetpoint(
                        Math.Min(this._requests.Min(r => r.Voltage) - this.MainSetpoint.CorrespondingSetpoint.Min_SetpointContribution,
                                this.OffsetSetpoint.CorrespondingSetpoint.Max_SetpointContribution));
                }
                else
                {
                    this.OffsetSetpoint.FutureSetpointContribution = VoltageToSetpoint(
                        Math.Max(this._requests.Max(r => r.Voltage) - this.MainSetpoint.CorrespondingSetpoint.Max_SetpointContribution,
                                 this.OffsetSetpoint.CorrespondingSetpoint.Min_SetpointContribution));
                }
                if (!this._fixed)
                {
                    if (this.CurrentGetSetValue == null)
                    {
                        this.CurrentGetSetValue = GetOrCreateGetSetValue(this.CurrentCommand);
                    }
                    this.CurrentGetSetValue.Value = this.OffsetSetpoint.FutureSetpointContribution;
                }

                var result = base.Fix(dynamicSetpoint, reqdSetpoint, relativeTo);

                // Recomputed from the returned setpoint, so the stored request reflects the value
                // actually used rather than the one requested.
                voltage = SetpointToVoltage(result);

                if (this.Mode == Mode.Potentiostatic)
                {
                    voltage += relativeTo == SetpointReference.ReferencePotential ? this.ReferencePotential : this.OpenCircuitPotential;
                }

                this._requests.Add(new SetpointRequest()
                                                     {
                                                         Command = CurrentCommand,
                                                         Voltage = voltage
                                                     });
                return result;
            }

            /// <summary>
            /// A stored voltage with the command that requested it; SetFixedOffset stores entries
            /// with a null command.
            /// </summary>
            private struct SetpointRequest
            {
                public FunctionHandler Command;
                public double Voltage;
            }

            public override bool CanReach(double setpoint, SetpointReference relativeTo = SetpointReference.ReferencePotential)
            {
                if (this.Mode == Mode.Galvanostatic)
                {
                    // In galvanostatic mode a current outside the galvanostatic limits cannot be reached.
                    if (setpoint < this.MinimumCurrentGalvanostatic || setpoint > this.MaximumCurrentGalvanostatic)
                    {
                        return false;
                    }
                }

                // Reachable means within the sum of the main and offset setpoints' voltage ranges,
                // after adding the chosen potential in potentiostatic mode. Example: main -1..1
                // and offset -4..4 allow -5..5. A missing setpoint adds nothing to the range.
                var voltage = SetpointToVoltage(setpoint);

                if (this.Mode == Mode.Potentiostatic)
                {
                    voltage += relativeTo == SetpointReference.ReferencePotential ? this.ReferencePotential : this.OpenCircuitPotential;
                }

                if (this.Mode == Mode.Constant_Resistance && voltage < 0.01)
                {
                    return false;
                }

                var min = 0.0;
                var max = 0.0;
                if (this.MainSetpoint != null && this.MainSetpoint.CorrespondingSetpoint != null)
                {
                    min += this.MainSetpoint.CorrespondingSetpoint.Min_SetpointContribution;
                    max += this.MainSetpoint.CorrespondingSetpoint.Max_SetpointContribution;
                }
                if (this.OffsetSetpoint != null && this.OffsetSetpoint.CorrespondingSetpoint != null)
                {
                    min += this.OffsetSetpoint.CorrespondingSetpoint.Min_SetpointContribution;
                    max += this.OffsetSetpoint.CorrespondingSetpoint.Max_SetpointContribution;
                }

                return min <= voltage && voltage <= max;
            }

            /// <summary>
            /// The lowest setpoint is the sum of the minimum contributions, converted back to a
            /// setpoint. In potentiostatic mode the chosen potential is subtracted first, so the
            /// limit is relative to that potential. Galvanostatic and constant resistance modes use
            /// the base calculator.
            /// </summary>
            public override double GetMinimumSetpoint(SetpointReference relativeTo = SetpointReference.ReferencePotential)
            {
                if (this.Mode == Mode.Galvanostatic || this.Mode == Mode.Constant_Resistance)
                {
                    return base.GetMinimumSetpoint(SetpointReference.ReferencePotential);
                }
                double result = 0.0;
                if (this.MainSetpoint != null && this.MainSetpoint.CorrespondingSetpoint != null)
                {
                    result += this.MainSetpoint.CorrespondingSetpoint.Min_SetpointContribution;
                }
                if (this.OffsetSetpoint != null && this.OffsetSetpoint.CorrespondingSetpoint != null)
                {
                    result += this.OffsetSetpoint.CorrespondingSetpoint.Min_SetpointContribution;
                }

                if (this.Mode == Mode.Potentiostatic)
                {
                    result -= relativeTo == SetpointReference.ReferencePotential ? this.ReferencePotential : this.OpenCircuitPotential;
                }

                return VoltageToSetpoint(result);
            }

            /// <summary>
            /// Mirrors GetMinimumSetpoint with the maximum contributions; here only galvanostatic
            /// mode defers to the base calculator.
            /// </summary>
            public override double GetMaximumSetpoint(SetpointReference relativeTo = SetpointReference.ReferencePotential)
            {
                if (this.Mode == Mode.Galvanostatic)
                {
                    return base.GetMaximumSetpoint(SetpointReference.ReferencePotential);
                }
                double result = 0.0;
                if (this.MainSetpoint != null && this.MainSetpoint.CorrespondingSetpoint != null)
                {
                    result += this.MainSetpoint.CorrespondingSetpoint.Max_SetpointContribution;
                }
                if (this.OffsetSetpoint != null && this.OffsetSetpoint.CorrespondingSetpoint != null)
                {
                    result += this.OffsetSetpoint.CorrespondingSetpoint.Max_SetpointContribution;
                }

                if (this.Mode == Mode.Potentiostatic)
                {
                    result -= relativeTo == SetpointReference.ReferencePotential ? this.ReferencePotential : this.OpenCircuitPotential;
                }

                return VoltageToSetpoint(result);
            }

            /// <summary>
            /// Pins the offset by replacing all requests with two command-less entries: the offset
            /// voltage plus the main setpoint's top, and plus its bottom. DetermineRange then
            /// collapses its window to that voltage. With offset 2 V and main -1..1 the entries are
            /// 3 and 1, so max2 = 3 - 1 = 2 and min2 = 1 - (-1) = 2. Requires a main setpoint.
            /// </summary>
            public void SetFixedOffset(double offsetValue)
            {
                var voltage = SetpointToVoltage(offsetValue);
                this._requests.Clear();
                this._requests.Add(new SetpointRequest()
                                       {
                                           Command = null,
                                           Voltage = voltage + MainSetpoint.CorrespondingSetpoint.Max_SetpointContribution
                                       });
                this._requests.Add(new SetpointRequest()
                                       {
                                           Command = null,
                                           Voltage = voltage + MainSetpoint.CorrespondingSetpoint.Min_SetpointContribution
                                       });
                _fixed = true;
            }

            /// <summary>
            /// Finds the offset voltages at which the shifted main range covers every given voltage
            /// and the new one, clamped into the offset's own range. Returns true only when that
            /// window is non-empty and the offset can reach it. Example with main -1..1, offset
            /// -4..4, previous 0.5 and 1.5 and new 2.0: max2 = 1.0 and min2 = 1.5, so the result is
            /// true. For -0.5 and 2.0 it is false, since max2 = 1.0 &gt; min2 = 0.5.
            /// </summary>
            private Boolean DetermineRange(IEnumerable<SetpointRequest> previousRequests, double newValue)
            {
                var movedValues = from r in previousRequests
                                  select r.Voltage;

                var values = movedValues.Concat(
                    new[]
                        {
                            newValue
                        });
                var min = values.Min();
                var max2 = values.Max() - MainSetpoint.CorrespondingSetpoint.Max_SetpointContribution; //2nd argument of why we need range Setpoint2
                var min2 = min - MainSetpoint.CorrespondingSetpoint.Min_SetpointContribution; //why we need Setpoint2              

                this._lowerBound = Math.Min(Math.Max(max2, OffsetSetpoint.CorrespondingSetpoint.Min_SetpointContribution), OffsetSetpoint.CorrespondingSetpoint.Max_SetpointContribution);
                this._upperBound = Math.Min(Math.Max(min2, OffsetSetpoint.CorrespondingSetpoint.Min_SetpointContribution), OffsetSetpoint.CorrespondingSetpoint.Max_SetpointContribution);

                return (max2 <= this._upperBound && this._lowerBound <= min2);
            }

            /// <summary>
            /// Uses the bounds from the last DetermineRange call, so that call must come first.
            /// When zero is outside the window, the midpoint is used; bounds 1.0 and 1.5 give 1.25,
            /// converted to a setpoint.
            /// </summary>
            private Double DetermineOffsetValue()
            {
                if (this._lowerBound <= 0 && 0 <= this._upperBound)
                {
                    return 0; //try not to switch on cell
                }
                return this.VoltageToSetpoint((this._lowerBound + this._upperBound) / 2);
            }

            /// <summary>
            /// Returns the command's first automatic offset value, creating the PreGetSetValues
            /// list if it is missing. If no such value exists, a new one with value 0 is appended
            /// and OffsetDacGsvInserted is raised. The command must not be null.
            /// </summary>
            private GetSetValue GetOrCreateGetSetValue(FunctionHandler command)
            {
                var prepreGsvList = command.PreGetSetValues;
                if (prepreGsvList == null)
                {
                    prepreGsvList = command.PreGetSetValues = new List<GetSetValue>();
                }
                GetSetValue offsetGsv = prepreGsvList.OfType<GetSetValueAutomaticOffsetDac>().FirstOrDefault();
                if (offsetGsv == null)
                {
                    offsetGsv = new GetSetValueAutomaticOffsetDac(this.OffsetSetpoint, 0);
                    prepreGsvList.Add(offsetGsv);
                    if (this.OffsetDacGsvInserted != null)
                    {
                        this.OffsetDacGsvInserted(this, EventArgs.Empty);
                    }
                }
                return offsetGsv;
            }

            [OnDeserialized]
            private void OnDeserialized(StreamingContext context)
            {
                // The field initializer does not run during deserialization, so the list is
                // created here.
                this._requests = new List<SetpointRequest>();
            }
        }

        /// <summary>
        /// Write-only automatic offset value aimed at the offset setpoint's
        /// FutureSetpointContribution. Its type marks values the simulator inserted itself:
        /// SimulateGetSetValue ignores them, and CurrentCommand and LeaveRepeat find them by type.
        /// </summary>
        [Serializable]
        private class GetSetValueAutomaticOffsetDac : HEISetpointGetSetFutureValue
        {
            public GetSetValueAutomaticOffsetDac(Setpoint offsetSetpoint, double value) : base(offsetSetpoint.CorrespondingSetpoint, 1, "FutureSetpointContribution", value)
            {
                this.ReadWriteMode = EnumReadWriteMode.Write;
            }
        }

        /// <summary>
        /// Setpoint whose future contribution lives in a get/set value that InstrumentSimulator
        /// assigns. Until one is assigned, reads return 0 and writes are dropped.
        /// </summary>
        [Serializable]
        protected class SetpointWithFutureGetSetValue : Setpoint
        {
            private GetSetValue<double> _getSetFutureValue;

            public SetpointWithFutureGetSetValue(HEISetpoint sp, bool syncWithEmbedded)
                : base(sp, syncWithEmbedded)
            {
            }

            internal GetSetValue<double> GetSetFutureValue
            {
                get { return this._getSetFutureValue; }
                set { this._getSetFutureValue = value; }
            }

            internal override double FutureSetpointContribution
            {
                get
                {
                    if (this.GetSetFutureValue == null)
                    {
                        return 0;
                    }
                    return this.GetSetFutureValue.ValueT;
                }
                set
                {
                    if (this.GetSetFutureValue != null)
                    {
                        this.GetSetFutureValue.ValueT = value;
                    }
                }
            }
        }
    }
}
