/*
 * Builds, once in a static constructor, a per-instrument table of which add-on modules each main
 * instrument has on board, on its bus or externally connected, which are required, and which are
 * optional, plus maps from modules to ATS module types. Main instruments come from the
 * RenteriaModule enum, filtered by RenteriaModuleConvert.IsMainModule and an obsolete list. A
 * switch then picks helper methods that fill each instrument's five lists, and the Additional list
 * is derived from the others. The public static accessors only read these prebuilt tables, while
 * the enumerations filter the enum lazily on each use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.Ats;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.AutolabHardware
{
    public static class ModuleDataBase
    {
        /// <summary>
        /// Indices into each instrument's inner list of five lists; they must match the order of
        /// the five Adds in the static constructor, which create slots 0 to 4.
        /// </summary>
        const int OnBoard = 0;
        const int BusConnected = 1;
        const int ExtConnected = 2;
        const int Additional = 3;
        const int Required = 4;

        /// <summary>
        /// Keyed by main instrument; the value is the five module lists indexed by the constants
        /// above. Only non-obsolete main modules have keys, so any other key makes the accessors
        /// throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<RenteriaModule, List<List<RenteriaModule>>> _table =
            new Dictionary<RenteriaModule, List<List<RenteriaModule>>>();

        /// <summary>
        /// Modules left out of MainModules, AllButMainModules and AllAtsModules.
        /// </summary>
        private static readonly IList<RenteriaModule> _obsolete =
            new List<RenteriaModule>(new[] { RenteriaModule.Error, RenteriaModule.ADC_MP, RenteriaModule.DAC_MP, RenteriaModule.ADC_MP, RenteriaModule.PGSTAT797, RenteriaModule.PGSTAT_MP, RenteriaModule.DIO24 });

        /// <summary>
        /// Maps add-on modules to their ATS module type; filled only by the ATSModuleType loop in
        /// the static constructor.
        /// </summary>
        private static readonly Dictionary<RenteriaModule, ATSModuleType> _atsModule = new Dictionary<RenteriaModule, ATSModuleType>();

        /// <summary>
        /// Maps every main instrument in MainModules to MainInstrument.
        /// </summary>
        private static readonly Dictionary<RenteriaModule, ATSModuleType> _atsMainModule = new Dictionary<RenteriaModule, ATSModuleType>();

        /// <summary>
        /// Runs before first use of the class; an exception here, such as the NotSupportedException
        /// from the switch, surfaces as TypeInitializationException and leaves the class unusable.
        /// </summary>
        static ModuleDataBase()
        {
            // MainModules reads _obsolete, which field initialization has already set before this
            // body runs.
            foreach (RenteriaModule module in MainModules)
            {
                _atsMainModule[module] = ATSModuleType.MainInstrument;

                // Five empty lists are created before the switch so the helpers can index any
                // slot.
                _table.Add(module, new List<List<RenteriaModule>>());
                _table[module].Add(new List<RenteriaModule>());
                _table[module].Add(new List<RenteriaModule>());
                _table[module].Add(new List<RenteriaModule>());
                _table[module].Add(new List<RenteriaModule>());
                _table[module].Add(new List<RenteriaModule>());
                // Each case first adds the required core modules and then the optional set; Remove
                // helpers run last because they take entries out of lists the Additional helpers
                // just filled.
                switch (module)
                {
                    case RenteriaModule.RENTERIA_IMP:
                        AddRequiredPGSTATIMP(module);
                        AddAdditionalPGSTATIMP(module);
                        break;

                    // M101, PGSTAT101, PGSTAT204 and M204 share the Systat core and differ only in
                    // the optional helper.
                    case RenteriaModule.M101:
                        AddRequiredSystat(module);
                        AddAdditionalM101(module);
                        break;

                    case RenteriaModule.PGSTAT101:
                        AddRequiredSystat(module);
                        AddAdditionalPGSTAT101(module);
                        break;

                    case RenteriaModule.PGSTAT204:
                        AddRequiredSystat(module);
                        AddAdditionalPGSTAT204(module);
                        break;

                    case RenteriaModule.M204:
                        AddRequiredSystat(module);
                        AddAdditionalM204(module);
                        break;

                    case RenteriaModule.µRenteria_III:
                        AddRequiredµAutolab(module);
                        AddAdditionalµAutolab(module);
                        break;

                    // PGSTAT12 uses the standard optional set with no boosters added.
                    case RenteriaModule.PGSTAT12:
                        AddRequiredStandard(module);
                        AddAdditionalStandardWithoutBoosters(module);
                        break;

                    // Same lists as µRenteria_III, then RemoveFRA2 takes FRA2 back off the bus
                    // list.
                    case RenteriaModule.µRenteria_II:
                        AddRequiredµAutolab(module);
                        AddAdditionalµAutolab(module);
                        RemoveFRA2(module);
                        break;

                    // The BuiltInI20 helper moves I20 from the bus list to on board, then
                    // RemoveFRA32M drops IA from the bus list; PSTAT10 below does the same.
                    case RenteriaModule.PGSTAT10:
                        AddRequiredStandard(module);
                        AddAdditionalStandardWithoutBoostersBuiltInI20(module);
                        RemoveFRA32M(module);
                        break;

                    case RenteriaModule.PGSTAT30:
                    case RenteriaModule.PGSTAT30_9:
                        AddRequiredStandard(module);
                        AddAdditionalStandard(module);
                        break;

                    case RenteriaModule.PSTAT10:
                        AddRequiredStandard(module);
                        AddAdditionalStandardWithoutBoostersBuiltInI20(module);
                        RemoveFRA32M(module);
                        break;

                    // Adds the ECI10M pair, CBA and DacECI10M, to the bus list after the
                    // booster-limited standard set.
                    case RenteriaModule.PGSTAT128N:
                        AddRequiredStandard(module);
                        AddAdditionalStandardBooster10Only(module);
                        AddAdditionalECI10M(module);
                        break;

                    // The three PGSTAT100 variants share one case and get identical lists.
                    case RenteriaModule.PGSTAT100:
                    case RenteriaModule.PGSTAT100N:
                    case RenteriaModule.PGSTAT100_9:
                        AddRequiredStandard(module);
                        AddAdditionalPGSTAT100(module);
                        break;

                    case RenteriaModule.PGSTAT20:
                        AddRequiredStandard(module);
                        AddAdditionalStandardBooster10Only(module);
                        RemoveFRA32M(module);
                        break;

                    case RenteriaModule.PGSTAT302N:
                        AddRequiredStandard(module);
                        AddAdditionalStandard(module);
                        AddAdditionalECI10M(module);
                        break;

                    case RenteriaModule.PGSTAT302F:
                        AddRequiredStandard(module);
                        AddAdditionalPG302F(module);
                        break;

                    case RenteriaModule.PGSTAT302:
                        AddRequiredStandard(module);
                        AddAdditionalStandard(module);
                        break;

                    // Any main module without a case here makes type initialization fail, so a
                    // main value in RenteriaModule needs a case.
                    default:
                            throw new NotSupportedException(String.Format("MainModule {0} not supported (ModuleDataBase)", module));
                    // CBA gets no modules, so its lists stay empty and its Additional list ends up
                    // empty too.
                    case RenteriaModule.CBA:
                        break;
                }

                // Additional becomes the union of the on-board, bus and external lists, with the
                // required modules then taken out. For PGSTAT302, Required holds ADC164, DAC164
                // and DIO48, which AddRequiredStandard also put on the bus, so Additional ends up
                // as the standard bus and external set without those three.
                _table[module][Additional].AddRange(_table[module][OnBoard]);
                _table[module][Additional].AddRange(_table[module][BusConnected]);
                _table[module][Additional].AddRange(_table[module][ExtConnected]);

                // List.Remove drops only the first match, so a module that appears twice across
                // the three source lists keeps one copy in Additional.
                foreach (RenteriaModule requiredModule in _table[module][Required])
                {
                    _table[module][Additional].Remove(requiredModule);
                }
            }

            // Enum values with no case, and the four listed with an empty body, add nothing, so
            // GetATSModuleType returns Error for every module not mapped here.
            foreach (ATSModuleType at in Enum.GetValues(typeof(ATSModuleType)))
            {
                switch (at)
                {
                    case ATSModuleType.Adc10M :
                        _atsModule.Add(RenteriaModule.ADC10M, at);
                        break;
                    case ATSModuleType.Adc750r5:
                        _atsModule.Add(RenteriaModule.ADC750, at);
                        break;
                    case ATSModuleType.BA:
                        _atsModule.Add(RenteriaModule.BA, at);
                        break;
                    case ATSModuleType.EQCM:
                        _atsModule.Add(RenteriaModule.EQCM, at);
                        break;
                    case ATSModuleType.IA:
                        _atsModule.Add(RenteriaModule.IA, at);
                        break;
                    case ATSModuleType.PowerPStat:
                        _atsModule.Add(RenteriaModule.PowerPStat, at);
                        break;
                    case ATSModuleType.pX1000:
                        _atsModule.Add(RenteriaModule.pX1000, at);
                        break;
                    case ATSModuleType.Scan250:
                        _atsModule.Add(RenteriaModule.SCAN250, at);
                        break;
                    // Both CBA and DacECI10M map to the same ECI10M_I type, so AllAtsModules
                    // yields both.
                    case ATSModuleType.ECI10M_I:
                        _atsModule.Add(RenteriaModule.CBA, at);
                        _atsModule.Add(RenteriaModule.DacECI10M, at);
                        break;
                    
                    case ATSModuleType.PGxxxDig:
                    case ATSModuleType.Reserved:
                    case ATSModuleType.SwitchBox:
                    case ATSModuleType.AutoDummy:
                        break;
                }
            }
        }

        /// <summary>
        /// Lists ADC164, DAC164 and DIO48 both as required and as bus connected.
        /// </summary>
        private static void AddRequiredStandard(RenteriaModule main)
        {
            _table[main][Required].Add(RenteriaModule.ADC164);
            _table[main][BusConnected].Add(RenteriaModule.ADC164);
            
            _table[main][Required].Add(RenteriaModule.DAC164);
            _table[main][BusConnected].Add(RenteriaModule.DAC164);
            
            _table[main][Required].Add(RenteriaModule.DIO48);
            _table[main][BusConnected].Add(RenteriaModule.DIO48);            
        }

        /// <summary>
        /// Same three core modules as the standard set, but placed on board rather than on the bus.
        /// </summary>
        private static void AddRequiredµAutolab(RenteriaModule main)
        {
            _table[main][Required].Add(RenteriaModule.ADC164);
            _table[main][OnBoard].Add(RenteriaModule.ADC164);
            
            _table[main][Required].Add(RenteriaModule.DAC164);
            _table[main][OnBoard].Add(RenteriaModule.DAC164);

            _table[main][Required].Add(RenteriaModule.DIO48);
            _table[main][OnBoard].Add(RenteriaModule.DIO48);
        }

        /// <summary>
        /// Like the on-board core set, but with DacSystat and DioSystat in place of DAC164 and
        /// DIO48.
        /// </summary>
        private static void AddRequiredSystat(RenteriaModule main)
        {
            _table[main][Required].Add(RenteriaModule.ADC164);
            _table[main][OnBoard].Add(RenteriaModule.ADC164);
            
            _table[main][Required].Add(RenteriaModule.DacSystat);
            _table[main][OnBoard].Add(RenteriaModule.DacSystat);

            _table[main][Required].Add(RenteriaModule.DioSystat);
            _table[main][OnBoard].Add(RenteriaModule.DioSystat);        
        }

        /// <summary>
        /// Adds IA to the required list on top of the Systat core set; for RENTERIA_IMP, IA is in
        /// none of the source lists, so it never appears in Additional.
        /// </summary>
        private static void AddRequiredPGSTATIMP(RenteriaModule main)
        {
            AddRequiredSystat(main);
            _table[main][Required].Add(RenteriaModule.IA);
            _table[main][OnBoard].Add(RenteriaModule.ADC164);
        }        

        /// <summary>
        /// Must call the base helper first, since that is what puts I20 on the bus list that this
        /// one then moves to on board.
        /// </summary>
        private static void AddAdditionalStandardWithoutBoostersBuiltInI20(RenteriaModule main)
        {
            AddAdditionalStandardWithoutBoosters(main);
            _table[main][BusConnected].Remove(RenteriaModule.I20);
            _table[main][OnBoard].Add(RenteriaModule.I20);

        }

        /// <summary>
        /// Standard optional set plus both boosters as externally connected.
        /// </summary>
        private static void AddAdditionalStandard(RenteriaModule main)
        {
            AddAdditionalStandardWithoutBoosters(main);
            _table[main][ExtConnected].Add(RenteriaModule.BOOSTER10A);
            _table[main][ExtConnected].Add(RenteriaModule.BOOSTER20A);
        }

        /// <summary>
        /// Standard optional set with BOOSTER10A as the only booster.
        /// </summary>
        private static void AddAdditionalStandardBooster10Only(RenteriaModule main)
        {
            AddAdditionalStandardWithoutBoosters(main);
            _table[main][ExtConnected].Add(RenteriaModule.BOOSTER10A);           
        }

        /// <summary>
        /// Core optional set shared by the standard instruments: most modules go on the bus, while
        /// IME303, IME663, PowerPStat, External and IASimulator go in the external list.
        /// </summary>
        private static void AddAdditionalStandardWithoutBoosters(RenteriaModule main)
        {
            _table[main][BusConnected].Add(RenteriaModule.ADC10M);
            _table[main][BusConnected].Add(RenteriaModule.ADC750);
            _table[main][BusConnected].Add(RenteriaModule.ADC750r4);
            _table[main][BusConnected].Add(RenteriaModule.BA);
            _table[main][BusConnected].Add(RenteriaModule.BIPOT_ARRAY);
            _table[main][BusConnected].Add(RenteriaModule.ECD);
            _table[main][BusConnected].Add(RenteriaModule.Ecn);
            _table[main][BusConnected].Add(RenteriaModule.EQCM);
            _table[main][BusConnected].Add(RenteriaModule.F20);
            _table[main][BusConnected].Add(RenteriaModule.FRA2);
            _table[main][BusConnected].Add(RenteriaModule.I20);
            _table[main][BusConnected].Add(RenteriaModule.IA);
            _table[main][ExtConnected].Add(RenteriaModule.IME303);
            _table[main][ExtConnected].Add(RenteriaModule.IME663);
            _table[main][BusConnected].Add(RenteriaModule.Mux);
            _table[main][ExtConnected].Add(RenteriaModule.PowerPStat);
            _table[main][BusConnected].Add(RenteriaModule.pX);
            _table[main][BusConnected].Add(RenteriaModule.pX1000);
            _table[main][BusConnected].Add(RenteriaModule.SCAN250);
            _table[main][BusConnected].Add(RenteriaModule.SCANGEN);
            _table[main][ExtConnected].Add(RenteriaModule.External);
            _table[main][ExtConnected].Add(RenteriaModule.IASimulator);
        }

        /// <summary>
        /// PGSTAT101 keeps I20 on board and IA on the bus, with the rest external.
        /// </summary>
        private static void AddAdditionalPGSTAT101(RenteriaModule main)
        {            
            _table[main][ExtConnected].Add(RenteriaModule.IME303);
            _table[main][ExtConnected].Add(RenteriaModule.IME663);
            _table[main][ExtConnected].Add(RenteriaModule.External_ADC3_DAC3);
            _table[main][OnBoard].Add(RenteriaModule.I20);
            _table[main][ExtConnected].Add(RenteriaModule.IASimulator);
            _table[main][BusConnected].Add(RenteriaModule.IA);
        }

        /// <summary>
        /// Also used by PGSTAT204 and M204, which add BOOSTER10A on top.
        /// </summary>
        private static void AddAdditionalM101(RenteriaModule main)
        {            
            _table[main][BusConnected].Add(RenteriaModule.BA);
            _table[main][BusConnected].Add(RenteriaModule.pX1000);
            _table[main][BusConnected].Add(RenteriaModule.EQCM);
            _table[main][BusConnected].Add(RenteriaModule.IA);
            _table[main][BusConnected].Add(RenteriaModule.Mux);
            _table[main][ExtConnected].Add(RenteriaModule.External_ADC3_DAC3);            
            _table[main][OnBoard].Add(RenteriaModule.I20);
            _table[main][ExtConnected].Add(RenteriaModule.IME303);
            _table[main][ExtConnected].Add(RenteriaModule.IME663);
            _table[main][ExtConnected].Add(RenteriaModule.IASimulator);
        }

        /// <summary>
        /// Unlike the other Systat-based sets, no bus-connected modules are added here.
        /// </summary>
        private static void AddAdditionalPGSTATIMP(RenteriaModule main)
        {
            _table[main][ExtConnected].Add(RenteriaModule.External_ADC3_DAC3);
            _table[main][OnBoard].Add(RenteriaModule.I20);
            _table[main][ExtConnected].Add(RenteriaModule.IME303);
            _table[main][ExtConnected].Add(RenteriaModule.IME663);
            _table[main][ExtConnected].Add(RenteriaModule.IASimulator);
        }

        private static void AddAdditionalPGSTAT204(RenteriaModule main)
        {
            AddAdditionalM101(main);            
            _table[main][ExtConnected].Add(RenteriaModule.BOOSTER10A);
        }

        private static void AddAdditionalM204(RenteriaModule main)
        {
            AddAdditionalM101(main);
            _table[main][ExtConnected].Add(RenteriaModule.BOOSTER10A);
        }

        private static void AddAdditionalµAutolab(RenteriaModule main)
        {
            _table[main][ExtConnected].Add(RenteriaModule.IME303);
            _table[main][ExtConnected].Add(RenteriaModule.IME663);
            _table[main][BusConnected].Add(RenteriaModule.FRA2);
            _table[main][ExtConnected].Add(RenteriaModule.External_ADC3_DAC3);
            _table[main][OnBoard].Add(RenteriaModule.I20);
            _table[main][ExtConnected].Add(RenteriaModule.IASimulator);
        }

        

        /// <summary>
        /// Compared with the standard set without boosters, Ecn, EQCM, Mux, pX and pX1000 are
        /// missing and BOOSTER10A is added.
        /// </summary>
        private static void AddAdditionalPGSTAT100(RenteriaModule main)
        {
            _table[main][BusConnected].Add(RenteriaModule.ADC10M);
            _table[main][BusConnected].Add(RenteriaModule.ADC750);
            _table[main][BusConnected].Add(RenteriaModule.ADC750r4);
            _table[main][BusConnected].Add(RenteriaModule.BA);
            _table[main][BusConnected].Add(RenteriaModule.BIPOT_ARRAY);
            _table[main][BusConnected].Add(RenteriaModule.ECD);
            _table[main][BusConnected].Add(RenteriaModule.F20);
            _table[main][BusConnected].Add(RenteriaModule.FRA2);
            _table[main][BusConnected].Add(RenteriaModule.I20);
            _table[main][BusConnected].Add(RenteriaModule.IA);
            _table[main][ExtConnected].Add(RenteriaModule.IME303);
            _table[main][ExtConnected].Add(RenteriaModule.IME663);
            _table[main][ExtConnected].Add(RenteriaModule.PowerPStat);
            _table[main][BusConnected].Add(RenteriaModule.SCAN250);
            _table[main][BusConnected].Add(RenteriaModule.SCANGEN);
            _table[main][ExtConnected].Add(RenteriaModule.BOOSTER10A);
            _table[main][ExtConnected].Add(RenteriaModule.External);
            _table[main][ExtConnected].Add(RenteriaModule.IASimulator);
        }

        /// <summary>
        /// Small optional set: only FRA2 and IA on the bus, plus four external modules.
        /// </summary>
        private static void AddAdditionalPG302F(RenteriaModule main)
        {
            _table[main][BusConnected].Add(RenteriaModule.FRA2);
            _table[main][BusConnected].Add(RenteriaModule.IA);
            _table[main][ExtConnected].Add(RenteriaModule.IME303);
            _table[main][ExtConnected].Add(RenteriaModule.IME663);
            _table[main][ExtConnected].Add(RenteriaModule.External);
            _table[main][ExtConnected].Add(RenteriaModule.IASimulator);
        }

        private static void AddAdditionalECI10M(RenteriaModule mainModule)
        {
            _table[mainModule][BusConnected].Add(RenteriaModule.CBA);
            _table[mainModule][BusConnected].Add(RenteriaModule.DacECI10M);
        }

        /// <summary>
        /// Removes IA from the bus list; List.Remove does nothing when IA is absent.
        /// </summary>
        private static void RemoveFRA32M(RenteriaModule main)
        {
            _table[main][BusConnected].Remove(RenteriaModule.IA);
        }        

        /// <summary>
        /// Removes FRA2 from the bus list, undoing the entry AddAdditionalµAutolab added for
        /// µRenteria_II.
        /// </summary>
        private static void RemoveFRA2(RenteriaModule main)
        {
            _table[main][BusConnected].Remove(RenteriaModule.FRA2);
        }

        /// <summary>
        /// Each accessor returns the table's own list, not a copy, so a caller that changes it
        /// changes what every later caller sees; an unknown module throws KeyNotFoundException.
        /// </summary>
        public static IList<RenteriaModule> OnBoardModules(RenteriaModule autolabModule)
        {
            return _table[autolabModule][OnBoard];
        }

        public static IList<RenteriaModule> BusConnectedModules(RenteriaModule autolabModule)
        {
            return _table[autolabModule][BusConnected];
        }

        public static IList<RenteriaModule> ExtConnectedModules(RenteriaModule autolabModule)
        {
            return _table[autolabModule][ExtConnected];
        }

        public static IList<RenteriaModule> RequiredModules(RenteriaModule autolabModule)
        {
            return _table[autolabModule][Required];
        }

        public static IList<RenteriaModule> AdditionalModules(RenteriaModule autolabModule)
        {
            return _table[autolabModule][Additional];
        }

        /// <summary>
        /// Builds a new list on each call, holding every non-main, non-obsolete module that is
        /// neither additional nor required for the given instrument. Each candidate is checked with
        /// a linear Contains against both lists, and an unknown instrument throws from the table
        /// lookup.
        /// </summary>
        public static IList<RenteriaModule> NotAllowedModules(RenteriaModule autolabModule)
        {
            return new List<RenteriaModule>(AllButMainModules.Cast<RenteriaModule>().Where(xx =>
                !AdditionalModules(autolabModule).Contains(xx)
                &&
                !RequiredModules(autolabModule).Contains(xx)));
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for unmapped modules, which the catch turns into
        /// Error; the catch also swallows any other exception.
        /// </summary>
        public static ATSModuleType GetATSModuleType(RenteriaModule module)
        {
            try
            {
                return _atsModule[module];
            }
            catch
            {
                return ATSModuleType.Error;
            }
        }

        /// <summary>
        /// Returns MainInstrument for modules in MainModules and Error for any other.
        /// </summary>
        public static ATSModuleType GetMainATSModuleType(RenteriaModule mainModule)
        {
            try
            {
                return _atsMainModule[mainModule];
            }
            catch
            {
                return ATSModuleType.Error;
            }
        }

        /// <summary>
        /// Unlisted modules, such as PGSTAT302, fall to the default CR11_100uA.
        /// </summary>
        public static CurrentRange HighestC1CurrentRange(RenteriaModule module)
        {
            switch (module)
            {
                case RenteriaModule.PGSTAT10:
                case RenteriaModule.µRenteria_II:
                case RenteriaModule.µRenteria_III:
                    return CurrentRange.CR09_10mA;

                case RenteriaModule.PGSTAT101:
                case RenteriaModule.PGSTAT204:
                case RenteriaModule.M101:
                case RenteriaModule.M204:
                case RenteriaModule.RENTERIA_IMP:
                    return CurrentRange.CR10_1mA;                    

                default:
                    return CurrentRange.CR11_100uA;
            }
        }

        /// <summary>
        /// Non-generic and lazy: the enum is filtered again on each enumeration, and items come
        /// back boxed, so callers cast them to RenteriaModule.
        /// </summary>
        public static System.Collections.IEnumerable MainModules
        {
            get
            {
                foreach (RenteriaModule module in Enum.GetValues(typeof(RenteriaModule)).Cast<Enum>().Where(module => RenteriaModuleConvert.IsMainModule((RenteriaModule)module) && !_obsolete.Contains((RenteriaModule)module)))
                {
                    yield return module;
                }
            }
        }
        /// <summary>
        /// Complement of MainModules among non-obsolete enum values; NotAllowedModules and
        /// AllNonAtsModules draw on it.
        /// </summary>
        public static System.Collections.IEnumerable AllButMainModules
        {
            get
            {
                foreach (RenteriaModule module in Enum.GetValues(typeof(RenteriaModule)).Cast<Enum>().Where(module => !RenteriaModuleConvert.IsMainModule((RenteriaModule)module) && !_obsolete.Contains((RenteriaModule)module)))
                {
                    yield return module;
                }
            }
        }
        /// <summary>
        /// Keys of the ATS map except obsolete ones; since the map is filled only in the static
        /// constructor, the set is fixed after type initialization.
        /// </summary>
        public static System.Collections.IEnumerable AllAtsModules
        {
            get
            {
                foreach (RenteriaModule module in _atsModule.Keys.Cast<RenteriaModule>().Where(module =>  !_obsolete.Contains(module)))
                {
                    yield return module;
                }
            }
        }
        /// <summary>
        /// Non-main, non-obsolete modules that have no ATS type, so GetATSModuleType returns Error
        /// for each of them.
        /// </summary>
        public static System.Collections.IEnumerable AllNonAtsModules
        {
            get
            {
                foreach (RenteriaModule module in AllButMainModules.Cast<RenteriaModule>().Where(module => !_atsModule.ContainsKey(module)))
                {
                    yield return module;
                }
            }
        }
    }
}
