/*
 * Groups signal properties into one raw and one calculated collection per ActiveEI slot (two
 * slots) and exposes the slot picked by the active ActiveEI through RawProperties, CalcProperties,
 * the Collect methods and the SearchProperty overloads. Properties can be added to one slot or to
 * all, and whole Signals sets merged in or removed slot by slot. ModuleSignals and
 * ModuleSignals<T> are list types that filter properties by type, provider module or name.
 * CollectAllPropertiesInGraph walks source links between properties, GlobalSamplerSupport decides
 * which sampler commands are kept, and ItemRole builds the dotted role URIs that name signals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LanvaVan.Renteria
{
    #region Signals Class

    /// <summary>
    /// Collection of all signals. Searching for signals is based on a string pattern.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Signals : IPropertySearch<HCalcProperty>
    {
        /// <summary>
        /// Selects which slot the collection-returning members use; it changes through SetActiveEI
        /// or the ActiveEIChanged handler.
        /// </summary>
        private ActiveEI _activeEI;

        public void ActiveEIChanged(object sender, ModuleSelectEventArg selection)
        {
            _activeEI = selection.Selection;
        }

        private readonly List<HRawPropertyCollection> _rawProperties = new List<HRawPropertyCollection>();

        private readonly List<HCalcPropertyCollection> _calcProperties = new List<HCalcPropertyCollection>();

        /// <summary>
        /// Collection of all signals
        /// </summary>
        internal Signals()
        {
            // Both lists get exactly two slots here and nothing else changes their length, so
            // every Signals instance lines up slot for slot with any other.
            for (int i = 0; i < 2; i++)
            {
                _rawProperties.Add(new HRawPropertyCollection());
                _calcProperties.Add(new HCalcPropertyCollection());
            }
        }

        public void SetActiveEI(ActiveEI index)
        {
            _activeEI = index;
        }

        /// <summary>
        /// Indexes by the numeric value of the active selection, so it only works while that value
        /// is 0 or 1; any other value makes the list indexer throw.
        /// </summary>
        public HRawPropertyCollection RawProperties
        {
            get { return _rawProperties[(int)_activeEI]; }
        }

        public HCalcPropertyCollection CalcProperties
        {
            get { return _calcProperties[(int)_activeEI]; }
        }

        /// <summary>
        /// Merges slot i of the other set into slot i of this one; duplicates are not filtered
        /// here.
        /// </summary>
        public void Add(Signals signals)
        {
            for (int i = 0; i < signals._rawProperties.Count; i++)
            {
                foreach (HRawProperty p in signals._rawProperties[i])
                {
                    _rawProperties[i].Add(p);
                }
            }
            for (int i = 0; i < signals._calcProperties.Count; i++)
            {
                foreach (HCalcProperty p in signals._calcProperties[i])
                {
                    _calcProperties[i].Add(p);
                }
            }
        }

        /// <summary>
        /// Removes each property of the other set from the same slot only, leaving copies in other
        /// slots.
        /// </summary>
        internal void Remove(Signals signals)
        {
            for (int i = 0; i < signals._rawProperties.Count; i++)
            {
                foreach (HRawProperty p in signals._rawProperties[i])
                {
                    _rawProperties[i].Remove(p);
                }
            }
            for (int i = 0; i < signals._calcProperties.Count; i++)
            {
                foreach (HCalcProperty p in signals._calcProperties[i])
                {
                    _calcProperties[i].Remove(p);
                }
            }
        }

        /// <summary>
        /// Adds the same property object to every slot.
        /// </summary>
        public void Add(HCalcProperty prop)
        {
            foreach (var calcProperty in _calcProperties)
            {
                calcProperty.Add(prop);
            }
        }

        public void Add(HRawProperty prop)
        {
            foreach (HRawPropertyCollection p in _rawProperties)
            {
                p.Add(prop);
            }
        }

        /// <summary>
        /// AllEI goes to every slot; any other value picks one slot by its numeric value.
        /// </summary>
        public void Add(HCalcProperty prop, ActiveEI ix)
        {
            if (ix == ActiveEI.AllEI)
            {
                Add(prop);
            }
            else
            {
                _calcProperties[(int)ix].Add(prop);
            }
        }

        public void Add(HRawProperty prop, ActiveEI ix)
        {
            if (ix == ActiveEI.AllEI)
            {
                Add(prop);
            }
            else
            {
                _rawProperties[(int)ix].Add(prop);
            }
        }

        /// <summary>
        /// Collects all properties of the given module
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        public ModuleSignals CollectModuleSignals(HRenteriaModuleBase module)
        {
            // Filters the active slot's signals to those whose provider equals the module;
            // properties without a provider are skipped.
            ModuleSignals moduleSignals = new ModuleSignals(CollectAllSignals().FindAll(
                (p) =>
                {
                    return p.PropertyProvider != null && p.PropertyProvider.Equals(module);
                }));

            return moduleSignals;
        }

        /// <summary>
        /// Only the active slot is read, raw properties first, then calculated ones, in collection
        /// order.
        /// </summary>
        public ModuleSignals CollectAllSignals()
        {
            List<HProperty> allPropertiesList = new List<HProperty>();
            foreach (HProperty p in this.RawProperties)
            {
                allPropertiesList.Add(p);
            }
            foreach (HProperty p in this.CalcProperties)
            {
                allPropertiesList.Add(p);
            }

            return new ModuleSignals(allPropertiesList);
        }

        /// <summary>
        /// Collects only those signals that can exist in regard to existing signals (e.g. to exclude offset potential
        /// when using a 2-el-cell).
        /// </summary>
        /// <param name="existingProperties">List of signals are meant to exist</param>
        /// <returns>All existing signals</returns>
        public ModuleSignals CollectExistingSignals(IList<HProperty> existingProperties)
        {
            // Each property of the active slot is kept when its CanExist check against the given
            // list returns true.
            List<HProperty> existingPropertiesList = new List<HProperty>();
            foreach (HProperty p in GetProperties<HProperty>())
            {
                if (p.CanExist(existingProperties))
                {
                    existingPropertiesList.Add(p);
                }
            }

            return new ModuleSignals(existingPropertiesList);
        }

        public IEnumerable<T> GetProperties<T>() where T : HProperty
        {
            return CollectAllSignals().GetProperties<T>();
        }

        /// <summary>
        /// A List of strings of all system signals that should not be visible in a XyChart
        /// </summary>
        /// <returns></returns>
        public static List<string> ExcludedVisibleList()
        {
            // A new list is built on each call, so callers may change it freely; entries are the
            // enum member names.
            List<string> idList = new List<string>
            {
                SystemSignal.ACCurrent.ToString(),
                SystemSignal.ACPotential.ToString(),
                SystemSignal.ACSetpoint.ToString(),
                SystemSignal.CalculatedCharge.ToString(),
                SystemSignal.DCCurrent.ToString(),
                SystemSignal.DCPotential.ToString(),
                SystemSignal.PotentialDivX.ToString(),
                SystemSignal.PotentialEBuf.ToString(),
                SystemSignal.FastSetpoint.ToString(),
                SystemSignal.OffsetSetpoint.ToString(),
                SystemSignal.FraDCOffset1.ToString(),
                SystemSignal.FraDCOffset2.ToString(),
                SystemSignal.CurrentEcd.ToString(),
                SystemSignal.CurrentFI20.ToString(),
                SystemSignal.CurrentPowerPStat.ToString()
            };

            return idList;
        }

        public static List<T> CollectAllPropertiesInGraph<T>(HProperty p) where T : HProperty
        {
            List<T> l = new List<T>();
            CollectAllPropertiesInGraph<T>(l, p);
            return l;
        }

        /// <summary>
        /// Depth-first walk over SourceProperties and, for raw properties, their CalcProperty. A
        /// node of type T already in l ends that branch, so each T is listed once: with T as
        /// HCalcProperty, calc A whose source is raw R whose CalcProperty is A, A is added, R is
        /// visited, and A is reached again and returns at once.
        /// </summary>
        public static void CollectAllPropertiesInGraph<T>(List<T> l, HProperty pIn) where T : HProperty
        {
            if (pIn is T)
            {
                if (l.Contains(pIn as T))
                {
                    return;
                }
                l.Add(pIn as T);
            }
            // Sources are visited after the node is recorded, so l lists nodes in pre-order.
            foreach (HProperty pOut in pIn.SourceProperties)
            {
                CollectAllPropertiesInGraph<T>(l, pOut);
            }
            // Only raw properties link onward to a calculated property; other kinds stop after
            // their sources.
            HRawProperty rp = pIn as HRawProperty;
            if (rp == null)
            {
                return;
            }
            if (rp.CalcProperty == null)
            {
                return;
            }

            CollectAllPropertiesInGraph<T>(l, rp.CalcProperty);
        }

        public HCalcProperty SearchProperty(SystemSignal systemSignal)
        {
            // Searches the first interface module, index 0, of the active slot.
            return SearchProperty(ModuleRole.ElectroChemInterface, 0, systemSignal);
        }

        /// <summary>
        /// Each overload below searches the active slot's calculated collection only, never raw
        /// properties.
        /// </summary>
        public HCalcProperty SearchProperty(string itemRoleUri)
        {
            return CalcProperties.SearchProperty(itemRoleUri);
        }

        public HCalcProperty SearchProperty(string moduleRole, string signalRole)
        {
            return CalcProperties.SearchProperty(moduleRole, signalRole);
        }

        public HCalcProperty SearchProperty(HRenteriaModuleBase module, string signalRole)
        {
            return CalcProperties.SearchProperty(module, signalRole);
        }

        public HCalcProperty SearchProperty(HRenteriaModuleBase module, SystemSignal systemSignal)
        {
            return CalcProperties.SearchProperty(module, systemSignal);
        }

        public HCalcProperty SearchProperty(ModuleRole moduleRole, int index, string signalRole)
        {
            return CalcProperties.SearchProperty(moduleRole, index, signalRole);
        }

        public HCalcProperty SearchProperty(ModuleRole moduleRole, int index, SystemSignal systemSignal)
        {
            return CalcProperties.SearchProperty(moduleRole, index, systemSignal);
        }
    }

    #endregion

    #region ModuleSignals Class
    /// <summary>
    /// Collection of signals belonging to a module
    /// </summary>
    public class ModuleSignals : List<HProperty>
    {
        public ModuleSignals()
        {
        }

        public ModuleSignals(IEnumerable<HProperty> l) : base(l)
        {
        }

        public List<T> CollectProperties<T>() where T : HProperty
        {
            return new List<T>(this.GetProperties<T>());
        }

        /// <summary>
        /// Lazy filter: items are tested as the result is enumerated, so changing the list during
        /// that enumeration makes List's enumerator throw; CollectProperties takes a snapshot.
        /// </summary>
        public IEnumerable<T> GetProperties<T>() where T : HProperty
        {
            foreach (HProperty p in this)
            {
                if (p is T)
                {
                    yield return (T)p;
                }
            }
        }

        public IEnumerable<HRawProperty> RawProperties
        {
            get
            {
                return GetProperties<HRawProperty>();
            }
        }

        public IEnumerable<HCalcProperty> CalcProperties
        {
            get
            {
                return GetProperties<HCalcProperty>();
            }
        }

        public HRawPropertyCollection GetRawPropertyCollection()
        {
            HRawPropertyCollection col = new HRawPropertyCollection();
            foreach (HRawProperty p in RawProperties)
            {
                col.Add(p);
            }
            return col;
        }

        public HCalcPropertyCollection GetCalcPropertyCollection()
        {
            HCalcPropertyCollection col = new HCalcPropertyCollection();
            foreach (HCalcProperty p in CalcProperties)
            {
                col.Add(p);
            }
            return col;
        }
    }

    public class ModuleSignals<T> : List<T> where T : HProperty
    {
        public ModuleSignals(IEnumerable<T> l) : base(l)
        {
        }

        /// <summary>
        /// A generic method, not the GetEnumerator of IEnumerable, so foreach over this list still
        /// uses List&lt;T&gt;'s enumerator.
        /// </summary>
        public IEnumerable<Tin> GetEnumerator<Tin>() where Tin : T
        {
            foreach (HProperty p in this)
            {
                if (p is Tin)
                {
                    yield return (Tin)p;
                }
            }
        }

        public List<Tin> CollectProperties<Tin>() where Tin : T
        {
            return new List<Tin>(this.GetEnumerator<Tin>());
        }

        /// <summary>
        /// Same provider filter as Signals.CollectModuleSignals, applied after narrowing to Tin.
        /// </summary>
        public IList<Tin> CollectModuleSignals<Tin>(HRenteriaModuleBase module) where Tin : T
        {
            return CollectProperties<Tin>().FindAll(
                        (p) =>
                        {
                            return p.PropertyProvider != null && p.PropertyProvider.Equals(module);
                        });
        }

        /// <summary>
        /// Linear search returning the first entry whose Name equals the given name, or null when
        /// none matches.
        /// </summary>
        public T this[string name]
        {
            get
            {
                foreach (T entry in this)
                {
                    if (entry.Name.Equals(name))
                    {
                        return entry;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Delegates to the name indexer, so it costs a full scan when the name is absent.
        /// </summary>
        public bool Contains(string name)
        {
            if (this[name] == null)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// A command that can take the sampler of the procedure (global sampler) instead of one of its
    /// own; <see cref="IsGlobalSampler"/> tells which it has.
    /// </summary>
    public interface IGlobalSamplerSupport
    {
        HEISampler Sampler { get; }

        void SetSampler(HEISampler sampler);

        bool IsGlobalSampler { get; set; }
    }

    public class GlobalSamplerSupport
    {

        /// <summary>
        /// Returns false for extended sequences, for levels that are not root levels, and for root
        /// highspeed level containers; every other command, including non-level ones, returns true.
        /// </summary>
        public static bool FilterSamplerCommands(IGlobalSamplerSupport command)
        {
            if (command is ExtendedSequence)
            {
                return false;
            }

            Renteria.Levels.LevelBase lIn = command as Renteria.Levels.LevelBase;
            if (lIn != null)
            {
                if (!lIn.IsRootLevel)
                {
                    return false;
                }
                // Reached only for root levels, after the non-root case has already returned.
                if (lIn is Renteria.Levels.HighspeedLevelsContainer)
                {
                    return false;
                }
            }

            return true;
        }
    }
    #endregion

    #region Common Extension Class

    /// <summary>
    /// Common extension methods for item and module roles
    /// </summary>
    public static class ItemRole
    {
        /// <summary>
        /// ModuleRoleUri + "." + Signal Uri
        /// </summary>
        /// <param name="moduleRoleUri"></param>
        /// <param name="signalUri"></param>
        /// <returns></returns>
        public static string ToItemRoleUri(string moduleRoleUri, string signalUri)
        {
            // Joins with a dot, e.g. "EI_0" and "CalcDCCurrent" give "EI_0.CalcDCCurrent".
            return string.Format("{0}.{1}", moduleRoleUri, signalUri);
        }

        /// <summary>
        /// ModuleRoleUri + "." + Signal Uri
        /// </summary>
        /// <param name="module"></param>
        /// <param name="signalUri"></param>
        /// <returns></returns>
        public static string ToItemRoleUri(HRenteriaModuleBase module, string signalUri)
        {
            return ToItemRoleUri(module.RoleUri, signalUri);
        }

        /// <summary>
        /// moduleRoleUri + "." + signalRole
        /// </summary>
        /// <param name="systemSignal"></param>
        /// <param name="role"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string ToItemRoleUri(this SystemSignal systemSignal, ModuleRole role, int index, bool rawSignal = false)
        {
            // Worked through: DCCurrent with ElectroChemInterface, index 0, calculated gives
            // module URI "EI_0", role "CalcDCCurrent" and result "EI_0.CalcDCCurrent".
            string moduleRoleUri = ToModuleRoleUri(role, index);
            return ToItemRoleUri(systemSignal, moduleRoleUri, rawSignal);
        }

        /// <summary>
        /// Module.RoleUri + "." + signalRole
        /// </summary>
        /// <param name="systemSignal"></param>
        /// <param name="module"></param>
        /// <returns></returns>
        public static string ToItemRoleUri(this SystemSignal systemSignal, HRenteriaModuleBase module, bool rawSignal = false)
        {
            string moduleRoleUri = module.RoleUri;
            return ToItemRoleUri(systemSignal, moduleRoleUri, rawSignal);
        }

        /// <summary>
        /// moduleRoleUri + "." + signalRole
        /// </summary>
        /// <param name="systemSignal"></param>
        /// <param name="moduleRoleUri"></param>
        /// <returns></returns>
        public static string ToItemRoleUri(this SystemSignal systemSignal, string moduleRoleUri, bool rawSignal = false)
        {
            string signalRole = systemSignal.ToRole(rawSignal);
            // The Time signal is returned bare, e.g. "CalcTime", so it has the same name for every
            // module.
            if (!systemSignal.Equals(SystemSignal.Time)) // Do not add ModuleRoleUri
            {
                signalRole = ToItemRoleUri(moduleRoleUri, signalRole);
            }
            return signalRole;
        }

        /// <summary>
        /// Calc or Raw + SystemSignal
        /// </summary>
        /// <param name="systemSignal"></param>
        /// <param name="rawSignal"></param>
        /// <returns></returns>
        public static string ToRole(this SystemSignal systemSignal, bool rawSignal = false)
        {
            return ToRole(systemSignal.ToString(), rawSignal);
        }

        /// <summary>
        /// "Calc" + Signal Role || "Raw" + Signal Role
        /// </summary>
        /// <param name="signalRole"></param>
        /// <param name="rawSignal"></param>
        /// <returns></returns>
        public static string ToRole(string signalRole, bool rawSignal = false)
        {
            // Prefixes "Calc" by default and "Raw" when rawSignal is set, e.g. "RawDCPotential".
            if (!rawSignal)
            {
                return "Calc" + signalRole;
            }
            return "Raw" + signalRole;
        }

        /// <summary>
        /// Convert <see cref="ModuleRole"/> to RoleUri    
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static string ToModuleRoleUri(this ModuleRole role)
        {
            return ToModuleRoleUri(role, 0);
        }

        /// <summary>
        /// Convert <see cref="ModuleRole"/> and an Index to an Uri    
        /// </summary>
        /// <param name="role"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string ToModuleRoleUri(this ModuleRole role, int index)
        {
            string rName = role.ToString();
            // The interface role, and any role with numeric value 0, is shortened to "EI"; other
            // roles keep their enum name.
            if (role == ModuleRole.ElectroChemInterface || (int)role == 0)
            {
                rName = "EI";
            }
            return ToModuleRoleUri(rName, index);
        }

        /// <summary>
        /// Creates an Uri using  index appended to the moduleRole
        /// </summary>
        /// <param name="moduleRole"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string ToModuleRoleUri(string moduleRole, int index)
        {
            // Appends the index after an underscore, so role "EI" with index 1 gives "EI_1".
            return string.Format("{0}_{1}", moduleRole, index);
        }
    }
    #endregion
}
