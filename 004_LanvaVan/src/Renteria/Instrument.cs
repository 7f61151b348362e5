/*
 * Host-side hub for one instrument: it holds the module collection, a shared Signals set, a wait
 * object and a list of (HEI, Signals) pairs, one of which is the active electrochemical interface.
 * Connections are reference-counted, so the first CreateOrAddRefEmbeddedInstrument builds embedded
 * counterparts for the wait object, the modules, every EI, the raw and calculated properties and
 * the redirection dictionaries, and the last ReleaseConnection releases them in reverse group
 * order. Initialize then walks the modules, applies per-model bus and DAC settings, collects
 * exceptions instead of stopping, and initializes the active EI last. CalibrateIntegrator uses a
 * live connection to compare integrated charge with current times time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Ats;
using LanvaVan.Renteria.RenteriaHardware;
using LanvaVan.Renteria.IO;
using LanvaVan.Properties;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    /// <summary>
    ///  Entry point, composite of EI, modules and signals
    /// </summary>
    public class Instrument : IDisposable
    {
        /// <summary>
        /// Extra EI objects exposed through AdditionalEIObjects; nothing else in this class reads
        /// or changes the list.
        /// </summary>
        private readonly List<HEIObjectBase> _additionalEIObjects = new List<HEIObjectBase>();
        private HEI _electrochemicalInterface;
        private RenteriaHardware.RenteriaModules _renteriaModules;
        private readonly Signals _signals;
        private readonly HWait _hWait;
        /// <summary>
        /// Count of outstanding connections. Zero means no embedded objects exist, and IsConnected
        /// and Dispose both decide on this value.
        /// </summary>
        private int _refCount;
        /// <summary>
        /// Set on the first Dispose call so that later calls, including the finalizer, do nothing.
        /// </summary>
        private bool _disposed;

        internal Instrument()
        {
            _signals = new Signals();
            _additionalEIObjects = new List<HEIObjectBase>();
            _hWait = new HWait();
            MainAtsModuleType = Ats.ATSModuleType.MainInstrument;
            // The selection starts on the primary EI, and the handler is attached so that later
            // selection changes reach the active EI and the signals.
            ActiveEIControl = new MainModuleSelect(ActiveEI.PrimaryEI);
            ActiveEIControl.SelectionChanged += _activeEIControl_SelectionChanged;
        }

        public MainModuleSelect ActiveEIControl { get; }

        /// <summary>
        /// Forwards a selection change first to the active EI's setpoint control and then to
        /// Signals. ElectrochemicalInterface is dereferenced without a check, so it must already be
        /// set when the selection changes.
        /// </summary>
        private void _activeEIControl_SelectionChanged(object sender, ModuleSelectEventArg e)
        {
            ElectrochemicalInterface.HEISetpointControl.ActiveEIChanged(sender, e);
            Signals.ActiveEIChanged(sender, e);
        }

        public Ats.ATSModuleType MainAtsModuleType
        {
            get; set;
        }

        /// <summary>
        /// Each HEI is paired with the Signals that belong to it. The ElectrochemicalInterface
        /// setter, SelectEI and the create and release loops all read this list, so it must be
        /// assigned before any of them run.
        /// </summary>
        public List<Tuple<HEI, Signals>> ElectrochemicalInterfaces { get; set; }

        public HEI ElectrochemicalInterface
        {
            get
            {
                return _electrochemicalInterface;
            }
            // Swapping the EI also swaps its signals. The outgoing EI's Signals are removed from
            // the shared set and the incoming EI's Signals are added, both found by matching Item1
            // with ==. If no pair matches, the field still changes but the signal set is left
            // alone.
            private set
            {
                if (_electrochemicalInterface != null)
                {
                    Signals signalsToRemove = ElectrochemicalInterfaces
                        .Where(tuple => tuple.Item1 == _electrochemicalInterface).Select(tuple => tuple.Item2)
                        .FirstOrDefault();
                    if (signalsToRemove != null)
                    {
                        Signals.Remove(signalsToRemove);
                    }
                }

                _electrochemicalInterface = value;

                if (_electrochemicalInterface != null)
                {
                    Signals signalsToAdd = ElectrochemicalInterfaces
                        .Where(tuple => tuple.Item1 == _electrochemicalInterface).Select(tuple => tuple.Item2)
                        .FirstOrDefault();
                    if (signalsToAdd != null)
                    {
                        Signals.Add(signalsToAdd);
                    }
                }
            }
        }

        /// <summary>
        /// An index outside the list is ignored without an error.
        /// </summary>
        public void SelectEI(int index)
        {
            if (index >= 0 && index < ElectrochemicalInterfaces.Count)
            {
                ElectrochemicalInterface = ElectrochemicalInterfaces[index].Item1;
                // After the switch, the integrator's charge property (role Integrator, index 0) is
                // rewired to the new EI's current property and its CurrentRange value, which is
                // set to Read mode. Without this step the charge calculation would keep using the
                // previous EI's current.
                HCalcQMeasProperty capacity = Signals.SearchProperty(ModuleRole.Integrator, 0, SystemSignal.Integrator) as HCalcQMeasProperty;
                if (capacity != null)
                {
                    capacity.HCalcCurrentProperty = ElectrochemicalInterface.HCalcPropertyCurrent;
                    capacity.HGetCurrentRange = ElectrochemicalInterface.GetGetSetValueDescriptor().GetSetValues()["CurrentRange"];
                    capacity.HGetCurrentRange.ReadWriteMode = GetSetValue.EnumReadWriteMode.Read;
                }
            }
        }

        /// <summary>
        /// Must be assigned before any Find method, connection or Initialize call, because they all
        /// dereference it without a check.
        /// </summary>
        public RenteriaHardware.RenteriaModules RenteriaModules
        {
            get
            {
                return _renteriaModules;
            }

            set
            {
                _renteriaModules = value;
            }
        }

        public Signals Signals
        {
            get
            {
                return _signals;
            }
        }

        public List<HEIObjectBase> AdditionalEIObjects
        {
            get
            {
                return _additionalEIObjects;
            }
        }

        public HWait HWait
        {
            get
            {
                return _hWait;
            }
        }

        /// <summary>
        /// Obsolete, use FindModuleWithRole
        /// </summary>
        /// <returns></returns>
        public HDac164 FindDac164()
        {
            // Returns null both when no module has the role and when the module found is not an
            // HDac164.
            return FindModuleWithRole(ModuleRole.Dac) as HDac164;
        }
        /// <summary>
        /// Obsolete, use FindModuleWithRole
        /// </summary>
        /// <returns></returns>
        public HAdc164 FindAdc164()
        {
            return FindModuleWithRole(ModuleRole.Adc) as HAdc164;
        }
        /// <summary>
        /// Obsolete, use FindModuleWithRole
        /// </summary>
        /// <returns></returns>
        public HDio FindDio()
        {
            return FindModuleWithRole(ModuleRole.Dio) as HDio;
        }

        /// <summary>
        /// Converts each module properties entry returned for the role into its host module,
        /// keeping the order the collection returns.
        /// </summary>
        public List<HRenteriaModuleBase> FindModulesWithRole(ModuleRole moduleRole)
        {
            var myMods = RenteriaModules.FindAvailableModulesByModuleRole(moduleRole);
            List<HRenteriaModuleBase> hMods = new List<HRenteriaModuleBase>();
            myMods.ForEach((m) => { hMods.Add(m.HRenteriaModule); });
            return hMods;
        }

        public T FindModuleWithRole<T>(ModuleRole moduleRole) where T : HRenteriaModuleBase
        {
            return FindModuleWithRole<T>(moduleRole, 0);
        }
        /// <summary>
        /// The as cast returns null when the module at that index has a different type, so a type
        /// mismatch looks the same to callers as a missing module.
        /// </summary>
        public T FindModuleWithRole<T>(ModuleRole moduleRole, int index) where T : HRenteriaModuleBase
        {
            return (FindModuleWithRole(moduleRole, index)) as T;
        }
        public HRenteriaModuleBase FindModuleWithRole(ModuleRole moduleRole)
        {
            return FindModuleWithRole(moduleRole, 0);
        }
        /// <summary>
        /// The index picks among the available modules that share a role, where 0 is the first. The
        /// result is null when the lookup finds nothing.
        /// </summary>
        public HRenteriaModuleBase FindModuleWithRole(ModuleRole moduleRole, int index)
        {
            RenteriaModuleProperties mod = RenteriaModules.FindAvailableModuleByItemRoleUri(moduleRole, index);

            if (mod != null)
            {
                return mod.HRenteriaModule;
            }
            return null;
        }

        /// <summary>
        /// Post-increment means only the call that finds the count at 0 builds the embedded
        /// objects. For example, the first call goes from 0 to 1, creates the objects and returns
        /// 1, while a second call just returns 2, and its connection argument is not used.
        /// </summary>
        public int CreateOrAddRefEmbeddedInstrument(RenteriaConnection connection)
        {
            if (_refCount++ == 0)
            {
                CreateEmbeddedObjects(connection);
            }

            return _refCount;
        }

        /// <summary>
        /// Pre-decrement means only the call that brings the count to 0 releases the objects. A
        /// call with no matching add leaves the count below zero and releases nothing.
        /// </summary>
        public int ReleaseConnection()
        {
            if (--_refCount == 0)
            {
                ReleaseEmbeddedObjects();
            }

            return _refCount;
        }

        public bool IsConnected
        {
            get
            {
                return _refCount > 0;
            }
        }

        // Embedded objects and host objects are newly created for every new connection! See: TheRenteria.Connect()
        // Host <-> Embedded object handle association
        // Host object always have a Handle of HObjectBase.c_unassignedHandle. No special logic needed
        // on host, because host has only one function for each kind of object. (No virtual function
        // table or other stuff, which can be reused)
        // Embedded objects have a handle, which is incremented for each Instrument.Connect/Disconnect
        // (which leads to new creation of ALL embedded objects (see above))
        // This handle is send to the host with every Rpc to get the host object needed to serve this Rpc request.
        // The embedded objects implementation always has state (while the host objects props do not),
        // so they must be deleted and recreated for every new connection.
        private void CreateEmbeddedObjects(RenteriaConnection connection)
        {
            // Every embedded object below is created over this one function call layer of the
            // connection.
            FunctionCallLayer fcl = connection.Ast.Communication.FunctionCallLayer;
            // The wait object is created first and released last in ReleaseEmbeddedObjects.
            HWait.CreateOrAddRefEmbObject(fcl);
            // Embedded objects for modules and properties
            var externalModules = new List<RenteriaModule>(new[] { RenteriaModule.External, RenteriaModule.External_ADC3_DAC3 });
            var lastModulesToCreate = new List<HRenteriaModuleBase>();
            // Modules of the two external kinds are set aside and created only after every other
            // available module.
            foreach (var hRenteriaModule in RenteriaModules.GetRenteriaModulesHelper().AvailableRenteriaModules<HRenteriaModuleBase>())
            {
                if (externalModules.Contains(hRenteriaModule.RenteriaModule))
                {
                    lastModulesToCreate.Add(hRenteriaModule);
                }
                else
                {
                    hRenteriaModule.CreateOrAddRefEmbObject(true, fcl);
                }
            }
            lastModulesToCreate.ForEach((m) => { m.CreateOrAddRefEmbObject(true, fcl); });

            foreach (
                var hei in
                    ElectrochemicalInterfaces.Select(tuple => tuple.Item1)
                        .Cast<HEI>())
            {
                // Embedded objects are created for every EI in the list, not only the active one.
                hei.CreateOrAddRefEmbObject(true, fcl);
            }
            foreach (
                var rawProperty in Signals.RawProperties.Union(ElectrochemicalInterfaces.SelectMany(tuple => tuple.Item2.RawProperties))
                    .Cast<HRawProperty>())
            {
                rawProperty.CreateOrAddRefEmbObject(fcl);
                rawProperty.SyncHostToEmbedded(); // Set range property
            }
            foreach (
                var calcProperty in Signals.CalcProperties.Union(ElectrochemicalInterfaces.SelectMany(tuple => tuple.Item2.CalcProperties)).
                    Cast<HCalcProperty>())
            {
                calcProperty.CreateOrAddRefEmbObject(fcl);
                calcProperty.SyncHostToEmbedded(); // Set cell counter and hours run
            }
            // For modules that implement IRedirection, the redirection dictionary gets its own
            // embedded object, and its handle is copied into the embedded module so that it can
            // reach that dictionary.
            foreach (var mod in RenteriaModules.AvailableModules)
            {
                if ((mod.HRenteriaModule is IRedirection) && mod.HRenteriaModule != null)
                {
                    // Embedded & host object are created in CreateOrAddRefEmbObject
                    mod.HRenteriaModule.Redirections.CreateOrAddRefEmbObject(true, fcl);
                    // Copy Handles of the redirection dictionaries to the corresponding embedded Renteria module 
                    var embMod = mod.HRenteriaModule.EObjectBase as ERenteriaModuleBase;
                    // Only an embedded module of type ERenteriaModuleBase receives the handle.
                    if (embMod != null)
                    {
                        embMod.ERedirectDictionaryHandle = mod.HRenteriaModule.Redirections.EObjectBase.Handle;
                    }
                }
            }
        }

        /// <summary>
        /// Releases the groups in the reverse of the order CreateEmbeddedObjects made them:
        /// redirections, calculated properties, raw properties, EIs, modules and, last, the wait
        /// object. External modules are released in the same pass as all other modules.
        /// </summary>
        private void ReleaseEmbeddedObjects()
        {
            // Clean up manually on disconnect
            foreach (var mod in RenteriaModules.AvailableModules)
            {
                if ((mod.HRenteriaModule is IRedirection) && mod.HRenteriaModule != null)
                {
                    mod.HRenteriaModule.Redirections.ReleaseConnection();
                }
            }
            foreach (
                HCalcProperty calcProperty in
                    Signals.CalcProperties.Union(ElectrochemicalInterfaces.SelectMany(tuple => tuple.Item2.CalcProperties)))
            {
                calcProperty.ReleaseConnection();
            }
            foreach (
                HRawProperty rawProperty in
                    Signals.RawProperties.Union(ElectrochemicalInterfaces.SelectMany(tuple => tuple.Item2.RawProperties)))
            {
                rawProperty.ReleaseConnection();
            }
            foreach (var hei in
                    ElectrochemicalInterfaces.Select(tuple => tuple.Item1)
                        .Cast<HEI>())
            {
                hei.ReleaseConnection();
            }
            foreach (var renteriaModule in RenteriaModules.GetRenteriaModulesHelper().AvailableRenteriaModules<HRenteriaModuleBase>())
            {
                renteriaModule.ReleaseConnection();
            }
            HWait.ReleaseConnection();
        }

        /// <summary>
        /// The active EI is appended to the available modules, so Initialize and ReInitialize treat
        /// it like any other module.
        /// </summary>
        public List<HRenteriaModuleBase> GetAvailableRenteriaModules()
        {
            var hModules = RenteriaModules.GetRenteriaModulesHelper().AvailableRenteriaModules<HRenteriaModuleBase>();
            if (ElectrochemicalInterface != null)
            {
                hModules.Add(ElectrochemicalInterface);
            }
            return hModules;
        }

        public IList<Exception> Initialize()
        {
            // Uses the connection registered for this instrument in TheRenteria.
            return Initialize(TheRenteria.FindInstance(this).Connection);
        }

        /// <summary>
        /// Collects failures per module instead of stopping at the first one. An empty list means
        /// that every attempted initialization succeeded.
        /// </summary>
        public IList<Exception> Initialize(RenteriaConnection connection)
        {
            List<Exception> exceptionList = new List<Exception>();
            var renteriaModules = GetAvailableRenteriaModules();
            // The comparison puts an HSystat ahead of any non-HSystat module it is compared with,
            // and treats every other pair as equal.
            renteriaModules.Sort((a, b) => (a is HSystat && !(b is HSystat)) ? -1 : 0);
            foreach (var hMod in renteriaModules)
            {
                // Modules that are already initialized are skipped, and so are modules that report
                // themselves unavailable. Each attempt has its own try block, so one failure does
                // not stop the rest.
                if (!hMod.IsInitialized)
                {
                    try
                    {
                        if (hMod.IsAvailable())
                        {
                            hMod.Initialize();
                            // On a multi-stat M101, the cabinet position and the presence of
                            // bus-connected modules decide the child bus. For example, letter B
                            // with one bus module throws InvalidHardwareSetup, which is caught
                            // below; digit 3 with one bus module turns the bus on; and any
                            // position with no bus modules turns it off.
                            if (hMod.RenteriaModule == RenteriaModule.M101 && hMod is HM101)
                            {
                                InstrumentId instrumentId = connection.RenteriaConnectionInfo.InstrumentId;
                                if (instrumentId.IsMultiStat)
                                {
                                    var busConnectedMods = 
                                        RenteriaModules.GetBusConnectedAvailableModules(hMod.RenteriaModule);
                                    var systat = hMod.EObjectBase as Systat;
                                    if (new List<char> { 'A', 'B', 'C', 'D', 'E', 'F' }.Contains(instrumentId.CabinetPosition) && busConnectedMods.Count > 0)
                                    {
                                        throw new ApplicationException(Resource.InvalidHardwareSetup);
                                    }
                                    if (new List<char> { '1', '2', '3', '4', '5', '6' }.Contains(instrumentId.CabinetPosition) && busConnectedMods.Count > 0)
                                    {
                                        systat.SystatChildBusOnOff = OnOff.On;
                                    }
                                    else
                                    {
                                        systat.SystatChildBusOnOff = OnOff.Off;
                                    }
                                }
                            }
                            // For these three models the child bus is always switched on, but only
                            // when the embedded object is a Systat.
                            if (hMod.RenteriaModule == RenteriaModule.PGSTAT204 || hMod.RenteriaModule == RenteriaModule.M204 || hMod.RenteriaModule == RenteriaModule.RENTERIA_IMP)
                            {
                                var systat = hMod.EObjectBase as Systat;
                                if (systat != null)
                                {
                                    systat.SystatChildBusOnOff = OnOff.On;
                                }
                            }
                            // For a DacSystat, the instrument type read from EEPROM decides
                            // whether the extra voltage is written. The 101 types always need it.
                            // The 204 and IMP types need it only when the EEPROM header version is
                            // below 2.0, so 1.5 qualifies and 2.0 does not. Any other type leaves
                            // bFirmware2 false.
                            if (hMod.RenteriaModule == RenteriaModule.DacSystat && hMod is HDacSystat)
                            {
                                EEPromSystat eepromSystat =
                                    connection.RenteriaConnectionInfo.EEPromInstrument as EEPromSystat;
                                if (eepromSystat != null)
                                {
                                    bool bFirmware2 = false;
                                    switch (eepromSystat.PGStatType)
                                    {
                                        case RenteriaModule.PGSTAT101:
                                        case RenteriaModule.M101:
                                            bFirmware2 = true;
                                            break;
                                        case RenteriaModule.PGSTAT204:
                                        case RenteriaModule.M204:
                                        case RenteriaModule.RENTERIA_IMP:
                                            bFirmware2 = (connection.RenteriaConnectionInfo.EEPromHeader.Version < new Version(2, 0));
                                            break;
                                    }
                                    if (bFirmware2)
                                    {
                                        ((HDacSystat)hMod).Dac164.WriteVoltage(4, 3);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The failure goes to the console and into the returned list, and the loop
                        // continues with the next module.
                        Console.WriteLine("Instrument.Initialize({0}) - {1}", hMod, e.Message);
                        exceptionList.Add(e);
                    }
                }
            }
            try
            {
                // A failure of the EI is added to the same list. It does not hide module errors
                // that were collected earlier.
                if (ElectrochemicalInterface != null)
                {
                    // calling initialize on the EI must be done AFTER the integrator has been initialized!
                    // see HCapacity.CalibrationFactor
                    if (!ElectrochemicalInterface.IsInitialized)
                    {
                        ElectrochemicalInterface.Initialize();
                    }
                }
            }
            catch (Exception e)
            {
                exceptionList.Add(e);
            }
            return exceptionList;
        }

        /// <summary>
        /// Re-runs Initialize only on modules that are both connected and already initialized.
        /// Errors are written to the trace and are not returned to the caller.
        /// </summary>
        internal void ReInitialize()
        {
            var modules = GetAvailableRenteriaModules();
            foreach (var hRenteriaModuleBase in modules)
            {
                try
                {
                    if (hRenteriaModuleBase.IsConnected && hRenteriaModuleBase.IsInitialized)
                    {
                        hRenteriaModuleBase.Initialize();
                    }
                }
                catch (Exception ex)
                {
                    EcoTrace.TraceError(ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// The finalizer path skips the steps in Dispose that would touch the EI through managed
        /// objects.
        /// </summary>
        ~Instrument()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the first call does any work. If connections are still open, an explicit dispose
        /// first resets the EI modes, and both paths then release the embedded objects once,
        /// whatever the count was. The count is then forced to 0.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
                if (_refCount > 0)
                {
                    if (disposing && ElectrochemicalInterface != null)
                    {
                        DeInitialize();
                    }
                    ReleaseEmbeddedObjects();
                }
                _refCount = 0;
                // Put the still existing embedded code on the remove list
                if (disposing && ElectrochemicalInterface != null)
                {
                    ElectrochemicalInterface.DisposeUpdater();
                }
            }
        }

        /// <summary>
        /// Only values that the EI's descriptor reports as supported are reset: FI20 is turned off
        /// and the operation mode goes back to normal. An access violation or ApkException is
        /// treated as a lost connection and only traced, while any other exception reaches the
        /// caller.
        /// </summary>
        private void DeInitialize()
        {
            try
            {
                GetSetValueDescriptor gsd = ElectrochemicalInterface.GetGetSetValueDescriptor();
                if (gsd.SupportsValue("FI20Mode"))
                {
                    ElectrochemicalInterface.FI20Mode = FI20Mode.ModeFI20_Off;
                }
                if (gsd.SupportsValue("OperationMode"))
                {
                    ElectrochemicalInterface.OperationMode = OperationMode.Mode_Normal;
                }
            }
            catch (AccessViolationException)
            {
                EcoTrace.TraceInfo("Connection unavailable during Instrument.ReleaseEmbeddedObjects", null);
            }
            catch (ApkException)
            {
                EcoTrace.TraceInfo("Connection unavailable during Instrument.ReleaseEmbeddedObjects", null);
            }
        }

        /// <summary>
        /// Matching module entries are marked unavailable rather than taken out of the collection,
        /// and the module is then dropped from the active EI's additional modules. This needs an
        /// active EI.
        /// </summary>
        public void RemoveModule(HRenteriaModuleBase module)
        {
            foreach(var m in RenteriaModules.AvailableRenteriaModules)
            {
                if (m.HRenteriaModule.Equals(module))
                    m.Available.BoolValue = false;
            }
            ElectrochemicalInterface.AdditionalRenteriaModules.Remove(module);
        }

        /// <summary>
        /// Requires an open connection and an integrator of type HI20. Otherwise it throws before
        /// any hardware setting changes.
        /// </summary>
        public double CalibrateIntegrator()
        {
            if (IsConnected == false)
            {
                throw new ApkExceptionEObjectNotConnected();
            }

            var integrator = FindModuleWithRole(ModuleRole.Integrator) as HI20;
            if (integrator == null)
            {
                throw new NullReferenceException("No integrator available");
            }

            I20 intModule = integrator.I20;
            HEISampler sampler = null;

            // prepare EI
            var ei = ElectrochemicalInterface;
            // Adds a reference on the EI's embedded object over the integrator's function call
            // layer. The finally block releases it on every exit path.
            ei.CreateOrAddRefEmbObject(intModule.FunctionCallLayer);
            try
            {
                // The EI gets fixed settings for the run. The loop below assumes a current of 1
                // uA, as its own comment states.
                ei.Mode = Mode.Potentiostatic;
                ei.Bandwidth = Bandwidth.High_Stability;
                ei.CurrentRange = CurrentRange.CR13_1uA;
                ei.Setpoint = 1;
                ei.Cell = OnOff.On;

                // prepare sampler
                sampler = HEISampler.CreateSingleSegmentSampler(
                    this, false, false, true, true, 20000);
                // The sampler is embedded on the same layer and is used for single reads of the
                // integrator and time signals.
                sampler.CreateOrAddRefEmbObject(intModule.FunctionCallLayer);

                // The charge signal is looked up for this particular integrator, while time is a
                // system-wide signal.
                HCalcProperty value = Signals.SearchProperty(integrator, SystemSignal.Integrator);
                HCalcProperty time = Signals.SearchProperty(SystemSignal.Time);

                // run for 1 sec, measure charge, repeat for counting
                double QInSum = 0;
                double QtestSum = 0;

                // Each of the five cycles discharges the integrator with a 1 s integration time,
                // waits, releases the discharge, and then takes two samples one second apart.
                for (int i = 0; i < 5; i++)
                {
                    intModule.Discharge = true;
                    intModule.IntegrationTime = I20.IntegrationTimeDef.I1s;
                    Thread.Sleep(1000);
                    intModule.Discharge = false;
                    sampler.PrepareAndSample();
                    // The first reading is negated and the second is added, so QIn and tIn become
                    // the increase over the interval. For example, raw charge readings of 2 and
                    // then 7 give 5 before the division by CalibrationFactor.
                    double QIn = -value.Value / integrator.CalibrationFactor; // [nC] positive
                    double tIn = -time.Value; // [s] positive
                    Thread.Sleep(1000);
                    sampler.PrepareAndSample();
                    QIn += value.Value / integrator.CalibrationFactor;
                    tIn += time.Value;
                    double current = 1E-6; // current setpoint 1 uA
                    // Expected charge is the fixed current times the measured interval, so 1E-6
                    // times 1.0 s gives 1E-6.
                    double Qtest = current * tIn;
                    QtestSum += Qtest;
                    QInSum += QIn;
                    Console.WriteLine("Current {0} Time {1}", current, tIn);
                    Console.WriteLine("Charge {0}, Calculated {2}, Factor {1}", QIn, Qtest / QIn, Qtest);
                }

                // This is the ratio of the summed values, not an average of the per-cycle factors,
                // so cycles with longer intervals weigh more.
                double correctionfactor = QtestSum / QInSum;
                Console.WriteLine("Mean factor {0}", correctionfactor);
                // Rounded to two decimals, so 1.0204 becomes 1.02.
                correctionfactor = Math.Round(correctionfactor, 2);
                return correctionfactor;
            }
            finally
            {
                // Runs on a normal return and on any exception. It zeroes the setpoint, switches
                // the cell off and drops the EI reference, and it releases the sampler only if it
                // was created.
                ei.Setpoint = 0;
                ei.Cell = OnOff.Off;
                ei.ReleaseConnection();
                if (sampler != null)
                {
                    sampler.ReleaseConnection();
                }
            }
        }
    }
}
