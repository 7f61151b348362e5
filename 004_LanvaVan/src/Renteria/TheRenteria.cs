/*
 * Keeps, for each instrument, a table of hardware objects keyed by role URI. It also has a static
 * map from InstrumentId to instance and an optional default instance that is created lazily and is
 * not in the map. RegisterInstrument fills the table from the instrument's electrochemical
 * interface, signals, available modules and extra objects, and sets the line frequency;
 * UnregisterInstrument removes those keys again. Role lookups return registered objects, and most
 * Find* helpers create and register a surrogate module when none is present. Static FindInstance
 * overloads check the default instance first and then the map. InitializeMinimal briefly attaches
 * each creatable non-main module to run its minimal setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Renteria
{
    using LanvaVan.Renteria.Ats;
    using LanvaVan.Renteria.Apk;
    using LanvaVan.Renteria.RenteriaHardware;
    using LanvaVan.Renteria.Simulation;
    using LanvaVan.Renteria.TestAdvanced;
    using System.Windows.Forms;
    using LanvaVan.Properties;
    using LanvaVan.Utils;
    using LanvaVan.Utils.Sequencer;
    

    public sealed class TheRenteria
    {
        /// <summary>
        /// app is upper-cased first, so matching ignores case; for example (USB_IF050, "adv") gives
        /// ".\adv.IF050.bin". An unsupported processor throws, while an unknown app name for a
        /// supported processor falls through to "Error".
        /// </summary>
        public static string GetEmbeddedFileName(ProcessorType procType, string app)
        {
            app = app.ToUpper();
            switch (procType)
            {
            case ProcessorType.USB_IF030:
                if (app == "ADK") return adkFile30;
                if (app == "ADV") return advFile30;
                if (app == "AST") return astFile30;
                break;
            case ProcessorType.USB_IF040:
                if (app == "ADK") return adkFile40;
                if (app == "ADV") return advFile40;
                if (app == "AST") return astFile40;
                break;
            case ProcessorType.USB_IF050:
                if (app == "ADK") return adkFile50;
                if (app == "ADV") return advFile50;
                if (app == "AST") return astFile50;
                break;
            case ProcessorType.USB_IF041:
                if (app == "ADK") return adkFile41;
                if (app == "ADV") return advFile41;
                if (app == "AST") return astFile41;
                break;
            default:
                throw new NotSupportedException(String.Format("Not supported processorType {0}", procType));
            }
            return "Error";
        }

        /// <summary>
        /// The paths are relative to the process working directory. IF030 files end in .x, IF040
        /// files are plain .bin, and IF050/IF041 files carry the processor name before .bin.
        /// </summary>
        private const string astFile30 = @".\ast.x";
        private const string astFile40 = @".\ast.bin";
        private const string astFile50 = @".\ast.IF050.bin";
        private const string astFile41 = @".\ast.IF041.bin";
        private const string adkFile30 = @".\adk.x";
        private const string adkFile40 = @".\adk.bin";
        private const string adkFile50 = @".\adk.IF050.bin";
        private const string adkFile41 = @".\adk.IF041.bin";
        private const string advFile30 = @".\adv.x";
        private const string advFile40 = @".\adv.bin";
        private const string advFile50 = @".\adv.IF050.bin";
        private const string advFile41 = @".\adv.IF041.bin";
        /// <summary>
        /// Set by RegisterInstrument and cleared by UnregisterInstrument. Simulator, GetInstrument
        /// and surrogate signal creation read it, so they see null between those calls.
        /// </summary>
        private Instrument _renteriaInstrument;
        private RenteriaConnection _renteriaConnection;
        private Ats.Instrument _instrumentType = Ats.Instrument.Error;
        private bool _isInitialized = false;
        private InstrumentSimulator _simulator = null;
        private bool _isMeasuring = false;
        private readonly object _isMeasuringLock = new object();
        public event ValueChangeEventHandler<bool> IsMeasuringChangedEvent;

        /// <summary>
        /// Keys are role URIs such as "EI_0". AddToUriTable keeps the first object registered under
        /// a key and rejects later duplicates.
        /// </summary>
        public Dictionary<string, HEIObjectBase> RegisterTable { get; set; } = new Dictionary<string, HEIObjectBase>();


        /// <summary>
        /// The null check skips raising the event when there are no subscribers.
        /// </summary>
        private void OnIsMeasuringChangedEvent(bool oldValue, bool newValue)
        {
            if (IsMeasuringChangedEvent != null)
                IsMeasuringChangedEvent(this, new ValueChangeEventArgs<bool>(oldValue, newValue));
        }

        /// <summary>
        /// The constructor is private, so new instances come only from DefaultInstance or
        /// CreateInstance.
        /// </summary>
        private TheRenteria() { }

        static private TheRenteria _defaultInstance = null;

        public static TheRenteria DefaultInstance
        {
            // The instance is created on first read. It is not added to _theRenterias, so
            // GetInstances, FindInstance and GetInstrument check it separately.
            get { if (_defaultInstance == null) _defaultInstance = new TheRenteria(); return _defaultInstance; }
            set { _defaultInstance = value; }
        }

        /// <summary>
        /// The field is static, so every instance reports the frequency set by whichever instrument
        /// was registered last.
        /// </summary>
        private static LineFrequency _lineFrequency = LineFrequency._50Hz;

        public static TheRenteria CreateInstance(InstrumentId serial)
        {
            // Returns null when the serial is already registered, so callers must check the result
            // before using it. Instruments register in parallel (the SDK's ConnectToInstruments).
            lock (_theRenterias)
            {
                // Check and add happen under one lock, so two parallel registrations of one serial
                // cannot both get an instance.
                if (_theRenterias.ContainsKey(serial)) return null;
                TheRenteria theRenteria = new TheRenteria();
                _theRenterias.Add(serial, theRenteria);
                return theRenteria;
            }
        }
        /// <summary>
        /// Removing a serial that is not present does nothing.
        /// </summary>
        public static void RemoveInstance(InstrumentId serial)
        {
            _theRenterias.Remove(serial);
        }
        public static TheRenteria GetInstance(InstrumentId serial)
        {
            // The null check is needed because Dictionary.ContainsKey throws on a null key, and
            // GetInstance(string) passes null for unknown serials.
            if (serial == null) return null;
            if (_theRenterias.ContainsKey(serial))
                return _theRenterias[serial];
            return null;
        }
        /// <summary>
        /// The string may be either the UI serial or the internal serial; anything else gives null.
        /// </summary>
        public static TheRenteria GetInstance(string serial)
        {
            return GetInstance(GetInstrumentIdFromString(serial));
        }

        public static IEnumerable<TheRenteria> GetInstances()
        {
            // The default instance is yielded first, and only if it is not also in the map, so no
            // instance appears twice. The iterator runs lazily, so it reflects the map as it is at
            // enumeration time.
            if (_defaultInstance != null && !_theRenterias.ContainsValue(_defaultInstance)) yield return _defaultInstance;
            foreach (TheRenteria instance in _theRenterias.Values)
                yield return instance;
        }

        public static IEnumerable<InstrumentId> GetSerials()
        {
            // Dictionary.Keys is a live view of the map, so later additions and removals show up
            // in it.
            return _theRenterias.Keys;
        }

        /// <summary>
        /// find therenteria instance where the module is registered
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        public static TheRenteria FindInstance(HEIObjectBase module)
        {
            // ContainsValue scans each table linearly. If no table holds the module but it is
            // connected to an embedded object, the lookup falls back to that object's function
            // call layer.
            if (_defaultInstance != null && _defaultInstance.RegisterTable.ContainsValue(module)) return _defaultInstance;

            foreach (TheRenteria instance in _theRenterias.Values)
                if (instance.RegisterTable.ContainsValue(module)) return instance;

            if (module.IsConnected && module.EObjectBase is EmbObjectBase)
                return TheRenteria.FindInstance(((EmbObjectBase)module.EObjectBase).FunctionCallLayer);
            return null;
        }

        public static TheRenteria FindInstance(Instrument instrument)
        {
            // The default instance is compared first, then each mapped instance, and the first one
            // holding this instrument wins.
            if (_defaultInstance != null && _defaultInstance._renteriaInstrument == instrument) return _defaultInstance;
            foreach (TheRenteria theRenteria in _theRenterias.Values)
            {
                if (theRenteria._renteriaInstrument == instrument)
                    return theRenteria;
            }
            return null;
        }
        /// <summary>
        /// find therenteria instance where the fcl is uses
        /// </summary>
        /// <param name="fcl"></param>
        /// <returns></returns>
        public static TheRenteria FindInstance(FunctionCallLayer fcl)
        {
            // GetInstances includes the default instance. Only connected instances are compared,
            // and object.Equals tolerates a null layer on either side.
            foreach (TheRenteria theRenteria in TheRenteria.GetInstances())
                if (theRenteria.Connection != null && 
                    theRenteria.Connection.IsConnected && 
                    Equals(theRenteria.Connection.Ast.Communication.FunctionCallLayer, fcl))
                    return theRenteria;
            return null;
        }
        /// <summary>
        /// Search and return an initialized  The renteria instance defined by a serial number from all registered instruments.
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        public static TheRenteria FindInstance(string serialNumber)
        {
            // Null or empty input returns null before the map is searched. Only mapped instances
            // are searched, never an unmapped default instance.
            if(string.IsNullOrEmpty(serialNumber))
                return null;

            foreach (var serial in _theRenterias.Keys)
                if (serial.SerialUsedInUI == serialNumber || serial.ToString() == serialNumber)
                    return _theRenterias[serial];

            return null;
        }

        public InstrumentId GetSerial()
        {
            // This is a reverse lookup by instance, so the default instance returns null unless it
            // was also added through CreateInstance.
            foreach (InstrumentId serial in _theRenterias.Keys)
                if (_theRenterias[serial] == this)
                    return serial;
            return null;
        }

        public static InstrumentId GetInstrumentIdFromString(string serial)
        {
            foreach (InstrumentId id in _theRenterias.Keys)
                if (id.SerialUsedInUI == serial || id.SerialUsedInternal == serial)
                    return id;
            return null;
        }

        private static readonly Dictionary<InstrumentId, TheRenteria> _theRenterias = new Dictionary<InstrumentId, TheRenteria>();

        public LineFrequency LineFrequency
        {
            get
            {
                return _lineFrequency;
            }
            private set
            {
                _lineFrequency = value;
            }
        }

        public static int LinePeriodTimeInMicroseconds(LineFrequency lineFrequency)
        {
            // 50 Hz gives 20000 µs, which is 1/50 s. Any other frequency gives 16666 µs, which is
            // 1/60 s truncated.
            return (lineFrequency == LineFrequency._50Hz) ? 20000 : Convert.ToInt32(16666);
        }

        public int LinePeriodTimeInMicroseconds()
        {
            return LinePeriodTimeInMicroseconds(this.LineFrequency);
        }


        private void SetLineFrequency(Instrument renteria)
        {
            // Only the first available main module decides the frequency.
            List<RenteriaModuleProperties> mainModules = renteria.RenteriaModules.GetAvailableMainModules();
            if (mainModules.Count > 0 && mainModules[0].ContainsKeyValuePairXml("LineFrequency"))
            {
                string freqString = mainModules[0].GetKeyValuePairXml<string>("LineFrequency").Value;
                // Enum.Parse is case-sensitive, so the stored string must equal a LineFrequency
                // member name such as "_50Hz"; any other text throws ArgumentException.
                this.LineFrequency = (LineFrequency)Enum.Parse(typeof(LineFrequency), freqString);
            }
            else
                this.LineFrequency = LineFrequency._50Hz;
        }

        /// <summary>
        /// The order matters. The old interface's objects are removed while _renteriaInstrument
        /// still describes them, and Clear also drops surrogates and manually registered objects.
        /// After the index changes, everything is registered again and the hardware is
        /// reinitialized only if it is connected. With no registered instrument, the method does
        /// nothing.
        /// </summary>
        public void SelectEI(int index)
        {
            Instrument renteria = _renteriaInstrument;
            if (renteria != null)
            {
                this.UnregisterInstrument(renteria);
                this.Clear();
                renteria.SelectEI(index);

                this.RegisterInstrument(renteria);
                if (renteria.IsConnected)
                    renteria.ReInitialize();
            }
        }


        /// <summary>
        /// Duplicate role URIs do not stop registration; each one raises a message box and is
        /// skipped. The line frequency is set last, from the instrument's modules.
        /// </summary>
        public void RegisterInstrument(Instrument renteria)
        {
            _renteriaInstrument = renteria;
            if (renteria.ElectrochemicalInterface != null)
                RegisterEI(renteria.ElectrochemicalInterface);
            RegisterSignals(renteria.Signals);
            RegisterRenteriaModules(renteria.RenteriaModules);
            RegisterAdditonalHEIObjects(renteria.AdditionalEIObjects);
            SetLineFrequency(renteria);
        }
        /// <summary>
        /// Only keys that come from the instrument are removed. Surrogates created by the Find*
        /// helpers stay until Clear is called.
        /// </summary>
        public void UnregisterInstrument(Instrument renteria)
        {
            _renteriaInstrument = null;
            if (renteria.ElectrochemicalInterface != null)
                UnregisterEI(renteria.ElectrochemicalInterface);
            UnregisterSignals(renteria.Signals);
            UnregisterRenteriaModules(renteria.RenteriaModules);
            UnregisterAdditonalHEIObjects(renteria.AdditionalEIObjects);
        }

        public void RegisterEI(HEI ei)
        {
            // The interface, its control and every setpoint returned by CollectAllSetpoints each
            // get their own role key.
            AddToUriTable(ei.RoleUri, ei);
            AddToUriTable(ei.HEIControl.RoleUri, ei.HEIControl);
            foreach (HEISetpoint setpoint in ei.HEISetpointControl.CollectAllSetpoints())
            {
                AddToUriTable(setpoint.RoleUri, setpoint);
            }
        }

        private void AddToUriTable(string key, HEIObjectBase o)
        {
            // The first registration wins. A later object with the same key is reported in a modal
            // MessageBox, which blocks the calling thread until closed, and is then dropped.
            if (RegisterTable.ContainsKey(key))//its already there
            {
                MessageBox.Show("Please deselect in Hardware Setup (" + o + ")", "Multiple specification of role " + key);
                return;
            }
            RegisterTable.Add(key, o);
        }

        private void RegisterSignals(Signals signals)
        {
            // Raw signals are registered before calculated ones, so a calculated signal reusing a
            // raw signal's role is the one rejected.
            foreach (var signal in signals.RawProperties)
            {
                AddToUriTable(signal.RoleUri, signal);
            }
            foreach (var signal in signals.CalcProperties)
            {
                AddToUriTable(signal.RoleUri, signal);
            }
        }

        private void UnregisterSignals(Signals signals)
        {
            foreach (var signal in signals.RawProperties)
            {
                RegisterTable.Remove(signal.RoleUri);
            }
            foreach (var signal in signals.CalcProperties)
            {
                RegisterTable.Remove(signal.RoleUri);
            }
        }

        public void RegisterRenteriaModules(RenteriaModules renteriaModules)
        {
            foreach (var module in renteriaModules.Modules)
            {
                // Modules are registered only when their Available flag is true;
                // UnregisterRenteriaModules applies the same filter.
                if (module.Available.BoolValue)
                {
                    RegisterRenteriaModule(module);
                }
            }
        }

        private void RegisterRenteriaModule(RenteriaModuleProperties p)
        {
            LanvaVan.Utils.EcoTrace.TraceVerbose("RegisterRenteriaModule " + p.ItemRoleUri, null, "RegisterRenteriaModule");

            // The module's HRenteriaModule object is stored under the item role URI, not the
            // properties object itself.
            AddToUriTable(p.ItemRoleUri, p.HRenteriaModule);
        }
        public void UnregisterRenteriaModules(RenteriaModules renteriaModules)
        {
            foreach (var module in renteriaModules.Modules)
            {
                if (module.Available.BoolValue)
                {
                    UnregisterRenteriaModule(module);
                }
            }
        }

        private void UnregisterRenteriaModule(RenteriaModuleProperties p)
        {
            RegisterTable.Remove(p.ItemRoleUri);
        }

        public void RegisterAdditonalHEIObjects(List<HEIObjectBase> objects)
        {
            // Objects are added in list order, so the first of two duplicates is kept.
            objects.ForEach(o => { AddToUriTable(o.RoleUri, o); });
        }

        public void UnregisterAdditonalHEIObjects(List<HEIObjectBase> objects)
        {
            objects.ForEach(o => { RegisterTable.Remove(o.RoleUri); });
        }

        public void UnregisterEI(HEI ei)
        {
            RegisterTable.Remove(ei.RoleUri);
            RegisterTable.Remove(ei.HEIControl.RoleUri);
            // The main module's role key is removed here too, besides the keys RegisterEI added.
            RegisterTable.Remove(ei.MainModule.RoleUri);
            foreach (HEISetpoint setpoint in ei.HEISetpointControl.HEISetpointCollection)
            {
                RegisterTable.Remove(setpoint.RoleUri);
            }
        }

        public void RegisterObject(HEIObjectBase Object)
        {
            AddToUriTable(Object.RoleUri, Object);
        }

        public void UnregisterObject(HEIObjectBase Object)
        {
            RegisterTable.Remove(Object.RoleUri);
        }

        /// <summary>
        /// This empties the whole table, including surrogates and objects added through
        /// RegisterObject.
        /// </summary>
        public void Clear()
        {
            RegisterTable.Clear();
        }

        public void DumpTable()
        {
            // The key/object pairs are written to standard output.
            foreach (string key in RegisterTable.Keys)
                Console.WriteLine("{0}, {1}", key, RegisterTable[key]);
        }

        public HEIObjectBase FindObjectByRole(ModuleRole roleUri, int index)
        {
            // The key is the enum name plus the index; for example, ModuleRole.Dac with 1 gives
            // "Dac_1". The non-throwing lookup returns null when the key is missing.
            string key = String.Format("{0}_{1}", roleUri, index);
            return FindObjectWithRoleUri(key, false);
        }
      
        public bool ContainsObjectWithRole(ModuleRole roleUri, int index)
        {
            string key = string.Format("{0}_{1}", roleUri, index);
            return ContainsObjectWithRoleUri(key);
        }
        public bool ContainsObjectWithRoleUri(string roleUri)
        {
            return RegisterTable.ContainsKey(roleUri);
        }

        /// <summary>
        /// Search for an object with the given roleURI
        /// </summary>
        /// <param name="roleUri"></param>
        /// <returns>The object or null</returns>
        public HEIObjectBase FindObjectWithRoleUri(string roleUri)
        {
            return FindObjectWithRoleUri(roleUri, true);
        }
        public HEIObjectBase FindObjectWithRoleUri(string roleUri, bool throwException)
        {
            // With throwException set, the dictionary indexer throws KeyNotFoundException for a
            // missing key; otherwise a missing key yields null.
            if (throwException)
            {
                return RegisterTable[roleUri];
            }
            if (ContainsObjectWithRoleUri(roleUri))
            {
                return RegisterTable[roleUri];
            }
            return null;
        }

        public Instrument GetInstrument()
        {
            return _renteriaInstrument;
        }

        public static Instrument GetInstrument(HEI hei)
        {
            // The default instance is checked first, then each mapped instance. object.Equals
            // handles a null interface.
            if (TheRenteria._defaultInstance != null &&
                TheRenteria._defaultInstance._renteriaInstrument != null &&
                Equals(TheRenteria._defaultInstance._renteriaInstrument.ElectrochemicalInterface, hei))
                return TheRenteria._defaultInstance._renteriaInstrument;
            
            foreach (TheRenteria instance in _theRenterias.Values)
            {
                Instrument instrument = instance.GetInstrument();
                if (instrument != null &&
                    Equals(instrument.ElectrochemicalInterface, hei))
                    return instrument;
            }
            return null;
        }

        public HEI GetMainElectrochemicalInterface()
        {
            return GetMainElectrochemicalInterface(0);
        }


        public HEI GetMainElectrochemicalInterface(int index)
        {
            string key = String.Format("EI_{0}", index);
            // This uses the throwing lookup, so a missing "EI_n" key raises KeyNotFoundException.
            // If the stored object is not an HEI, the result is null.
            return FindObjectWithRoleUri(key) as HEI ;
        }

        public HEI[] ElectrochemicalInterfaces()
        {
            List<HEI> mainEis = new List<HEI>();
            int index = 0;
            // Indices are probed from 0 upward and the loop stops at the first gap. For example,
            // with EI_0 and EI_2 registered, only EI_0 is returned.
            while (this.ContainsObjectWithRoleUri(String.Format("EI_{0}", index)))
            {
                mainEis.Add(GetMainElectrochemicalInterface(index++));
            }
            return mainEis.ToArray();
        }


        public List<T> CollectModules<T>() where T : HEIObjectBase
        {
            List<T> result = new List<T>();
            
            foreach (HEIObjectBase module in this.RegisterTable.Values)
            {
                // Surrogates are excluded. The order follows the dictionary's enumeration.
                if (module is T && !module.IsSurrogate)
                    result.Add((T)module);
            }
            return result;
        }

        public List<HRenteriaModuleBase> CollectModulesWithInterface<T>()
        {
            List<HRenteriaModuleBase> result = new List<HRenteriaModuleBase>();

            foreach (HEIObjectBase module in this.RegisterTable.Values)
            {
                // T has no constraint, so it can be an interface; matches must also be
                // HRenteriaModuleBase objects.
                if(module is HRenteriaModuleBase && module is T && !module.IsSurrogate)
                    result.Add(module as HRenteriaModuleBase);
            }
            return result;
        }

        /// <summary>
        /// An existing registered module is returned as-is. Otherwise the factory's module is
        /// marked as a surrogate with the "role_index" text and registered under its RoleUri. If an
        /// instrument with modules is present, its signals are also created, marked as surrogates
        /// and registered. If the factory result is not a T, null is returned and nothing is
        /// registered.
        /// </summary>
        private T FindModuleOrCreateSurrogate<T>(ModuleRole role, int index, RenteriaModule surrogateType) where T : HRenteriaModuleBase
        {
            T module = FindObjectByRole(role, index) as T;
            if (module == null)
            {
                module = RenteriaFactory.CreateHRenteriaModule(surrogateType, index) as T;
                if (module != null)
                {
                    module.IsSurrogate = true;
                    module.SurrogateRole = String.Format("{0}_{1}", role, index);
                    RegisterObject(module);
                    if (_renteriaInstrument != null && _renteriaInstrument.RenteriaModules != null)
                    {
                        var signals = RenteriaFactory.CreateSignalsForModule(_renteriaInstrument.RenteriaModules, module, _renteriaInstrument);
                        foreach (HProperty signal in signals.CollectAllSignals())
                        {
                            // Each surrogate signal's surrogate role is its own role URI.
                            signal.SurrogateRole = signal.RoleUri;
                            signal.IsSurrogate = true;

                            this.RegisterObject(signal);
                        }
                    }
                }
            }
            return module;
        }

        public HEI FindHEI()
        {
            return FindHEI(0);
        }
        public HEI FindHEI(int index)
        {
            // Unlike the module helpers, a surrogate HEI is not registered, so each call for a
            // missing index builds a new PGSTAT302N-based object.
            if (ContainsObjectWithRoleUri(String.Format("EI_{0}", index)))
            {
                return GetMainElectrochemicalInterface(index);
            }
            else
            {
                HEI heiSurrogate = RenteriaFactory.CreateElectroChemicalInterface(RenteriaModule.PGSTAT302N);
                heiSurrogate.Index = index;
                heiSurrogate.IsSurrogate = true;
                return heiSurrogate;
            }
        }

        public HDac164 FindDac()
        {
            return FindDac(0);
        }

        public HDac164 FindDac(int index)
        {
            return FindModuleOrCreateSurrogate<HDac164>(ModuleRole.Dac, index, RenteriaModule.DAC164);
        }

        public HAdc164 FindAdc()
        {
            return FindAdc(0);
        }

        public HAdc164 FindAdc(int index)
        {
            return FindModuleOrCreateSurrogate<HAdc164>(ModuleRole.Adc, index, RenteriaModule.ADC164);
        }



        public HRenteriaModuleBase FindFIA()
        {
            return FindFIA(0);
        }


        public HRenteriaModuleBase FindFIA(int index)
        {
            // FRA2 is the surrogate type when the caller gives none.
            return this.FindFIA(index, RenteriaModule.FRA2);
        }

        public HRenteriaModuleBase FindFIA(int index, RenteriaModule surrogateType)
        {
            return FindModuleOrCreateSurrogate<HRenteriaModuleBase>(ModuleRole.Fra, 0, surrogateType);
        }

        /// <summary>
        /// This finder and the ones after it both look up and create at index 0.
        /// </summary>
        public HEqcm FindEqcm()
        {
            return FindModuleOrCreateSurrogate<HEqcm>(ModuleRole.Eqcm, 0, RenteriaModule.EQCM);
        }

        public HRenteriaModuleBase FindBa()
        {
            return FindModuleOrCreateSurrogate<HRenteriaModuleBase>(ModuleRole.BipotArray, 0, RenteriaModule.BA);
        }

        public HECD FindEcd()
        {
            return FindModuleOrCreateSurrogate<HECD>(ModuleRole.ECD, 0, RenteriaModule.ECD);
        }

        public HRenteriaModuleBase FindPx()
        {
            return FindModuleOrCreateSurrogate<HRenteriaModuleBase>(ModuleRole.pX1000, 0, RenteriaModule.pX1000);
        }

        public HI20 FindIntegrator()
        {
            return FindModuleOrCreateSurrogate<HI20>(ModuleRole.Integrator, 0, RenteriaModule.I20);
        }

        public HAdc750 FindAdcHs()
        {
            return FindModuleOrCreateSurrogate<HAdc750>(ModuleRole.HighSpeedAdc, 0, RenteriaModule.ADC750);
        }

        public HIME663 FindIME()
        {
            return FindModuleOrCreateSurrogate<HIME663>(ModuleRole.Mde, 0, RenteriaModule.IME663);
        }
        public HMux FindMux()
        {
            return FindModuleOrCreateSurrogate<HMux>(ModuleRole.Mux, 0, RenteriaModule.Mux);
        }
        public HDio FindDio()
        {
            return FindModuleOrCreateSurrogate<HDio>(ModuleRole.Dio, 0, RenteriaModule.DIO48);
        }

        public bool IsInitialized { get { return _isInitialized; } }

        public void DeInitialize()
        {
            // Only the flag is cleared; no module or connection is released.
            _isInitialized = false;
        }


        public void InitializeMinimal(RenteriaConnection connection)
        {
            EcoTrace.TraceVerbose("TheRenteria.InitializeMinimal", null, "InitializeMinimal");

            // The two base-stat modules are set up before the loop, which skips main modules.
            InitializeMinimalRenteriaModule(new HBaseStat(RenteriaModule.PGSTAT797), connection);
            InitializeMinimalRenteriaModule(new HBaseStat(RenteriaModule.PGSTAT30), connection);

            // The poll time is pushed before per-module setup and popped afterwards, so it applies
            // only during this sequence.
            connection.Ast.PushPollTime(1);

            foreach (RenteriaModule am in Enum.GetValues(typeof(RenteriaModule)))
            {
                if (RenteriaModuleConvert.IsMainModule(am))
                    continue;

                if (!RenteriaFactory.CanCreateHRenteriaModule(am))
                    continue;

                HRenteriaModuleBase renteriaModule = null;
                try
                {
                    renteriaModule = null;
                    // Only ApkException from module creation is caught; it is logged and that
                    // module is skipped.
                    renteriaModule = RenteriaFactory.CreateHRenteriaModule(am, 0);
                }
                catch (ApkException ex)
                {
                    EcoTrace.TraceWarning(String.Format("ApkException minimal while creating module minimal {0}: {1}", am, ex.Message), null, "InitializeMinimal");
                }
                if (renteriaModule != null)
                {
                    try
                    {
                        InitializeMinimalRenteriaModule(renteriaModule, connection);
                    }
                    catch (Exception ex)
                    {
                        EcoTrace.TraceWarning(String.Format("Error while initializing minimal {0}: {1}", renteriaModule.RenteriaModule, ex.Message), null, "InitializeMinimal");
                    }
                }

            }

            connection.Ast.PopPollTime();

            // The flag is set even when individual modules failed and only logged warnings.
            _isInitialized = true;

        }

        private void InitializeMinimalRenteriaModule(HRenteriaModuleBase renteriaModule, RenteriaConnection connection)
        {
            try
            {
                EcoTrace.TraceVerbose(String.Format("TheRenteria.InitializeMininal {0}", renteriaModule), null, "InitializeMinimalRenteriaModule");
                // The module is attached to the AST function call layer before InitializeMinimal.
                // The finally block releases it, so no module stays connected after setup, whether
                // or not setup succeeded.
                renteriaModule.CreateOrAddRefEmbObject(connection.Ast.Communication.FunctionCallLayer);
                renteriaModule.InitializeMinimal();
            }
            catch (Exception ex)
            {
                EcoTrace.TraceWarning(String.Format("TheRenteria.Initialize {0} failed {1}", renteriaModule, ex), null, "InitializeMinimalRenteriaModule");
            }
            finally
            {
                if (renteriaModule.IsConnected)
                    renteriaModule.ReleaseConnection();
            }
        }

        public RenteriaConnection Connection
        {
            get { return _renteriaConnection; }
            set { _renteriaConnection = value; }
        }
        public bool IsMeasuring
        {
            get
            {
                lock (_isMeasuringLock)
                {
                    return _isMeasuring;
                }
            }
            set
            {
                bool oldValue = _isMeasuring;
                bool newValue = value;
                // Only the assignment is locked. The event fires after the lock is released and
                // only when the value actually changes.
                lock (_isMeasuringLock)
                {
                    _isMeasuring = value;
                }
                if (oldValue != newValue)
                    OnIsMeasuringChangedEvent(oldValue, newValue);
            }
        }

        public Ats.Instrument InstrumentType
        {
            get { return _instrumentType; }
            set { _instrumentType = value; }
        }

        public InstrumentSimulator Simulator
        {
            get
            {
                // A new simulator is created when there is none or when it belongs to another
                // instrument. A value given to the setter is therefore replaced on the next read
                // if its Instrument differs from the registered one.
                if (_simulator == null || _simulator.Instrument != _renteriaInstrument)
                    _simulator = new InstrumentSimulator(_renteriaInstrument, false);
                return _simulator;
            }
            set { _simulator = value; }
        }

        /// <summary>
        /// An instance that is not connected returns null. Only the first available main module is
        /// examined. A Warning comes back when the stored type is Systat or that module is an
        /// HSystat, unless the hardware id matches. For example, stored type Systat with module
        /// M101 and hardware id PGSTAT101 returns null. A non-Systat stored type with an HSystat
        /// module returns a Warning, and so does a Systat stored type with no main modules, with an
        /// empty message.
        /// </summary>
        public ResultInfo CheckInstrumentType()
        {
            bool correctExpectation = false;
            bool conmmandMightNotBeSupported = false;
            bool isCorrectInstrument = false;
            string message = string.Empty;

            if ((Connection != null) && (Connection.IsConnected))
            {
                // there is some kind of working instrument
                //check type
                if (this.InstrumentType == Ats.Instrument.Systat)
                {
                    // Systat or Demo - not evaluatable
                    correctExpectation = true;
                }

                foreach (RenteriaModuleProperties module in this.GetInstrument().RenteriaModules.AvailableMainModules)
                {
                    HSystat systat = module.HRenteriaModule as HSystat;
                    message = string.Format(Resource.WrongInstrumentConnected, module.RenteriaModule);

                    // parts not supporting this command gives errors.
                    if (systat == null)
                        break;

                    RenteriaModule systatM = systat.RenteriaModule;
                    // M101 and M204 are compared under their PGSTAT101 and PGSTAT204 equivalents.
                    if (systatM == RenteriaModule.M101) systatM = RenteriaModule.PGSTAT101;
                    if (systatM == RenteriaModule.M204) systatM = RenteriaModule.PGSTAT204;

                    conmmandMightNotBeSupported = true;

                    // Because of the &&, GetHardwareId is called only when the stored type is
                    // Systat.
                    bool systatCorrect = correctExpectation && systat.GetHardwareId() == systatM;
                    isCorrectInstrument = systatCorrect;
                    break;
                }

                if (conmmandMightNotBeSupported || correctExpectation)
                {
                    if (!isCorrectInstrument)
                    {
                        return new ResultInfo(ResultInfo.ResultLevel.Warning, message, this);
                    }
                    else if (conmmandMightNotBeSupported && !isCorrectInstrument)
                    {
                        return new ResultInfo(ResultInfo.ResultLevel.Error, message, this);
                    }
                }
            }
            return null;
        }
    }
}
