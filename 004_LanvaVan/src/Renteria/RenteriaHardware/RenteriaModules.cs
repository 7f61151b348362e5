/*
 * Keeps the whole hardware setup as an array of RenteriaModuleProperties and offers filtered views
 * (available, valid type, main modules) and lookups by item-role URI, by type and index, or by
 * role. Choosing a main module switches the availability of other main modules and of a fixed set
 * of common modules according to AllowedModules. Setups come from an embedded XML resource or a
 * file; Load(Stream) drops entries with unknown type or role names, a user file can be merged on
 * top, and Save stamps the assembly version. RenteriaModuleCollectionEditor sets which item types
 * an editor can create.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;

using LanvaVan.Utils;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.RenteriaHardware
{
    public class RenteriaModules : ModuleProperties
    {
        #region Helpers
        /// <summary>
        /// Gibt einen RenteriaModulesHelper zurueck, der einfachen Zugriff auf verschiedene Abstraktionsebenen
        /// der Module Eigenschaften ermoeglicht.
        /// </summary>
        public RenteriaModulesHelper GetRenteriaModulesHelper()
        {
            // Each call wraps this same instance in a new helper; the modules are not copied.
            return new RenteriaModulesHelper(this);
        }
        #endregion
        #region Properties

        private RenteriaModuleProperties[] _modules = new RenteriaModuleProperties[0];
        public RenteriaModuleProperties[] Modules
        {
            get { return _modules; }
            // Every assignment, including the array rebuilt by AddModule, is passed to SetParent.
            set { _modules = value; SetParent(_modules); }
        }

        public IEnumerable<RenteriaModuleProperties> AvailableModules
        {
            get
            {
                foreach (RenteriaModuleProperties module in Modules)
                {
                    if (module.Available.BoolValue)
                        yield return module;
                }
            }
        }

        /// <summary>
        /// Keeps only available modules with a valid type name, so RenteriaModule can be read on
        /// the results without the exception.
        /// </summary>
        public IEnumerable<RenteriaModuleProperties> AvailableRenteriaModules
        {
            get
            {
                foreach (RenteriaModuleProperties module in AvailableModules)
                {
                    if (module.IsValidRenteriaModule) yield return module;
                }
            }
        }

        /// <summary>
        /// installierte Hardware (RenteriaModuleProperties) auf die die RenteriaModuleSoftware verbunden ist.
        /// </summary>
        public List<HRenteriaModuleBase> AvailableCreatedRenteriaModules(RenteriaModules renteriaModules)
        {
            // Works on the argument rather than on this instance, and skips modules whose hardware
            // object has not been created.
            List<HRenteriaModuleBase> availableHardware = new List<HRenteriaModuleBase>();
            foreach (RenteriaModuleProperties modProps in renteriaModules.AvailableRenteriaModules)
            {
                if (modProps.HRenteriaModule != null)
                {
                    availableHardware.Add(modProps.HRenteriaModule);
                }
            }
            return availableHardware;
        }

        /// <summary>
        /// Builds on MainModules, which reads the type of every module, available or not.
        /// </summary>
        public IEnumerable<RenteriaModuleProperties> AvailableMainModules
        {
            get
            {
                foreach (RenteriaModuleProperties module in MainModules)
                {
                    if (module.Available.BoolValue)
                        yield return module;
                }
            }
        }

        /// <summary>
        /// Copies the lazy sequence into a list, so the result does not change when availability
        /// changes later.
        /// </summary>
        public List<RenteriaModuleProperties> GetAvailableMainModules()
        {
            List<RenteriaModuleProperties> availableMainModules = new List<RenteriaModuleProperties>();
            foreach (RenteriaModuleProperties availableModule in AvailableMainModules)
            {
                availableMainModules.Add(availableModule);
            }
            return availableMainModules;
        }

        /// <summary>
        /// Non-generic sequence; the foreach casts each element back to RenteriaModuleProperties.
        /// </summary>
        public IEnumerable MainModules
        {
            get
            {
                foreach (RenteriaModuleProperties module in Modules)
                {
                    // Reading RenteriaModule throws here for any module whose type name is not
                    // valid.
                    if (RenteriaModuleConvert.IsMainModule(module.RenteriaModule))
                        yield return module;
                }
            }
        }

        /// <summary>
        /// fragt nach allen verfügbaren Modulen, die am Bus des Hauptmoduls angeschlossen sind
        /// </summary>
        public IList<RenteriaModuleProperties> GetBusConnectedAvailableModules(RenteriaModule mainModule)
        {
            // Keeps available modules whose type appears in the bus list of the main module; the
            // list is fetched again for each module, and reading each module's type throws for an
            // unknown type name.
            return new List<RenteriaModuleProperties>(from moduleP in AvailableModules
                                                     where ModuleDataBase.BusConnectedModules(mainModule).Contains(moduleP.RenteriaModule)
                                                     select moduleP); 
        }

        /// <summary>
        /// nimmt das module - ohne jedliche Prüfung
        /// </summary>
        public void AddModule(RenteriaModuleProperties module)
        {
            // Example: with 3 modules the new array has length 4 and the new module goes into slot
            // 3; the same object is stored, not a copy.
            RenteriaModuleProperties[] modules = new RenteriaModuleProperties[this.Modules.Length + 1];
            _modules.CopyTo(modules, 0);
            modules[_modules.Length] = module;
            Modules = modules;
        }

        /// <summary>
        /// Research a module by its identifier. If this module is not available it'll be ignored.
        /// </summary>
        public RenteriaModuleProperties FindAvailableModuleByItemRoleUri(string itemRoleUri)
        {
            // Returns the first module whose URI matches and which is available, or null.
            foreach (RenteriaModuleProperties mod in _modules)
            {
                if (mod.ItemRoleUri.Equals(itemRoleUri) && mod.Available.BoolValue) return mod;
            }
            return null;
        }

        public List<RenteriaModuleProperties> FindAvailableModulesByModuleRole(ModuleRole moduleRole)
        {
            // The && reads the role only for available modules, but it throws for an available
            // module with an unknown role name.
            return new List<RenteriaModuleProperties>(_modules.Where(p => p.Available.BoolValue && p.ItemRoleAsModuleRole.Equals(moduleRole)));
        }

        /// <summary>
        /// Research a module by its identifier. If this module is not available it'll be ignored.
        /// </summary>
        public RenteriaModuleProperties FindAvailableModuleByItemRoleUri(ModuleRole role, int index)
        {
            // Example: role X and index 2 give "X_2", the form
            // RenteriaModuleProperties.GetItemRoleUri produces.
            string itemRoleUri = string.Format("{0}_{1}", role, index);
            return FindAvailableModuleByItemRoleUri(itemRoleUri);
        }
        public RenteriaModuleProperties FindAvailableModuleByItemRoleUri(ModuleRole role)
        {
            // Looks for instance 0 of the role.
            return FindAvailableModuleByItemRoleUri(role, 0);
        }
        
        /// <summary>
        /// search a module by itemRoleUri
        /// </summary>
        public RenteriaModuleProperties FindModuleByItemRoleUri(string uri)
        {
            // The as cast gives null when the match is not a RenteriaModuleProperties.
            return FindModuleByItemRoleUri(_modules, uri) as RenteriaModuleProperties;
        }
        /// <summary>
        /// search module by the Renteriamodule propertie (maybe PGSTAT or TUBE)
        /// if it wasn't found return she null
        /// </summary>
        public RenteriaModuleProperties FindRenteriaModule(RenteriaModule module, int index)
        {
            // Matches type and Index whether or not the module is available; the type of each
            // module checked is read and throws on an unknown type name.
            foreach (RenteriaModuleProperties m in this.Modules)
            {
                if (m.RenteriaModule == module && m.Index.IntValue == index)
                    return m;
            }
            return null;
        }

        /// <summary>
        /// All currently available main modules are cleared before the lookup, so when the
        /// requested module is missing the exception comes after they were all marked unavailable.
        /// </summary>
        public void SetMainModule(RenteriaModule mainModule)
        {
            foreach (RenteriaModuleProperties availableModule in AvailableMainModules)
            {
                availableModule.Available.BoolValue = false;
            }
            RenteriaModuleProperties module = FindRenteriaModule(mainModule, 0);
            if (module == null)
            {
                throw new ArgumentException(string.Format("Data for module {0} not found", mainModule));
            }
            module.Available.BoolValue = true;
            module.Available.Override = true;

            ConfigureDefaultCommonModules(mainModule);
        }

        internal void ConfigureDefaultCommonModules(RenteriaModule module)
        {
            // The allowed-module rules are built on each call and give the obligatory and
            // forbidden lists for the chosen main module.
            AllowedModules allowedModules = new AllowedModules();
            allowedModules.Initialize();
            List<RenteriaModule> obligatory = allowedModules.GetObligatoryModules(module);
            List<RenteriaModule> forbidden = allowedModules.GetForbiddenModules(module);

            // Only these six types change; every other module keeps its availability.
            this.SetAvailability(obligatory, forbidden, RenteriaModule.DacSystat);
            this.SetAvailability(obligatory, forbidden, RenteriaModule.DacECI10M);
            this.SetAvailability(obligatory, forbidden, RenteriaModule.DioSystat);
            this.SetAvailability(obligatory, forbidden, RenteriaModule.DIO48);
            this.SetAvailability(obligatory, forbidden, RenteriaModule.DAC164);
            this.SetAvailability(obligatory, forbidden, RenteriaModule.ADC164);
        }
        private void SetAvailability(List<RenteriaModule> availableMods, List<RenteriaModule> forbiddenMods, RenteriaModule mod)
        {
            // A type in both lists ends up unavailable, because the forbidden check runs second.
            if (availableMods.Contains(mod))
                this.SetModuleAvailable(mod, 0, true);
            if (forbiddenMods.Contains(mod))
                this.SetModuleAvailable(mod, 0, false);
        }

        /// <summary>
        /// A module with that type and index must exist, since FindRenteriaModule returns null
        /// otherwise; Override is set to the same value as availability.
        /// </summary>
        internal void SetModuleAvailable(RenteriaModule module, int index, bool available)
        {
            RenteriaModuleProperties module2Available = FindRenteriaModule(module, index);
            module2Available.Available.BoolValue = available;
            module2Available.Available.Override = available;
        }
        #endregion
        #region Contains(ModuleRole role) prüft ob das Set der verfügbaren Module die Rolle role erfüllt
        /// <summary>
        /// Looks only at available modules with valid type names; reading the role still throws for
        /// an unknown role name.
        /// </summary>
        public bool Contains(ModuleRole role)
        {
            foreach (RenteriaModuleProperties module in AvailableRenteriaModules)
            {
                if (module.ItemRoleAsModuleRole == role) return true;
            }
            return false;
        }
        #endregion
        //+++ overrides
        public override string ToString()
        {
            return string.Format("{0}", ItemRole);
        }
        public void Merge(string fileName)
        {
            // A missing file throws here, unlike LoadFromEmbeddedResourceAndMerge, which skips it.
            if (!File.Exists(fileName)) throw new FileNotFoundException("Merge-file not found", fileName);
            Merge(Load(fileName));
        }
        public override void Merge(object mergeObject)
        {
            // Any object other than RenteriaModules becomes null and is ignored by the typed
            // overload.
            Merge(mergeObject as RenteriaModules);
        }
        /// <summary>
        /// The source's ItemRole replaces this one. Modules are paired by type and Index and
        /// merged, and source modules with no partner are appended as the same objects.
        /// </summary>
        public void Merge(RenteriaModules source)
        {
            if (source == null) return;

            this.ItemRole = source.ItemRole;

            foreach (RenteriaModuleProperties module in this.Modules)
            {
                // May pass null to Merge when the source has no module with the same type and
                // index, which Merge ignores.
                module.Merge(ModuleProperties.FindModuleByRenteriaModule(source.Modules, module.RenteriaModule, module.Index.IntValue));
            }

            foreach (RenteriaModuleProperties module in source.Modules)
            {
                // Runs after the pairing loop, so modules appended here are not merged a second
                // time.
                if (FindModuleByRenteriaModule(this.Modules, module.RenteriaModule, module.Index.IntValue) == null)
                {
                    // source module was not found and importend into this
                    AddModule(module);
                }
            }
        }

        /// <summary>
        /// Passes the arguments to each module before the base class.
        /// </summary>
        internal override void foo(object[] args)
        {
            foreach (RenteriaModuleProperties mod in this.Modules)
            {
                mod.foo(args);
            }
            base.foo(args);
        }

        /// <summary>
        /// Public entry point to the internal foo.
        /// </summary>
        public void DoFoo(object[] args)
        {
            this.foo(args);
        }
        //... statics

        /// <summary>
        /// Loads setup from any embedded xml file. Filtering is disabled.
        /// </summary>
        public static RenteriaModules LoadFromEmbeddedResourceNoFiltering()
        {
            // Deserializes directly, bypassing Load(Stream), so entries with unknown type or role
            // names are kept.
            const string resource = "LanvaVan.Renteria.RenteriaHardware.HardwareSetup.xml";
            using (Stream stream = Assembly.GetAssembly(typeof(RenteriaModules)).GetManifestResourceStream(resource))
            {
                return XmlSerialize.Load<RenteriaModules>(stream);
            }
        }

        /// <summary>
        /// Loads setup from any embedded xml file. Filtering is enabled.
        /// </summary>
        public static RenteriaModules LoadFromEmbeddedResource()
        {
            const string resource = "LanvaVan.Renteria.RenteriaHardware.HardwareSetup.xml";
            // Goes through Load(Stream), which drops entries with unknown names.
            RenteriaModules setup = Load(Assembly.GetAssembly(typeof(RenteriaModules)).GetManifestResourceStream(resource));
            RenteriaModuleProperties pstat = setup.FindRenteriaModule(RenteriaModule.I20, 0);
            // Only an I20 module at index 0 with exactly one output is changed, and only when that
            // output's unit is "A".
            if (pstat != null && pstat.OutputProperties.Length == 1)
            {
                if (pstat.OutputProperties[0].Unit != null && pstat.OutputProperties[0].Unit.Equals("A"))
                {
                    pstat.OutputProperties[0].Unit = "C";
                }
            }
            return setup;
        }

        /// <summary>
        /// Loads setup from any embedded xml file and merges file the content into it.
        /// </summary>
        public static RenteriaModules LoadFromEmbeddedResourceAndMerge(string fileName)
        {
            // The embedded setup is the base; a user file that does not exist is skipped without
            // error.
            RenteriaModules prop = LoadFromEmbeddedResource();
            if (File.Exists(fileName))
            {
                prop.Merge(Load(fileName));
            }
            return prop;
        }

        public static RenteriaModules Load(string fileName)
        {
            // Opens read-only and lets other readers share the file; a missing file raises
            // FileNotFoundException.
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return Load(stream);
            }
        }

        private static RenteriaModules Load(Stream stream)
        {
            RenteriaModules availableModules = XmlSerialize.Load<RenteriaModules>(stream);
            // Entries with an unknown module type or role are dropped here, so later reads of
            // RenteriaModule or ItemRoleAsModuleRole do not throw on them.
            availableModules.Modules = availableModules.Modules
                .Where(module => module.IsValidRenteriaModule && module.IsValidModuleRole).ToArray();
            return availableModules;
        }

        public void Save(string fileName, bool setCurrentVersion = true)
        {
            // Stamps the assembly version of this class into the setup unless the caller passes
            // false.
            if (setCurrentVersion)
            {
                Version = this.GetType().Assembly.GetName().Version;
            }
            XmlSerialize.Save(fileName, this);
        }
    }
    /// <summary>
    /// adding new RenteriaModules here. 
    /// </summary>
    public class RenteriaModuleCollectionEditor : CollectionEditor
    {
        /// <summary>
        /// Types the editor offers when a new item is added: SignalModuleProperties and
        /// RenteriaModuleProperties.
        /// </summary>
        private readonly Type[] _types;

        public RenteriaModuleCollectionEditor(Type type)
            : base(type)
        {
            _types = new Type[] { typeof(SignalModuleProperties), typeof(RenteriaModuleProperties) };
        }

        protected override Type[] CreateNewItemTypes()
        {
            return _types;
        }
    }
}
