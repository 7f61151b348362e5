/*
 * Turns a hardware-setup description (a RenteriaModules set taken from an embedded default
 * resource, optionally merged with a user file) into a wired Instrument object graph. Every
 * CreateInstrument overload funnels into CreateInstrument(RenteriaModules). That method first
 * builds a hardware object for each available module through CreateHRenteriaModule and stores it
 * on its RenteriaModuleProperties. It then links modules that need each other (ECD to DAC, IME and
 * boosters to DIO) and creates time and per-module signals. Last, it builds one HEI per main or
 * CBA module from that module's connector graph. Registered activator types in the static
 * dictionary take precedence over the built-in module-to-class mapping for the whole process.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using LanvaVan.Renteria.External;
using LanvaVan.Renteria.RenteriaHardware;

using LanvaVan.Maths;
using LanvaVan.Maths.Functions;
using LanvaVan.Utils;
using LanvaVan.Utils.General;
using LanvaVan.Renteria.AutolabHardware;




namespace LanvaVan.Renteria
{
    /// <summary>
    /// This class contains all methods needed to set up data loaded from
    /// the renteria module initialisation files to actual instantiation of all
    /// instruments and their internals.
    /// Developers should find methods for:
    /// HRenteriaModuleBase : any module, use RenteriaFactory.CreateHRenteriaModule
    /// HBaseStat hbaseStat:
    ///     RenteriaFactory.CreateHBaseStat(RenteriaModule mainModule)
    /// HEI hei:
    ///     RenteriaFactory.CreateElectroChemicalInterface(RenteriaModule mainModule)
    /// Instrument instrument:
    ///     RenteriaFactory.CreateInstrument(RenteriaModules renteriaModules)
    ///     RenteriaFactory.CreateInstrument()
    ///     RenteriaFactory.CreateInstrument(string fileName)
    /// Create DataModules
    /// LanvaVan.Renteria.RenteriaHardware.RenteriaModules data = 
    ///    RenteriaFactory.CreateHardwareSetup(RenteriaModule mainModule)
    /// void RenteriaFactory.CreateHardwareSetup(RenteriaModule mainModule, 
    ///    string fileName)
    /// </summary>
    public sealed class RenteriaFactory
    {
        /// <summary>
        /// Process-wide map from module enum to a type's full name. RegisterRenteriaModule fills it
        /// and CreateHRenteriaModule consults it before any built-in mapping. Because duplicate
        /// registrations are ignored, the first type registered for a module is the one used.
        /// </summary>
        private static readonly Dictionary<RenteriaModule, string> _renteriaActivatorList =
            new Dictionary<RenteriaModule, string>();
        /// <summary>
        /// Pairs an HEI with the Signals built for it alone. CreateInstrument later turns the list
        /// of these into the tuples stored in Instrument.ElectrochemicalInterfaces.
        /// </summary>
        private struct EIAndSignals
        {
            public HEI ei;
            public Signals signals;
        }

        #region Static initialisers

        /// <summary>
        /// This method finds the module properties for the given module.
        /// </summary>
        /// <param name="renteriaModule">The renteria module.</param>
        /// <returns></returns>
        public static RenteriaModuleProperties FindRenteriaModuleProperties(
            HRenteriaModuleBase renteriaModule)
        {
            // A module that belongs to a running TheRenteria instance is looked up in that
            // instance's own hardware setup, so user overrides apply. Modules that are not
            // registered anywhere fall back to the embedded default setup.
            foreach (TheRenteria a in TheRenteria.GetInstances())
            {
                // ContainsValue scans the register table by value. The first running instance that
                // holds this exact module object decides which setup is searched.
                if (a.RegisterTable.ContainsValue(renteriaModule))
                {
                    // The lookup uses the module enum and the object's index, so two modules of
                    // the same type are told apart only by Index.
                    return a.GetInstrument().RenteriaModules.FindRenteriaModule(
                        renteriaModule.RenteriaModule, renteriaModule.Index);
                }
            }
            // Falls back to the embedded default setup, so any user hardware file is not taken
            // into account on this path.
            return RenteriaModules.LoadFromEmbeddedResource().FindRenteriaModule(
                renteriaModule.RenteriaModule, renteriaModule.Index);
        }

        /// <summary>
        /// Finds the renteria module properties.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public static RenteriaModuleProperties FindRenteriaModuleProperties(
            RenteriaModule module, int index)
        {
            // Ignores running instances and any user file and always searches the embedded default
            // setup.
            return RenteriaModules.LoadFromEmbeddedResource().FindRenteriaModule(module, index);
        }

        /// <summary>
        /// Finds the connected module.
        /// </summary>
        /// <param name="renteriaModules">The renteria modules.</param>
        /// <param name="c">The connector.</param>
        /// <returns></returns>
        private static RenteriaModuleProperties FindConnectedModule(
            RenteriaModules renteriaModules, Connector c)
        {
            // Only modules marked available are searched, so a connector pointing at an
            // unavailable module resolves to null here.
            RenteriaModuleProperties connectedModule =
                renteriaModules.FindAvailableModuleByItemRoleUri(c.ConnectedToModuleUri);
            if (connectedModule == null)
            {
                // A missing target is logged only at verbose level. Each caller decides whether a
                // null result is skipped silently, warned about or shown to the user.
                EcoTrace.TraceVerbose(
                    string.Format("For connector {0}, connected module " +
                    "with uri '{1}' not found.", c, c.ConnectedToModuleUri));
                return null;
            }

            return connectedModule;
        }

        /// <summary>
        /// Reads xml file containing renteria module data for serial ports and
        /// user settings.
        /// </summary>
        /// <returns></returns>
        public static RenteriaModules LoadDefaultRenteriaModuleData()
        {
            // The file name comes from EcoEnvironment. If that file does not exist, the overload
            // below throws FileNotFoundException instead of falling back to defaults.
            return LoadDefaultRenteriaModuleData(EcoEnvironment.HardwareSetupFileName());
        }

        /// <summary>
        /// Loads the auto lab module data.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public static RenteriaModules LoadDefaultRenteriaModuleData(string fileName)
        {
            // Starts from the embedded defaults so that modules or values absent from the user
            // file keep their default settings after the merge.
            RenteriaModules data = RenteriaModules.LoadFromEmbeddedResource();

            // A missing file is an error here. Callers that want defaults only should use
            // CreateInstrument() or CreateHardwareSetup, which never read a file.
            if (!File.Exists(fileName))
            {
                FileNotFoundException exception = new FileNotFoundException(fileName);
                throw exception;
            }
            else
            {
                // User hardware setup file overrides hardware setup from resource
                data.Merge(fileName);
            }

            return data;
        }

        /// <summary>
        /// Creates the auto lab module data.
        /// </summary>
        /// <param name="mainModule">The main module.</param>
        public static RenteriaModules CreateHardwareSetup(RenteriaModule mainModule)
        {
            // No user file is merged; the result is the embedded default setup with the given main
            // module set through SetMainModule.
            RenteriaModules data = RenteriaModules.LoadFromEmbeddedResource();
            data.SetMainModule(mainModule);

            return data;
        }

        /// <summary>
        /// Creates the auto lab module data and saves it to the given file.
        /// </summary>
        /// <param name="mainModule">The main module.</param>
        /// <param name="fileName">Name of the file.</param>
        public static void CreateHardwareSetup(RenteriaModule mainModule, string fileName)
        {
            // Writes the default setup for this main module to the file; the second argument to
            // Save is passed through unchanged.
            CreateHardwareSetup(mainModule).Save(fileName, true);
        }

        /// <summary>
        /// This method is used to create a raw property.
        /// </summary>
        /// <param name="propertyProvider">The property provider.</param>
        /// <param name="hRenteriaModule">The module providing the channel.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="name">The name.</param>
        /// <param name="createExtended">if set to <c>true</c> [create extended].</param>
        /// <returns>HRawProperty</returns>
        private static HRawProperty CreateRawProperty(
            HEIObjectBase propertyProvider, HRenteriaModuleBase hRenteriaModule,
            int channel, string name, bool createExtended)
        {
            // Fails early with a message naming this method, because every property built below
            // stores the provider as its owner.
            if (propertyProvider == null)
            {
                throw new NullReferenceException(
                    "CreateRawProperty parent is null");
            }

            // Only a connected HAdc164 or HDac164 (or a subclass of either) produces a raw
            // property. Any other module falls through to the null return, which callers must
            // tolerate.
            if (hRenteriaModule is HAdc164)
            {
                // A channel of -1 only triggers a message box; creation then continues with
                // channel -1.
                if (channel == -1)
                {
                    MessageBox.Show("Channel == -1!!!");
                }
                // An extended ADC property depends on the provider. An HI20 provider gets the
                // integrator variant, and any other provider gets the GetValue variant, which
                // callers later bind to a GetSetValue such as CurrentRange, IntegrationTime or
                // OperationMode.
                if (createExtended)
                {
                    if (propertyProvider is HI20)
                    {
                        return new HRawPropertyIntegrator(hRenteriaModule as HAdc164, channel, name, propertyProvider);
                    }
                    else
                    {
                        return new HRawPropertyAdc164GetValue(hRenteriaModule as HAdc164, channel, name, propertyProvider);
                    }
                }
                else
                {
                    // The non-extended case is the plain ADC property without any attached
                    // GetSetValue.
                    return new HRawPropertyAdc164(hRenteriaModule as HAdc164, channel, name, propertyProvider);
                }
            }
            else
            {
                // DAC channels ignore createExtended; a DAC always yields the same property type.
                if (hRenteriaModule is HDac164)
                {
                    if (channel == -1)
                    {
                        MessageBox.Show("Channel == -1!!!");
                    }
                    // As with the ADC, a -1 channel is only reported and the DAC property is still
                    // created with it.
                    return new HRawPropertyDac164(hRenteriaModule as HDac164, channel, name, propertyProvider);
                }
            }

            return null;
        }
        #endregion //Static initialisers

        #region Public methods for instance creation of HEI and HRenteRiaModules

        #region HRenteRiaModules

        /// <summary>
        /// Determines whether an HRenteriaModule can be created for the given module.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <returns><c>true</c> if the module can be created.</returns>
        public static bool CanCreateHRenteriaModule(RenteriaModule module)
        {
            // These four values are rejected without trying construction, so they report false
            // even if a type has been registered for them.
            if (module == RenteriaModule.PGSTAT_MP ||
                module == RenteriaModule.ADC_MP ||
                module == RenteriaModule.DAC_MP ||
                module == RenteriaModule.Error)
            {
                return false;
            }

            bool canCreate = false;
            // Support is probed by actually constructing a module at index 0 and discarding it.
            // Only ApkException means unsupported; any other exception thrown by a constructor
            // propagates to the caller.
            try
            {
                CreateHRenteriaModule(module, 0);
                canCreate = true;
            }
            catch (ApkException)
            {
            }
            return canCreate;
        }

        /// <summary>
        /// Registers the renteria module.
        /// call this method to register any renteria module type
        /// it can then be created using the renteriafactory
        /// </summary>
        /// <param name="renteriaModule">The renteria module.</param>
        /// <param name="type">The type.</param>
        public static void RegisterRenteriaModule(
            RenteriaModule renteriaModule, Type type)
        {
            // The type is stored by FullName and resolved again by TypeFinder.Find on every
            // creation, so it must be findable by that name at creation time.
            string key = type.FullName;
            // A second registration for the same module is ignored silently, so the existing type
            // stays in effect and no exception is raised.
            if (RenteriaActivatorList.ContainsKey(renteriaModule))
            {
                return;
            }
            RenteriaActivatorList.Add(renteriaModule, key);
        }

        /// <summary>
        /// Gets the renteria activator list.
        /// </summary>
        /// <value>The renteria activator list.</value>
        public static Dictionary<RenteriaModule, string> RenteriaActivatorList
        {
            get
            {
                return _renteriaActivatorList;
            }
        }

        /// <summary>
        /// Creates the renteria module using activator list.
        /// </summary>
        /// <param name="renteriaModule">The renteria module.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        private static HRenteriaModuleBase CreateRenteriaModuleUsingActivatorList(
            RenteriaModule renteriaModule, int index)
        {
            // TypeFinder resolves the stored full name back to a Type. If that yields null,
            // Activator.CreateInstance throws ArgumentNullException.
            Type T = TypeFinder.Find(
                RenteriaActivatorList[renteriaModule]);
            // The registered type needs a public constructor taking a single int index, otherwise
            // Activator throws MissingMethodException. The result must also derive from
            // HRenteriaModuleBase or the cast throws InvalidCastException.
            return (HRenteriaModuleBase)Activator.CreateInstance(T, index);
        }

        /// <summary>
        /// Creates all available HRenteriaModules.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public static HRenteriaModuleBase CreateHRenteriaModule(
            RenteriaModule module, int index)
        {
            // Registered types are checked first, so a registration overrides every built-in
            // branch below, main modules included.
            if (_renteriaActivatorList.ContainsKey(module))
            {
                return CreateRenteriaModuleUsingActivatorList(module, index);
            }
            else if (RenteriaModuleConvert.IsMainModule(module))
            {
                // Every main-module variant shares HBaseStat, which receives the enum value so it
                // knows which variant it represents.
                return new HBaseStat(module, index);
            }
            else if (module == RenteriaModule.ADC164)
            {
                return new HAdc164(index);
            }
            else if (module == RenteriaModule.ADC750)
            {
                return new HAdc750(index);
            }
            else if (module == RenteriaModule.ADC750r4)
            {
                return new HAdc750r4(index);
            }
            else if (module == RenteriaModule.BOOSTER20A)
            {
                return new HStackBooster(index);
            } else if (module == RenteriaModule.BOOSTER10A)
            {
                return new HBooster10a(index);
            }
            else if (module == RenteriaModule.DAC164)
            {
                return new HDac164(index);
            }
            else if (module == RenteriaModule.DacSystat)
            {
                return new HDacSystat(index);
            }
            else if (module == RenteriaModule.DacECI10M)
            {
                return new HDacECI10M(index);
            }
            else if (module == RenteriaModule.DioSystat)
            {
                return new HDioSystat(index);
            }
            else if (module == RenteriaModule.DIO24)
            {
                // DIO24 and DIO48 are both served by HDio; only the index tells instances apart.
                return new HDio(index);
            }
            else if (module == RenteriaModule.DIO48)
            {
                // DIO48 maps to the same HDio class as DIO24, so one class covers both port
                // counts.
                return new HDio(index);
            }
            else if (module == RenteriaModule.ECD)
            {
                return new HECD(index);
            }
            else if (module == RenteriaModule.FRA2)
            {
                return new HFra2(index);
            }
            else if (module == RenteriaModule.SCANGEN)
            {
                return new HScangen(index);
            }
            else if (module == RenteriaModule.SCAN250)
            {
                return new HScangen250(index);
            }
            else if (module == RenteriaModule.ADC10M)
            {
                return new HAdc10M(index);
            }
            else if (module == RenteriaModule.EQCM)
            {
                return new HEqcm(index);
            }
            else if (module == RenteriaModule.BIPOT_ARRAY)
            {
                return new HBipotArray(index);
            }
            else if (module == RenteriaModule.BA)
            {
                return new HBAModule(index);
            }
            else if (module == RenteriaModule.External)
            {
                return new HExternal(index);
            }
            else if (module == RenteriaModule.External_ADC3_DAC3)
            {
                return new HExternal_ADC3_DAC3(index);
            }
            else if (module == RenteriaModule.pX1000)
            {
                return new HpX1000(index);
            }
            else if (module == RenteriaModule.pX)
            {
                return new HPx(index);
            }
            else if (module == RenteriaModule.Ecn)
            {
                return new HEcn(index);
            }
            // The modules the setup code below expects by their types (SetupIme, SetupMux) and
            // the integrator and filter modules.
            else if (module == RenteriaModule.IME663 || module == RenteriaModule.IME303)
            {
                // Both IME variants are built as HIME663. SetupIme later calls SetRenteriaModule
                // so the object records which variant it is.
                return new HIME663(index);
            }
            else if (module == RenteriaModule.Mux)
            {
                return new HMux(index);
            }
            else if (module == RenteriaModule.I20)
            {
                return new HI20(index);
            }
            else if (module == RenteriaModule.F20)
            {
                return new HF20(index);
            }
            else if (module == RenteriaModule.IA)
            {
                return new HIA(index);
            }

            // This exception is the signal CanCreateHRenteriaModule relies on to report
            // "unsupported".
            throw new ApkException(string.Format("Module {0} not supported or not registered", module));
        }

        #endregion //HRenteRiaModules

        /// <summary>
        /// Creates the H PG stat.
        /// </summary> 
        /// <param name="mainModule">The main module.</param>
        /// <returns>HBaseStat</returns>
        public static HBaseStat CreateHBaseStat(
            RenteriaModule mainModule)
        {
            // Uses the embedded defaults at index 0 only, so user-file overrides for the main
            // module are not seen here.
            RenteriaModuleProperties renteriaModuleProperties =
                FindRenteriaModuleProperties(mainModule, 0);
            return CreateHBaseStat(mainModule, 0, renteriaModuleProperties);
        }

        /// <summary>
        /// Creates the H PG stat.
        /// </summary>
        /// <param name="mainModule">The main module.</param>
        /// <param name="index">The index.</param>
        /// <param name="mainModuleProperties">The main module properties.</param>
        /// <returns>HBaseStat</returns>
        public static HBaseStat CreateHBaseStat(RenteriaModule mainModule,
            int index, RenteriaModuleProperties mainModuleProperties)
        {
            // Precondition: mainModule must map to an HBaseStat, either as a main module or
            // through a registered type. Otherwise the as-cast yields null and the next line
            // throws NullReferenceException.
            HBaseStat hBaseStat = CreateHRenteriaModule(mainModule, index) as HBaseStat;
            // Precondition: the properties must be SignalModuleProperties or the cast throws
            // InvalidCastException. The ranges keep the order of the configured current-range
            // entries.
            hBaseStat.CurrentRanges = CreateCurrentRangeList((SignalModuleProperties)mainModuleProperties);
            return hBaseStat;
        }

        /// <summary>
        /// Creates the electro chemical interface of an instrument
        /// with the given main module.
        /// </summary>
        /// <returns></returns>
        public static HEI CreateElectroChemicalInterface(
            RenteriaModule mainModule)
        {
            // Builds a complete instrument for the given main module and returns only its
            // ElectrochemicalInterface; the rest of the instrument is dropped.
            Instrument instrument = CreateInstrument(mainModule);
            return instrument.ElectrochemicalInterface;
        }

        /// <summary>
        /// Creates the instrument for the given main module.
        /// </summary>
        /// <param name="mainModule">The main module.</param>
        /// <returns>Instrument</returns>
        private static Instrument CreateInstrument(RenteriaModule mainModule)
        {
            // This Instrument is only a carrier for the setup; the overload called below builds
            // and returns a separate Instrument from these modules.
            Instrument instrument = new Instrument();
            instrument.RenteriaModules = RenteriaModules.LoadFromEmbeddedResource();
            instrument.RenteriaModules.SetMainModule(mainModule);
            return CreateInstrument(instrument.RenteriaModules);
        }

        /// <summary>
        /// Creates the instrument.
        /// </summary>
        /// <param name="mainModule">The main module.</param>
        /// <param name="additionalModules">The additional modules.</param>
        /// <returns></returns>
        public static Instrument CreateInstrument(
            RenteriaModule mainModule,
            params RenteriaModule[] additionalModules)
        {
            // Additional modules are enabled at index 0 only; listing the same module twice just
            // sets it available twice.
            RenteriaModules data = RenteriaModules.LoadFromEmbeddedResource();
            data.SetMainModule(mainModule);
            foreach (RenteriaModule module in additionalModules)
            {
                // Setting availability before creation is what makes
                // CreateInstrument(RenteriaModules) instantiate and wire these modules.
                data.SetModuleAvailable(module, 0, true);
            }
            return CreateInstrument(data);
        }

        /// <summary>
        /// Creates the instrument.
        /// </summary>
        /// <returns></returns>
        public static Instrument CreateInstrument()
        {
            // Uses the embedded defaults exactly as stored, with no main module override and no
            // user file.
            RenteriaModules renteriaModules = RenteriaModules.LoadFromEmbeddedResource();
            return CreateInstrument(renteriaModules);
        }

        /// <summary>
        /// Creates the instrument.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public static Instrument CreateInstrument(string fileName)
        {
            // Throws FileNotFoundException when the file is missing, before any hardware object is
            // created.
            RenteriaModules renteriaModules = RenteriaFactory.LoadDefaultRenteriaModuleData(fileName);
            return CreateInstrument(renteriaModules);
        }
        #endregion //Methods for instance creation of HEI and HRenteRiaModules

        #region Private part for creating complete setup

        #region special setups for special modules like Mux, Booster and IME etc.
        private static void SetupIme(
            RenteriaModuleProperties ime663Data, RenteriaModules renteriaModules)
        {
            // Precondition: a module with the Dio role must be available, because its hardware
            // object is read unguarded a few lines below.
            RenteriaModuleProperties dioData = renteriaModules.FindAvailableModuleByItemRoleUri(ModuleRole.Dio);
            HIME663 ime663 = ime663Data.HRenteriaModule as HIME663;
            // Records whether this HIME663 object stands for IME663 or IME303, since
            // CreateHRenteriaModule builds the same class for both.
            ime663.SetRenteriaModule(ime663Data.RenteriaModule);
            if (ime663 == null)
            {
                throw new ApkException("No ime663 created");
            }
            // The mapper turns the module's stored properties into the DIO group, port and drop
            // timing used to drive the IME through the DIO module.
            IME663PropertyMapper ime663_pm = new IME663PropertyMapper(ime663Data);

            // The IME is controlled through the DIO module, so it keeps a reference to the DIO
            // hardware object created earlier in CreateInstrument.
            ime663.HDio = dioData.HRenteriaModule as HDio;
            ime663.DioGroup = ime663_pm.Group;
            ime663.DioPort = ime663_pm.Port;
            ime663.TimeBetweenDrops = ime663_pm.TimeBetweenNewDrops;
        }

        private static void SetupMux(RenteriaModuleProperties muxData,
            RenteriaModules renteriaModules)
        {
            // The maximum channel count comes from the mux's configured properties, not from the
            // hardware object.
            MuxPropertyMapper mpm = new MuxPropertyMapper(muxData);
            HMux mux = muxData.HRenteriaModule as HMux;
            mux.MaxNrOfChannels = mpm.MaxNrOfChannels;
        }

        private static void SetupBooster(RenteriaModuleProperties module,
            RenteriaModules renteriaModules)
        {
            // All three booster kinds are switched through the same DIO module and group.
            // Precondition: the Dio role must resolve whenever one of the three types below
            // matches.
            RenteriaModuleProperties dioData = renteriaModules.FindAvailableModuleByItemRoleUri(ModuleRole.Dio);
            var propertyMapper = new BoosterPropertyMapper(module);
            // The three type checks are independent; a module matching none of them is left
            // untouched, although the mapper has already been built.
            if (module.HRenteriaModule is HStackBooster)
            {
                var boosterModule = (HStackBooster)module.HRenteriaModule;
                boosterModule.HDio = dioData.HRenteriaModule as HDio;
                boosterModule.DioGroup = propertyMapper.Group;
            }

            if (module.HRenteriaModule is HBooster10a)
            {
                var boosterModule = (HBooster10a)module.HRenteriaModule;
                boosterModule.HDio = dioData.HRenteriaModule as HDio;
                boosterModule.DioGroup = propertyMapper.Group;
            }

            if (module.HRenteriaModule is HPowerPStat)
            {
                var boosterModule = (HPowerPStat)module.HRenteriaModule;
                boosterModule.HDio = dioData.HRenteriaModule as HDio;
                boosterModule.DioGroup = propertyMapper.Group;
            }
        }

        private static void SetupBAModule(RenteriaModuleProperties module,
            RenteriaModules renteriaModules)
        {
            // Copies the configured potential-measurement capability onto the BA hardware object;
            // later support checks on the EI rely on it.
            BAPropertyMapper mpm = new BAPropertyMapper(module);
            HBAModule ba = module.HRenteriaModule as HBAModule;
            ba.SupportsPotentialMeasurement = mpm.PotentialMeasurementSupport;
        }
        #endregion
        /// <summary>
        /// This method will create all EI-objects to be used by the renteria software.
        /// This method creates an electrochemical interface.
        /// All other methods use the more simpler CreateInstrument, this one shows
        /// the complete procedure.
        /// </summary>
        /// <param name="renteriaModules">The renteria modules.</param>
        /// <returns>Instrument</returns>
        public static Instrument CreateInstrument(RenteriaModules renteriaModules)
        {
            // Every step below reads and writes state on the RenteriaModuleProperties in
            // renteriaModules, so this instrument shares that setup object with the caller.
            Instrument instrument = new Instrument();

            instrument.RenteriaModules = renteriaModules;

            // Only the first available main module is taken. With none available, mainModule stays
            // Error and both the ATS module type and the ECD address choice are based on Error.
            RenteriaModule mainModule = RenteriaModule.Error;
            foreach (RenteriaModuleProperties module in renteriaModules.AvailableMainModules)
            {
                mainModule = module.RenteriaModule;
                break;
            }
            // The ATS module type is derived from the first main module alone, even when several
            // main modules or CBA modules produce EIs.
            instrument.MainAtsModuleType =
                ModuleDataBase.GetMainATSModuleType(mainModule);

            // Create all  necessary available modules
            foreach (RenteriaModuleProperties module in renteriaModules.AvailableRenteriaModules)
            {
                // Creation must come before every setup step below, because they all read
                // HRenteriaModule. An unsupported module throws ApkException from
                // CreateHRenteriaModule and aborts the whole build.
                EcoTrace.TraceVerbose(
                    string.Format("Creating : {0}", module));

                // Each run replaces the hardware object stored on the shared properties, so
                // objects from an earlier instrument built from the same setup are no longer
                // referenced there.
                module.HRenteriaModule = CreateHRenteriaModule(module.RenteriaModule, module.Index.IntValue);
            }
            #region setup ECD module
            // Setup ECD module
            RenteriaModuleProperties ecdData =
                renteriaModules.FindAvailableModuleByItemRoleUri(
                    ModuleRole.ECD);

            // Precondition: an ECD needs an available module with the Dac role, because its
            // hardware object is read without a null check. It is stored as HDac164 and becomes
            // null if it is of another type.
            if (ecdData != null)
            {
                RenteriaModuleProperties dacData =
                   renteriaModules.FindAvailableModuleByItemRoleUri(
                       ModuleRole.Dac);

                ((HECD)ecdData.HRenteriaModule).HDac164 =
                    dacData.HRenteriaModule as HDac164;

                // The ECD's second register offset comes from its first address entry, or from its
                // second entry when the main module is a BaseStat. For example, addresses [3, 5]
                // give offset 3 normally and 5 with a BaseStat. Values outside 0..255 make
                // Convert.ToByte throw OverflowException.
                int modIndex = ecdData.RenteriaAddress[0].Address.IntValue;
                if (RenteriaModuleConvert.IsBaseStat(mainModule))
                {
                    modIndex = ecdData.RenteriaAddress[1].Address.IntValue;
                }

                ((HECD)ecdData.HRenteriaModule).OffsetAddressReg2 = Convert.ToByte(modIndex);
                ((HECD)ecdData.HRenteriaModule).CurrentRanges =
                    CreateCurrentRangeList((object)ecdData as SignalModuleProperties);
            }
            #endregion
            #region setup IME663, IME303
            // Setup IME663
            foreach (RenteriaModuleProperties module in renteriaModules.Modules)
            {
                // Only entries marked available are set up; this loop walks all modules and
                // filters on the Available flag itself.
                if ((module.RenteriaModule == RenteriaModule.IME663 ||
                     module.RenteriaModule == RenteriaModule.IME303) &&
                    module.Available.BoolValue)
                {
                    SetupIme(module, renteriaModules);
                }
            }
            #endregion
            #region setup MUX
            // Setup MUX
            foreach (RenteriaModuleProperties module in renteriaModules.Modules)
            {
                // Every available mux is configured separately, so several muxes may coexist.
                if (module.RenteriaModule == RenteriaModule.Mux &&
                    module.Available.BoolValue)
                {
                    SetupMux(module, renteriaModules);
                }
            }
            #endregion
            #region setup Boosters : list of available boosters contains stacked booster and 
            // booster 10a
            // Setup booster
            foreach (RenteriaModuleProperties module in renteriaModules.Modules)
            {
                // PowerPStat has no built-in branch in CreateHRenteriaModule, so it only reaches
                // SetupBooster when a type has been registered for it.
                if (module.RenteriaModule == RenteriaModule.BOOSTER10A ||
                    module.RenteriaModule == RenteriaModule.BOOSTER20A ||
                    module.RenteriaModule == RenteriaModule.PowerPStat)
                {
                    if (module.Available.BoolValue)
                            SetupBooster(module, renteriaModules);
                }
            }
            #endregion
            #region setup BA modules
            // BA modules are taken from AvailableRenteriaModules, the same list the creation loop
            // used, so each one already has a hardware object.
            foreach (RenteriaModuleProperties module in
                renteriaModules.AvailableRenteriaModules)
            {
                if (module.RenteriaModule == RenteriaModule.BA)
                {
                    SetupBAModule(module, renteriaModules);
                }
            }
            #endregion
            // Create all signals available for all EI's
            instrument.Signals.Add(CreateTimeSignals());

            #region setup all modules that are not mainmodules (EI's)
            // Module signals are created before any EI exists, so ECD, PowerPStat and redirection
            // lookups below can find them in instrument.Signals. Passing the instrument lets BA
            // modules find the shared time property.
            foreach (RenteriaModuleProperties module in renteriaModules.AvailableModules)
            {

                // Main modules and CBA modules are skipped here because their signals belong to
                // their EIs. Module types without a branch in CreateSignalsForModule add an empty
                // set.
                if (!RenteriaModuleConvert.IsMainModule(module.RenteriaModule) &&
                    module.RenteriaModule != RenteriaModule.CBA)
                {
                    instrument.Signals.Add(CreateSignalsForModule(renteriaModules, module, instrument));
                }
            }
            #endregion
            #region create EI's
            // create all EI's
            List<EIAndSignals> eis = CreateElectroChemicalInterfaces(instrument.RenteriaModules);

            // connect signals with EI's
            foreach (EIAndSignals ei in eis)
            {
                // Both current properties are looked up in this EI's own signals, keyed by the EI
                // and the Current role created by CreateOutputSignalsForEI.
                ei.ei.HRawPropertyCurrent = ei.signals.RawProperties.SearchProperty(ei.ei, SystemSignal.Current);
                ei.ei.HCalcPropertyCurrent = ei.signals.SearchProperty(ei.ei, SystemSignal.Current);

                // The list is rebuilt for every EI, so each redirecting module gets one
                // redirection entry per EI.
                List<IRedirection> redirs = new List<IRedirection>();
                foreach (RenteriaModuleProperties module in renteriaModules.AvailableModules)
                {
                    // The type test already fails for null, so the null comparison never changes
                    // the result.
                    if (module.HRenteriaModule is IRedirection && module.HRenteriaModule != null)
                    {
                        redirs.Add(module.HRenteriaModule as IRedirection);

                        // A redirecting module joins the EI's additional modules only if the EI's
                        // main module supports it and it is not already in the list, which keeps
                        // the list free of duplicates.
                        if (!ei.ei.AdditionalRenteriaModules.Contains(module.HRenteriaModule)
                            && ei.ei.MainModule.Supports(module.HRenteriaModule))
                        {
                            ei.ei.AdditionalRenteriaModules.Add(module.HRenteriaModule);
                        }
                    }
                }

                foreach (IRedirection redirObject in redirs)
                {
                    HRenteriaModuleBase hab = redirObject as HRenteriaModuleBase;
                    HRedirectDictionary rdicc = hab.Redirections;
                    // The module's redirection role becomes a role string and then a URI qualified
                    // by this module object. The source is searched among instrument-wide signals,
                    // where module signals were placed earlier.
                    string ac = ItemRole.ToRole(redirObject.RedirectionRoleCurrent, false);
                    ac = ItemRole.ToItemRoleUri(hab, ac);
                    HCalcProperty source = instrument.Signals.SearchProperty(ac);
                    // Maps this EI's calculated current to the redirecting module's source
                    // property. With two EIs and one redirecting module, that module's dictionary
                    // ends up with two entries, one per EI current.
                    rdicc.Add(ei.ei.HCalcPropertyCurrent, source);
                }

                // Special ECD settings

                if (ecdData != null)
                {
                    // ECD current properties live in the instrument signals, built in the module
                    // phase, and every EI gets the same pair.
                    ei.ei.HRawPropertyEcdCurrent = instrument.Signals.RawProperties.SearchProperty(
                        ecdData.HRenteriaModule, SystemSignal.CurrentEcd);
                    ei.ei.HCalcPropertyEcdCurrent = instrument.Signals.SearchProperty(
                        ecdData.HRenteriaModule, SystemSignal.CurrentEcd);

                    // Set activity needed for HEI's
                    HRawPropertyAdc164GetValue rpEcdCurrent = 
                        ei.ei.HRawPropertyCurrent as HRawPropertyAdc164GetValue;
                    // Precondition: with an ECD present, the EI's raw current must be an extended
                    // ADC164 GetValue property. Otherwise rpEcdCurrent is null and the assignment
                    // below throws NullReferenceException.
                    GetSetValue operationMode = 
                        ei.ei.GetGetSetValueDescriptor().GetSetValues()["OperationMode"];
                    // Binds the ECD mode of the EI's raw current to the EI's OperationMode value,
                    // so reading that current follows the EI's mode.
                    rpEcdCurrent.GetSetValueEcdMode = operationMode;
                }

                // Only the first available PowerPStat is used, and every EI gets that same
                // calculated current.
                RenteriaModuleProperties powerPStat =
                    renteriaModules.AvailableModules.Where(m =>
                        m.RenteriaModule == RenteriaModule.PowerPStat).FirstOrDefault();
                if (powerPStat != null)
                {
                    HCalcProperty powerPStatCurrent =
                        instrument.Signals.SearchProperty(powerPStat.HRenteriaModule,
                        SystemSignal.CurrentPowerPStat);
                    ei.ei.HCalcPropertyPowerPStatCurrent = powerPStatCurrent;
                }
                // The time property comes from the instrument-wide set added by CreateTimeSignals
                // before any module signals.
                HRawPropertyTime propertyTime =
                     instrument.Signals.GetProperties<HRawPropertyTime>().FirstOrDefault() as HRawPropertyTime;

                if (propertyTime != null)
                {
                    // The charge property is added only when the EI's current is an
                    // HCalcCurrentProperty, which CreateOutputSignalsForEI creates for the Current
                    // and ACCurrent roles.
                    HCalcCurrentProperty calccurrent =
                     ei.signals.SearchProperty(
                     SystemSignal.Current) as HCalcCurrentProperty;

                    if (calccurrent != null)
                    {
                        // The charge is derived from this EI's current and the shared time, and is
                        // stored in the EI's own signals rather than the instrument signals.
                        ei.signals.Add(new HCalcQCalculatedProperty(
                                calccurrent.PropertyProvider, calccurrent, propertyTime));
                    }
                }
            }
            #endregion //create EIs
            // The order of the tuples follows eis, main modules first and CBA modules after, so
            // the index passed to SelectEI uses that order.
            instrument.ElectrochemicalInterfaces =
                eis.Select(ei => new Tuple<HEI, Signals>(ei.ei, ei.signals)).ToList();

            // The first EI, built from the first available main module, is selected as the active
            // one.
            instrument.SelectEI(0);



            // External modules can have multiple input and outputs, so we have to handle these differently
            // For inputs: use as DAC channels in EI's
            RenteriaModuleProperties external = renteriaModules.FindAvailableModuleByItemRoleUri(ModuleRole.External);
            if (external != null)
            {
                instrument.AdditionalEIObjects.AddRange(CreateExternalProperties(renteriaModules, external));
            }

            return instrument;
        }

        /// <summary>
        /// Creates the electro chemical interfaces.
        /// </summary>
        /// <param name="renteriaModules">The renteria modules.</param>
        /// <returns></returns>
        private static List<EIAndSignals> CreateElectroChemicalInterfaces(
                                                    RenteriaModules renteriaModules)
        {
            // One EI is created per available main module, in the order AvailableMainModules
            // yields them.
            List<EIAndSignals> eis = new List<EIAndSignals>();
            // Create as many ei's as there are main modules available
            foreach (RenteriaModuleProperties mainModule
                in renteriaModules.AvailableMainModules)
            {
                EcoTrace.TraceVerbose(
                    string.Format("Creating electrochemical interface for : {0}",
                    mainModule));
                // Each EI gets its own Signals set, paired with it in the returned struct.
                eis.Add(CreateElectroChemicalInterface(renteriaModules, mainModule));
            }

            foreach (RenteriaModuleProperties cbaModule in
                renteriaModules.FindAvailableModulesByModuleRole(ModuleRole.Cba))
            {
                EcoTrace.TraceVerbose(
                    string.Format("Creating electrochemical interface for : {0}",
                    cbaModule));
                // A CBA module is treated as a main module here, so its HRenteriaModule must be an
                // HBaseStat.
                eis.Add(CreateElectroChemicalInterface(renteriaModules, cbaModule));
            }

            return eis;
        }

        /// <summary>
        /// This method will create all EI-objects to be used by the renteria software.
        /// </summary>
        /// <param name="renteriaModules">The renteria modules.</param>
        /// <param name="mainModule">The main module.</param>
        /// <returns></returns>
        private static EIAndSignals CreateElectroChemicalInterface(RenteriaModules renteriaModules,
            RenteriaModuleProperties mainModule)
        {
            Signals activeSignals = new Signals();

            // Precondition: the module's hardware object must be an HBaseStat. Otherwise
            // MainModule is null and the first Supports call below throws NullReferenceException.
            HEIObjectBase slaveModule = mainModule.HRenteriaModule as HBaseStat;
            // Only the first available module with the Booster role is considered for this EI.
            RenteriaModuleProperties booster = renteriaModules.FindAvailableModuleByItemRoleUri(ModuleRole.Booster);
            HEI hEI = new HEI();
            hEI.MainModule = slaveModule as HBaseStat;
            // A booster is attached only when the main module reports that it supports it; the
            // same booster object can be attached to several EIs.
            if (booster != null && hEI.MainModule.Supports(booster.HRenteriaModule))
            {
                hEI.AdditionalRenteriaModules.Add(booster.HRenteriaModule);
            }

            RenteriaModulesHelper helper = renteriaModules.GetRenteriaModulesHelper();
            // Every available BA module the main module supports is attached, so one BA module may
            // belong to several EIs.
            foreach (HBAModule ba in helper.AvailableRenteriaModules<HBAModule>())
            {
                if (hEI.MainModule.Supports(ba))
                {
                    hEI.AdditionalRenteriaModules.Add(ba);
                }
            }
            // Bipot arrays follow the same rule as BA modules: each supported, available one is
            // attached.
            foreach (HBipotArray bipot in helper.AvailableRenteriaModules<HBipotArray>())
            {
                if (hEI.MainModule.Supports(bipot))
                {
                    hEI.AdditionalRenteriaModules.Add(bipot);
                }
            }
            // The current ranges come from this module's properties and replace any list already
            // set on the shared HBaseStat, for example by CreateHBaseStat.
            hEI.MainModule.CurrentRanges = CreateCurrentRangeList((SignalModuleProperties)mainModule);

            // Output signals come first so that potential and current exist for the derived power
            // and resistance; input signals then add setpoints.
            activeSignals.Add(CreateOutputSignalsForEI(renteriaModules, mainModule, hEI));
            activeSignals.Add(CreateInputSignalsForEI(renteriaModules, mainModule, hEI));

            if (booster != null)
            {
                // Only a PowerPStat booster adds its own inputs to the EI, tagged as secondary;
                // other boosters are only attached as modules.
                if (booster.RenteriaModule == RenteriaModule.PowerPStat && (hEI.MainModule.Supports(booster.HRenteriaModule)))
                {
                    activeSignals.Add(CreateInputSignalsForEI(renteriaModules, booster, hEI));
                }
            }

            return new EIAndSignals() { ei = hEI, signals = activeSignals };
        }

        /// <summary>
        /// Creates the current range list.
        /// </summary>
        /// <param name="signalModuleProperties">The signal module properties.</param>
        /// <returns></returns>
        private static List<CurrentRange> CreateCurrentRangeList(
            SignalModuleProperties signalModuleProperties)
        {
            // The result keeps the order of the configured current-range entries; with no entries
            // it is empty, not null.
            return signalModuleProperties.CurrentRangeProperties.Select(
                crp => crp.CurrentRange).ToList();
        }

        /// <summary>
        /// Creates the input signals for EI.
        /// </summary>
        /// <param name="renteriaModules">The renteria modules.</param>
        /// <param name="mainModule">The main module.</param>
        /// <param name="ei">The electrochemical interface.</param>
        /// <returns></returns>
        private static Signals CreateInputSignalsForEI(
            RenteriaModules renteriaModules,
            RenteriaModuleProperties mainModule, HEI ei)
        {
            Signals signals = new Signals();
            ActiveEI electrochemicalInterface;
            // Main and CBA modules feed the primary EI. Any other caller, which here is only the
            // PowerPStat booster, feeds the secondary EI.
            if (RenteriaModuleConvert.IsMainModule(mainModule.RenteriaModule) ||
                mainModule.RenteriaModule == RenteriaModule.CBA)
            {
                electrochemicalInterface = ActiveEI.PrimaryEI;
            }
            else
            {
                electrochemicalInterface = ActiveEI.SecondaryEI;
            }
            // Only specified connectors are followed, so partly wired inputs simply add fewer
            // properties.
            foreach (InputProperties input in mainModule.InputsAvailable)
            {
                foreach (Connector c in input.SpecifiedConnectors)
                {
                    EcoTrace.TraceVerbose("Input {0} \t<-> {1}", input.ItemRoleUri, c);
                    RenteriaModuleProperties connectedModule =
                        FindConnectedModule(renteriaModules, c);
                    if (connectedModule != null)
                    {
                        // Connections to the IA simulator are skipped entirely and add neither
                        // properties nor setpoints.
                        if (!connectedModule.RenteriaModule.Equals(RenteriaModule.IASimulator))
                        {
                            // The connector's channel name picks the connected module's output;
                            // that output's channel number addresses the hardware.
                            OutputProperties output = connectedModule.FindOutputWithChannelName(c.ChannelName);

                            // A missing output is reported with a message box and that connector
                            // is skipped; the build continues.
                            if (output == null)
                            {
                                MessageBox.Show(
                                    string.Format("Output == null {0} of input {1}", mainModule, input));
                            }
                            else
                            {
                                int channel = output.Channel.IntValue;
                                EcoTrace.TraceVerbose("{0}-{1} -> {2}",                                                    
                                c.ConnectedToModuleUri, c.ChannelName.StringValue, output);

                                // Only ADC and DAC style targets get raw and calculated
                                // properties; FRA2 targets get a setpoint only.
                                if (connectedModule.RenteriaModule == RenteriaModule.ADC164 ||
                                    connectedModule.RenteriaModule == RenteriaModule.DAC164 ||
                                    connectedModule.RenteriaModule == RenteriaModule.DacSystat ||
                                    connectedModule.RenteriaModule == RenteriaModule.DacECI10M)
                                {
                                    bool extended = false;
                                    // An input whose role is Current is created extended, which
                                    // for an ADC164 gives a GetValue or integrator property.
                                    if (input.ItemRole.Equals(SystemSignal.Current.ToString()))
                                    {
                                        extended = true;
                                    }

                                    // The owner of these properties is ei.HEISo, not the HEI
                                    // itself, whereas output signals are owned by the HEI.
                                    HRawProperty rawProp = CreateRawProperty(ei.HEISo, connectedModule.HRenteriaModule,
                                        channel, input.ItemRole, extended);
                                    signals.Add(rawProp, electrochemicalInterface);
                                    // Multiplier and offset are narrowed from double to float for
                                    // the calculated property.
                                    HCalcProperty calcProp = new HCalcProperty(ei.HEISo,
                                        rawProp,
                                        (float)input.Multiplier.DblValue,
                                        (float)input.Offset.DblValue,
                                        input.ItemRole, input.Unit);
                                    signals.Add(calcProp, electrochemicalInterface);

                                    if (connectedModule.RenteriaModule.Equals(RenteriaModule.DAC164) ||
                                        connectedModule.RenteriaModule.Equals(RenteriaModule.DacSystat) ||
                                        connectedModule.RenteriaModule.Equals(RenteriaModule.DacECI10M))
                                    {
                                        // The setpoint factor is the reciprocal of the multiplier:
                                        // a multiplier of 0.5 gives 2.0, and a multiplier of 0
                                        // gives double infinity instead of an exception.
                                        HEISetpoint setpoint = new HEISetpointDac164(input.ItemRole,
                                            1.0d / input.Multiplier.DblValue, input.Unit);
                                        setpoint.RawProperty = rawProp;
                                        // The DAC setpoint is linked to its raw property and
                                        // registered with the EI's active-EI tag.
                                        ei.HEISetpointControl.Add(setpoint, electrochemicalInterface);
                                    }
                                }

                                if (connectedModule.RenteriaModule.Equals(RenteriaModule.FRA2))
                                {
                                    // An FRA2 setpoint uses the same reciprocal factor but is
                                    // added straight to the collection, without a raw property or
                                    // active-EI tag.
                                    HEISetpoint setpoint = new HEISetpointFra(input.ItemRole,
                                        1.0d / input.Multiplier.DblValue, input.Unit);
                                    ei.HEISetpointControl.HEISetpointCollection.Add(setpoint);
                                }
                            }
                        }
                    }
                }
            }
            return signals;
        }

        /// <summary>
        /// Creates the output signals for EI.
        /// </summary>
        /// <param name="renteriaModules">The renteria modules.</param>
        /// <param name="mainModule">The main module.</param>
        /// <param name="ei">The electrochemical interface.</param>
        /// <returns></returns>
        private static Signals CreateOutputSignalsForEI(
            RenteriaModules renteriaModules,
            RenteriaModuleProperties mainModule, HEI ei)
        {
            Signals signals = new Signals();
            // Output signals are tagged for all EIs, unlike input signals, which are tagged
            // primary or secondary.
            ActiveEI electrochemicalInterface = ActiveEI.AllEI;
            foreach (OutputProperties output in mainModule.OutputsAvailable)
            {
                foreach (Connector c in output.Connectors)
                {
                    if (c.IsSpecified)
                    {
                        RenteriaModuleProperties connectedModule =
                        FindConnectedModule(renteriaModules, c);

                        // FRA2, IA and IA-simulator targets produce no output signals; unresolved
                        // connectors are skipped silently.
                        if (connectedModule != null &&
                            connectedModule.RenteriaModule != RenteriaModule.FRA2 &&
                            connectedModule.RenteriaModule != RenteriaModule.IA &&
                            connectedModule.RenteriaModule != RenteriaModule.IASimulator)
                        {
                            bool extended = false;
                            // Current and ACCurrent outputs are created extended so they can
                            // follow the EI's current range.
                            if (output.ItemRole.Equals(SystemSignal.Current.ToString()) ||
                                output.ItemRole.Equals(SystemSignal.ACCurrent.ToString()))
                            {
                                extended = true;
                            }

                            InputProperties intput =
                                connectedModule.FindInputWithChannelName(c.ChannelName);
                            
                            // A missing input channel on the target is reported with a message box
                            // and only this connector is skipped.
                            if (intput == null)
                            {
                                MessageBox.Show(
                                    string.Format("Input == null {0} of output {1}",
                                    mainModule, output));
                            }
                            else
                            {
                                HRawProperty rawProp =
                                    CreateRawProperty(ei,
                                                      connectedModule.HRenteriaModule,
                                                      intput.Channel.IntValue,
                                                      output.ItemRole, extended);
                                // A null raw property (target neither ADC nor DAC) skips both the
                                // raw and the calculated property for this connector.
                                if (rawProp != null)
                                {
                                    if (extended)
                                    {
                                        // Only the ADC GetValue variant takes the range binding;
                                        // reading the value then depends on the EI's CurrentRange
                                        // setting.
                                        HRawPropertyAdc164GetValue rpadc = rawProp as HRawPropertyAdc164GetValue;
                                        if (rpadc != null)
                                        {
                                            GetSetValue currentRange = ei.GetGetSetValueDescriptor().GetSetValues()["CurrentRange"];
                                            rpadc.GetSetValueObject = currentRange;
                                        }
                                    }

                                    EcoTrace.TraceVerbose("{0}-{1} -> {2}", c.ConnectedToModuleUri, c.ChannelName.StringValue, intput);
                                    signals.Add(rawProp, electrochemicalInterface);

                                    HCalcProperty calcProp;
                                    // Current roles get HCalcCurrentProperty; if the raw property
                                    // is not the GetValue variant, the as-cast passes null to it.
                                    if (output.ItemRole.Equals(SystemSignal.Current.ToString()) ||
                                        output.ItemRole.Equals(SystemSignal.ACCurrent.ToString()))
                                    {
                                        calcProp = new HCalcCurrentProperty(
                                            ei,
                                            rawProp as HRawPropertyAdc164GetValue,
                                            (float)output.Multiplier.DblValue,
                                            (float)output.Offset.DblValue,
                                            output.ItemRole,
                                            output.Unit);
                                    }
                                    else
                                    {
                                        calcProp = new HCalcProperty(
                                            ei,
                                            rawProp,
                                            (float)output.Multiplier.DblValue,
                                            (float)output.Offset.DblValue,
                                                output.ItemRole,
                                                output.Unit);
                                    }

                                    signals.Add(calcProp, electrochemicalInterface);
                                }
                            }
                        }
                    }
                }
            }

            // Power and resistance are added only when this EI has both a potential and a current
            // output.
            HCalcProperty potential = signals.SearchProperty(SystemSignal.Potential);
            HCalcProperty current = signals.SearchProperty(SystemSignal.Current);
            if (potential != null && current != null)
            {
                signals.Add(new HCalcPowerProperty(ei, potential, current), electrochemicalInterface);
                signals.Add(new HCalcResistanceProperty(ei, potential, current), electrochemicalInterface);
            }

            return signals;
        }

        /// <summary>
        /// Creates the signals for an EI module.
        /// </summary>
        /// <param name="renteriaModules">The renteria modules.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="module">The module.</param>
        /// <returns></returns>
        private static Signals CreateSignalsForEIModule(RenteriaModules renteriaModules,
            HEI parent, RenteriaModuleProperties module)
        {
            // Each available output of the module contributes the signals of its specified
            // connectors, owned by the given HEI.
            Signals signals = new Signals();
            foreach (OutputProperties output in module.OutputsAvailable)
            {
                signals.Add(ConstructSignalsEIModule(renteriaModules, parent, output));
            }

            return signals;
        }

        private static Signals ConstructSignalsEIModule(RenteriaModules renteriaModules, HEI parent, OutputProperties p)
        {
            Signals signals = new Signals();
            foreach (Connector c in p.Connectors)
            {
                if (c.IsSpecified)
                {
                    GetSetValue currentRange = null;
                    // Only a Current output is bound to the parent's CurrentRange; other roles
                    // pass null and become non-extended.
                    if (p.ItemRole.Equals(SystemSignal.Current.ToString()))
                    {
                        currentRange = parent.GetGetSetValueDescriptor().GetSetValues()["CurrentRange"];
                    }
                    signals.Add(ConstructSignalsForConnector(c, renteriaModules, parent, p, currentRange));
                }
            }
            return signals;
        }

        /// <summary>
        /// Creates the signals for module.
        /// </summary>
        /// <param name="renteriaModules">The renteria modules.</param>
        /// <param name="renteriaModule">The renteria module.</param>
        /// <param name="instrument">The instrument.</param>
        public static Signals CreateSignalsForModule(RenteriaModules renteriaModules,
            HRenteriaModuleBase renteriaModule, Instrument instrument=null)
        {
            // The properties come from the running instance that owns this module object, or from
            // the embedded defaults if none does.
            RenteriaModuleProperties module =
                RenteriaFactory.FindRenteriaModuleProperties(renteriaModule);
            // The found properties are pointed at the given hardware object before signals are
            // built, so the new signals are owned by it.
            module.HRenteriaModule = renteriaModule;
            return CreateSignalsForModule(renteriaModules, module,instrument);
        }

        /// <summary>
        /// Creates the signals for module.
        /// </summary>
        /// <param name="renteriaModules">The renteria modules.</param>
        /// <param name="module">The module.</param>
        /// <param name="instrument">The instrument.</param>
        /// <returns></returns>
        private static Signals CreateSignalsForModule(RenteriaModules renteriaModules,
            RenteriaModuleProperties module, Instrument instrument)
            
        {
            // The first matching type test wins, so a class deriving from two listed types takes
            // the earlier branch. Types not listed, such as ADC, DAC, DIO or mux modules, yield an
            // empty set.
            if (module.HRenteriaModule is HEqcm)
            {
                return CreateSignalsForEqcm(module);
            }
            else if (module.HRenteriaModule is HBAModule)
            {
                return CreateSignalsForBAModule(renteriaModules, (HBAModule)module.HRenteriaModule, module, instrument);
            }
            else if (module.HRenteriaModule is HFra2)
            {
                return CreateSignalsForFra2Module(renteriaModules, (HFra2)module.HRenteriaModule, module);
            }
            else if (module.HRenteriaModule is HBipotArray)
            {
                return CreateSignalsForBipotArrayModule(renteriaModules, (HBipotArray)module.HRenteriaModule, module);
            }
            else if (module.HRenteriaModule is HExternal)
            {
                return CreateSignalsForExternalModule(renteriaModules, (HExternal)module.HRenteriaModule, module);
            }
            else if (module.HRenteriaModule is HpX1000)
            {
                return CreateSignalsForpx1000Module(renteriaModules, (HpX1000)module.HRenteriaModule, module);
            }
            else if (module.HRenteriaModule is HEcn)
            {
                return CreateSignalsForEcnModule(renteriaModules, (HEcn)module.HRenteriaModule, module);
            }
            else if(module.HRenteriaModule is HPx)
            {
                return CreateSignalsForPxModule(renteriaModules, (HPx)module.HRenteriaModule, module);
            }
            else if (module.HRenteriaModule is HECD)
            {
                return CreateSignalsForEcdModule(renteriaModules, module);
            }
            else if (module.HRenteriaModule is HF20)
            {
                return CreateSignalsForF20Module(renteriaModules, (HF20)module.HRenteriaModule, module);
            }
            else if (module.HRenteriaModule is HI20)
            {
                return CreateSignalsForI20Module(renteriaModules, (HI20)module.HRenteriaModule, module);
            }
            else if (module.HRenteriaModule is HPowerPStat)
            {
                return CreateSignalsForPowerPStat(renteriaModules, (HPowerPStat)module.HRenteriaModule, module);
            }

            // An empty set rather than null lets callers add the result without checks.
            return new Signals();
        }

        private static Signals CreateTimeSignals()
        {
            Signals signals = new Signals();

            // The calculated time wraps the raw time; both go into one set that CreateInstrument
            // adds to the instrument signals.
            HRawPropertyTime rawTime = new HRawPropertyTime();
            HCalcPropertyTime calcTime = new HCalcPropertyTime(rawTime);

            signals.Add(rawTime);
            signals.Add(calcTime);

            return signals;
        }

        /// <summary>
        /// Creates the signals for eqcm.
        /// </summary> 
        /// <param name="module">The module.</param>
        /// <returns></returns>
        private static Signals CreateSignalsForEqcm(RenteriaModuleProperties module)
        {
            Signals signals = new Signals();
            foreach (OutputProperties output in module.OutputsAvailable)
            {
                // EQCM values are read through the module's GetValue IDs, not through connectors,
                // so connector wiring does not matter for this module.
                HRawPropertyGetValue rawProp = new HRawPropertyGetValue(
                                    module.HRenteriaModule as HEqcm,
                                    output.GetValueId, output.ItemRole);
                signals.Add(rawProp);
                HCalcProperty calcProp = new HCalcProperty(module.HRenteriaModule,
                    rawProp,
                    Convert.ToSingle(output.Multiplier.DblValue),
                    Convert.ToSingle(output.Offset.DblValue),
                    output.ItemRole,
                    output.Unit);
                signals.Add(calcProp);
                // Exact, case-sensitive match: only DeltaFrequency is smoothed with a four-point
                // moving average with equal weights.
                if (output.ItemRole == "DeltaFrequency")
                {
                    calcProp.Functions.Add(new MovingAverageDouble(4, new double[] { 1, 1, 1, 1 }));
                }

            }
            return signals;
        }

        /// <summary>
        /// Creates the signals for ECD module.
        /// </summary> 
        /// <param name="renteriaModules">The renteria modules.</param>
        /// <param name="module">The module.</param>
        /// <returns></returns>
        private static Signals CreateSignalsForEcdModule(RenteriaModules renteriaModules,
            RenteriaModuleProperties module)
        {
            Signals signals = new Signals();
            foreach (OutputProperties output in module.OutputsAvailable)
            {
                RenteriaModuleProperties connectedModule = null;
                // Each specified connector is followed. Unspecified connectors are skipped.
                foreach (Connector c in output.Connectors)
                {
                    // Unspecified connectors are skipped and do not end the search.
                    if (!c.IsSpecified)
                    {
                        continue;
                    }
                    // Each specified connector overwrites connectedModule; only the current
                    // connector is used for the properties below.
                    connectedModule = FindConnectedModule(renteriaModules, c);
                    if (connectedModule == null)
                    {
                        EcoTrace.TraceWarning(
                            "For output {0}, connected module with uri '{1}' not found.",
                            output, c.ConnectedToModuleUri);
                        // A missing target ends the whole method and returns only what was built
                        // so far, so later outputs get no signals.
                        return signals;
                    }
                    InputProperties input =
                        connectedModule.FindInputWithChannelName(c.ChannelName);
                    if (input == null)
                    {
                        // A missing input channel only shows a message box; that connector adds
                        // nothing.
                        MessageBox.Show("ECD Current channel does not exist.");
                    }
                    else
                    {
                        int channel = input.Channel.IntValue;
                        // Outputs with an empty role are skipped, since role names are how signals
                        // are found later.
                        if (output.ItemRole != String.Empty)
                        {
                            // ECD signals are never extended; the ECD mode binding is attached
                            // later to the EI's current instead.
                            HRawProperty rawProp = CreateRawProperty(
                                module.HRenteriaModule, connectedModule.HRenteriaModule, channel,
                                output.ItemRole, false);
                            signals.Add(rawProp);
                            HCalcProperty calcProp = new HCalcProperty(module.HRenteriaModule,
                                rawProp,
                                (float)output.Multiplier.DblValue,
                                (float)output.Offset.DblValue,
                                output.ItemRole,
                                output.Unit);
                            signals.Add(calcProp);
                        }
                    }
                }
            }
            return signals;
        }

        /// <summary>
        /// Creates the signals for external module.
        /// </summary>
        /// <param name="renteriaModules">The renteria modules.</param>
        /// <param name="hExternal">The h external.</param>
        /// <param name="module">The module.</param>
        /// <returns></returns>
        private static Signals CreateSignalsForExternalModule(
            RenteriaModules renteriaModules, HExternal hExternal, RenteriaModuleProperties module)
        {
            Signals signals = new Signals();
            foreach (OutputProperties output in module.OutputsAvailable)
            {
                signals.Add(ConstructSignalsExternalModule(renteriaModules, hExternal, output));
            }
            return signals;
        }

        private static Signals ConstructSignalsExternalModule(RenteriaModules renteriaModules,
            HExternal parent, OutputProperties p)
        {
            Signals signals = new Signals();
            foreach (Connector c in p.Connectors)
            {
                if (c.IsSpecified)
                {
                    // External module signals are never extended, since they have no range or
                    // timing value to follow.
                    signals.Add(ConstructSignalsForConnector(c, renteriaModules, parent, p, null));
                }
            }
            return signals;
        }

        private static List<HEIObjectBase> CreateExternalProperties(
            RenteriaModules renteriaModules, RenteriaModuleProperties module)
        {
            List<HEIObjectBase> properties = new List<HEIObjectBase>();
            foreach (InputProperties input in module.InputsAvailable)
            {
                foreach (Connector c in input.Connectors)
                {
                    if (c.IsSpecified)
                    {
                        // Each specified connector of each available input may add an external
                        // property to the list.
                        properties.AddRange(CreateExternalProperty(renteriaModules, module.HRenteriaModule as HExternal, input, c));
                    }
                }
            }

            return properties;
        }

        private static List<HEIObjectBase> CreateExternalProperty(RenteriaModules renteriaModules, HExternal module,
            InputProperties input, Connector c)
        {
            List<HEIObjectBase> properties = new List<HEIObjectBase>();
            RenteriaModuleProperties connectedModule = FindConnectedModule(renteriaModules, c);
            // Only connections to an HDac164 are accepted; anything else is logged as a warning
            // and adds nothing.
            if (connectedModule == null || connectedModule.HRenteriaModule == null
                || !(connectedModule.HRenteriaModule is HDac164))
            {
                EcoTrace.TraceWarning(
                    "For output {0}, connected module with uri '{1}' not found.",
                    input, c.ConnectedToModuleUri);
                return properties;
            }

            OutputProperties output = connectedModule.FindOutputWithChannelName(c.ChannelName);
            if (output == null)
            {
                EcoTrace.TraceWarning(
                    "For module {0}, channel '{1}' not found.",
                    connectedModule, c.ChannelName);
                return properties;
            }

            // The DAC's SetVoltage value drives this external property; the DAC output channel is
            // passed with it.
            GetSetValue setValue = 
                ((HDac164)connectedModule.HRenteriaModule).GetGetSetValueDescriptor().GetSetValues()["SetVoltage"];

            HExternalProperty extProp =
                new HExternalProperty(input.ItemRoleUri, module,
                    input.Name.StringValue, input.Unit,
                    input.Multiplier.DblValue, input.Offset.DblValue,
                    setValue, output.Channel.IntValue,
                    input.UseLimits.BoolValue, input.UpperLimit.DblValue, input.LowerLimit.DblValue,
                    input.PropertyType.IntValue);
            // The property is registered on the HExternal module and also returned, so the
            // instrument lists it among its additional EI objects.
            module.Add(extProp);
            properties.Add(extProp);

            return properties;
        }

        private static Signals CreateSignalsForBipotArrayModule(RenteriaModules renteriaModules,
            HBipotArray hba, RenteriaModuleProperties module)
        {
            Signals signals = new Signals();
            foreach (OutputProperties output in module.OutputsAvailable)
            {
                signals.Add(ConstructSignalsBipotArrayModule(renteriaModules, hba, output));
            }
            return signals;
        }

        private static Signals ConstructSignalsBipotArrayModule(RenteriaModules renteriaModules,
            HBipotArray parent, OutputProperties p)
        {
            Signals signals = new Signals();
            foreach (Connector c in p.Connectors)
            {
                if (c.IsSpecified)
                {
                    GetSetValue currentRange = null;
                    if (p.ItemRole.Equals(SystemSignal.Current.ToString()))
                    {
                        currentRange = parent.GetGetSetValueDescriptor().GetSetValues()["CurrentRange"];
                        // Setting Read mode changes the shared CurrentRange value object of the
                        // bipot array, which affects every user of that object.
                        currentRange.ReadWriteMode = GetSetValue.EnumReadWriteMode.Read;
                    }
                    signals.Add(ConstructSignalsForConnector(c, renteriaModules, parent, p, currentRange));
                }
            }
            return signals;
        }

        private static Signals CreateSignalsForBAModule(RenteriaModules renteriaModules,
            HBAModule hba, RenteriaModuleProperties module, Instrument instrument)
        {
            Signals signals = new Signals();
            foreach (OutputProperties output in module.OutputsAvailable)
            {
                signals.Add(ConstructSignalsBAModule(renteriaModules, hba, output));
            }

            // With no instrument (the default in the public overload) there is no time property,
            // and no charge properties are added.
            var time = instrument != null ? 
                instrument.Signals.GetProperties<HRawPropertyTime>().FirstOrDefault() : 
                null;
            if (time != null)
            {
                // One charge property is added for each calculated current, all driven by the same
                // time property.
                foreach (var calcCurrent in signals.GetProperties<HCalcCurrentProperty>())
                {
                    signals.Add(new HCalcQCalculatedProperty(calcCurrent.PropertyProvider, calcCurrent, time));                   
                }
            }

            return signals;
        }

        private static Signals ConstructSignalsBAModule(RenteriaModules renteriaModules,
            HBAModule parent, OutputProperties p)
        {
            Signals signals = new Signals();
            foreach (Connector c in p.Connectors)
            {
                if (c.IsSpecified)
                {
                    GetSetValue currentRange = null;
                    if (p.ItemRole.Equals(SystemSignal.Current.ToString()))
                    {
                        currentRange = parent.GetGetSetValueDescriptor().GetSetValues()["CurrentRange"];
                        // As for the bipot array, the BA module's shared CurrentRange object is
                        // switched to Read mode.
                        currentRange.ReadWriteMode = GetSetValue.EnumReadWriteMode.Read;
                    }
                    signals.Add(ConstructSignalsForConnector(c, renteriaModules, parent, p, currentRange));
                }
            }
            return signals;
        }

        private static Signals CreateSignalsForFra2Module(RenteriaModules renteriaModules,
            HFra2 fra2, RenteriaModuleProperties module)
        {
            Signals signals = new Signals();
            foreach (OutputProperties output in module.OutputsAvailable)
            {
                signals.Add(ConstructSignalsFra2Module(renteriaModules, fra2, output));
            }
            return signals;
        }

        private static Signals ConstructSignalsFra2Module(RenteriaModules renteriaModules, HFra2 parent, OutputProperties p)
        {
            Signals signals = new Signals();
            foreach (Connector c in p.Connectors)
            {
                if (c.IsSpecified)
                {
                    // FRA2 outputs pass no extended value; ConstructSignalsForConnector also
                    // returns nothing when the target itself is an FRA2.
                    signals.Add(ConstructSignalsForConnector(c, renteriaModules, parent, p, null));
                }
            }
            return signals;
        }

        private static Signals CreateSignalsForpx1000Module(RenteriaModules renteriaModules,
            HpX1000 hpx, RenteriaModuleProperties module)
        {
            Signals signals = new Signals();
            foreach (OutputProperties output in module.OutputsAvailable)
            {
                signals.Add(ConstructSignalspx1000Module(renteriaModules, hpx, output));
            }
            //register for reading temp in hpx1000 value propertes
            HCalcProperty cprop, temprop;
            // Precondition: the outputs must include pH and Temperature roles; otherwise a search
            // returns null and the next lines throw NullReferenceException.
            cprop = signals.SearchProperty(hpx, SystemSignal.pH);
            temprop = signals.SearchProperty(hpx, SystemSignal.Temperature);
            // Temperature becomes a source of pH, so the calibration function added next gets the
            // temperature reading as an input.
            cprop.SourceProperties.Add(temprop);
            cprop.Functions.Add(hpx.pXCalibrationData);
            return signals;
        }

        private static Signals ConstructSignalspx1000Module(RenteriaModules renteriaModules, HpX1000 parent, OutputProperties p)
        {
            Signals signals = new Signals();
            foreach (Connector c in p.Connectors)
            {
                if (c.IsSpecified)
                {
                    signals.Add(ConstructSignalsForConnector(c, renteriaModules, parent, p, null));
                }
            }
            return signals;
        }

        private static Signals CreateSignalsForEcnModule
            (RenteriaModules renteriaModules, HEcn hecn, RenteriaModuleProperties module)
                   {
            Signals signals = new Signals();
            foreach (OutputProperties output in module.OutputsAvailable)
            {
                // HEcn goes through the same builder as HPx, but receives no calibration function.
                signals.Add(ConstructSignalspxEcnModule(renteriaModules, hecn, output));
            }

            return signals;
        }

        private static Signals CreateSignalsForPxModule(
            RenteriaModules renteriaModules, HPx hpx,
            RenteriaModuleProperties module)
        {
            Signals signals = new Signals();
            foreach (OutputProperties output in module.OutputsAvailable)
            {
                signals.Add(ConstructSignalspxEcnModule(renteriaModules, hpx, output));
            }
            // Precondition: the pX module must expose a pH output, or this line throws
            // NullReferenceException.
            signals.SearchProperty(hpx, SystemSignal.pH).Functions.Add(hpx.pXCalibrationData);
            return signals;
        }

        /// <summary>
        /// HEcn and HPx are both passed here as HPxEcn, so both share the same connector handling.
        /// </summary>
        private static Signals ConstructSignalspxEcnModule(RenteriaModules renteriaModules, HPxEcn parent, OutputProperties p)
        {
            Signals signals = new Signals();
            foreach (Connector c in p.Connectors)
            {
                if (c.IsSpecified)
                {
                    signals.Add(ConstructSignalsForConnector(c, renteriaModules, parent, p, null));
                }
            }
            return signals;
        }

        private static Signals CreateSignalsForI20Module(RenteriaModules renteriaModules,
            HI20 parent, RenteriaModuleProperties module)
        {
            Signals signals = new Signals();
            foreach (OutputProperties output in module.OutputsAvailable)
            {
                signals.Add(ConstructSignalI20Module(renteriaModules, parent, output));
            }
            // The integrated current is built from the integrator's calculated and raw properties;
            // precondition: an output with the Integrator role must exist.
            signals.Add(new HCalcIntegratedCurrentProperty(parent,
                signals.SearchProperty(parent, SystemSignal.Integrator),
                signals.RawProperties.SearchProperty(parent, SystemSignal.Integrator)));
            // The raw integrator's channel is narrowed to ushort and stored as the module's AD
            // channel, so the integrator knows which ADC input it reads.
            parent.ADChannel = (ushort)(signals.RawProperties.SearchProperty(parent, SystemSignal.Integrator).Channel);

            return signals;
        }

        private static Signals CreateSignalsForF20Module(RenteriaModules renteriaModules,
            HF20 parent, RenteriaModuleProperties module)
        {
            Signals signals = new Signals();
            foreach (OutputProperties output in module.OutputsAvailable)
            {
                signals.Add(ConstructSignalF20Module(renteriaModules, parent, output));
            }
            return signals;
        }

        private static Signals ConstructSignalF20Module(RenteriaModules renteriaModules, HF20 parent, OutputProperties p)
        {
            Signals signals = new Signals();
            foreach (Connector c in p.Connectors)
            {
                if (c.IsSpecified)
                {
                    signals.Add(ConstructSignalsForConnector(c, renteriaModules, parent, p, null));
                }
            }
            return signals;
        }

        private static Signals ConstructSignalI20Module(
            RenteriaModules renteriaModules, HI20 parent,
            OutputProperties p)
        {
            Signals signals = new Signals();
            foreach (Connector c in p.Connectors)
            {
                if (c.IsSpecified)
                {
                    // IntegrationTime as the extended value makes CreateRawProperty return the
                    // integrator variant, because the parent is an HI20.
                    GetSetValue integrationTime = parent.GetGetSetValueDescriptor().GetSetValues()["IntegrationTime"];
                    signals.Add(ConstructSignalsForConnector(
                        c, renteriaModules, parent, p, integrationTime));
                }
            }
            return signals;
        }

        private static Signals CreateSignalsMuxModule(RenteriaModules renteriaModules,
            HMux hMux, RenteriaModuleProperties module)
        {
            Signals signals = new Signals();

            // Adds one raw GetValue property for each GetSetValue the mux exposes; no calculated
            // properties are made.
            foreach (GetSetValue values in hMux.GetGetSetValueDescriptor().GetSetValues())
            {
                signals.Add(new HRawPropertyGetValue(values.Target as HRenteriaModuleBase, values.ValueId, values.Name));
            }
            return signals;
        }

        private static Signals CreateSignalsForPowerPStat(
            RenteriaModules renteriaModules, HPowerPStat hPowerPStat, RenteriaModuleProperties module)
        {
            Signals signals = new Signals();
            foreach (OutputProperties output in module.OutputsAvailable)
            {
                foreach (Connector c in output.Connectors)
                {
                    if (c.IsSpecified)
                    {
                       // PowerPStat signals are built directly from specified connectors, with no
                       // extended value.
                       signals.Add(ConstructSignalsForConnector(
                           c, renteriaModules, hPowerPStat, output, null));
                    }
                }
            }
            return signals;
        }

        private static Signals ConstructSignalsForConnector(Connector c, RenteriaModules renteriaModules,
            HEIObjectBase parent, OutputProperties p, GetSetValue extendedProperty)
        {
            Signals signals = new Signals();
            RenteriaModuleProperties connectedModule = FindConnectedModule(renteriaModules, c);

            // A missing target is logged as a warning and an FRA2 target is skipped silently; both
            // return an empty set.
            if (connectedModule == null)
            {
                EcoTrace.TraceWarning(
                    "For output {0}, connected module with uri '{1}' not found.",
                    p, c.ConnectedToModuleUri);
                return signals;
            }
            else if (connectedModule.RenteriaModule == RenteriaModule.FRA2)
            {
                return signals;
            }

            InputProperties input =
                connectedModule.FindInputWithChannelName(c.ChannelName);
            // A missing input channel shows a message box and returns an empty set for this
            // connector.
            if (input == null)
            {
                MessageBox.Show(string.Format("Input == null of output connector {0}", c));
                return signals;
            }
            int channel = input.Channel.IntValue;

            bool extended = false;
            // Whether a GetSetValue is supplied decides, by itself, whether the raw property is
            // extended.
            if (extendedProperty != null)
            {
                extended = true;
            }

            HRawProperty rawProp = CreateRawProperty(parent,
                                                     connectedModule.HRenteriaModule, channel,
                                                     p.ItemRole, extended);

            // A null raw property is neither added nor bound, but the calculated property below is
            // still created with it.
            if (rawProp != null)
            {
                EcoTrace.TraceVerbose("{0}-{1}[{2}]",                                        
                    c.ConnectedToModuleUri, c.ChannelName.StringValue, channel);
                signals.Add(rawProp);
                if (extended)
                {
                    (rawProp as HRawPropertyAdc164GetValue).GetSetValueObject = extendedProperty;
                }
            }

            HCalcProperty calcProp;
            // The output role picks the class. Current becomes a current property, Integrator a
            // charge measurement, External1 or External2 an external property carrying the
            // output's name, and anything else a plain property using the configured Function
            // value.
            if (p.ItemRole.Equals(SystemSignal.Current.ToString()))
            {
                calcProp = new HCalcCurrentProperty(parent,
                    rawProp as HRawPropertyAdc164GetValue,
                    (float)p.Multiplier.DblValue, (float)p.Offset.DblValue,
                    p.ItemRole,
                    p.Unit);
            }
            else if (p.ItemRole.Equals(SystemSignal.Integrator.ToString()))
            {
                // The charge measurement receives null for its second argument and uses the raw
                // integrator property with the configured Function value.
                calcProp = new HCalcQMeasProperty(parent,
                    null,
                    rawProp,
                    (float)p.Multiplier.DblValue, (float)p.Offset.DblValue,
                    p.Function.IntValue,
                    p.ItemRole,
                    p.Unit);
            }
            else if (p.ItemRole.Equals(SystemSignal.External1.ToString()) ||
                     p.ItemRole.Equals(SystemSignal.External2.ToString()))
            {
                calcProp = new HCalcExternalProperty(parent,
                    rawProp,
                    (float)p.Multiplier.DblValue, (float)p.Offset.DblValue,
                    p.Function.IntValue,
                    p.ItemRole,
                    p.Unit,
                    p.Name.StringValue);
            }
            else
            {
                calcProp = new HCalcProperty(parent,
                    rawProp,
                    (float)p.Multiplier.DblValue, (float)p.Offset.DblValue,
                    p.Function.IntValue,
                    p.ItemRole, p.Unit);
            }

            // Only the calculated property is added here; the raw one was already added above when
            // it exists.
            signals.Add(calcProp);

            return signals;
        }
        #endregion //Private part for creating complete setup

    }
}
