using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.Ats;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.AutolabHardware
{
    /// <summary>
    /// Static lookup of which modules each main instrument has on board, takes via bus or external
    /// connection, requires, or allows as extras; built once in the static constructor.
    /// </summary>
    public static class ModuleDataBase
    {
        /// <summary>
        /// These five constants index the inner lists of every _table entry, so each entry must
        /// hold exactly five lists in this order.
        /// </summary>
        const int OnBoard = 0;
        const int BusConnected = 1;
        const int ExtConnected = 2;
        const int Additional = 3;
        const int Required = 4;

        /// <summary>
        /// Keyed by main module only; the public accessors throw KeyNotFoundException for any
        /// module not yielded by MainModules.
        /// </summary>
        private static readonly Dictionary<AutolabModule, List<List<AutolabModule>>> _table =
            new Dictionary<AutolabModule, List<List<AutolabModule>>>();

        /// <summary>
        /// Modules listed here are left out of MainModules, AllButMainModules and AllAtsModules;
        /// ADC_MP appears twice, which has no effect on Contains.
        /// </summary>
        private static readonly IList<AutolabModule> _obsolete =
            new List<AutolabModule>(new[] { AutolabModule.Error, AutolabModule.ADC_MP, AutolabModule.DAC_MP, AutolabModule.ADC_MP, AutolabModule.PGSTAT797, AutolabModule.PGSTAT_MP, AutolabModule.DIO24 });

        private static readonly Dictionary<AutolabModule, ATSModuleType> _atsModule = new Dictionary<AutolabModule, ATSModuleType>();

        private static readonly Dictionary<AutolabModule, ATSModuleType> _atsMainModule = new Dictionary<AutolabModule, ATSModuleType>();

        /// <summary>
        /// Order matters: each main module's lists are filled first, then Additional is derived
        /// from them, then the ATS map is built.
        /// </summary>
        static ModuleDataBase()
        {
            foreach (AutolabModule module in MainModules)
            {
                _atsMainModule[module] = ATSModuleType.MainInstrument;

                // One empty list per category so the Add helpers can index by OnBoard..Required
                // without checks.
                _table.Add(module, new List<List<AutolabModule>>());
                _table[module].Add(new List<AutolabModule>());
                _table[module].Add(new List<AutolabModule>());
                _table[module].Add(new List<AutolabModule>());
                _table[module].Add(new List<AutolabModule>());
                _table[module].Add(new List<AutolabModule>());
                switch (module)
                {
                    case AutolabModule.AUTOLAB_IMP:
                        // Helpers may add and then remove; a Remove helper must run after the Add
                        // helper that put the module in, or it removes nothing.
                        AddRequiredPGSTATIMP(module);
                        AddAdditionalPGSTATIMP(module);
                        break;

                    case AutolabModule.M101:
                        AddRequiredSystat(module);
                        AddAdditionalM101(module);
                        break;

                    case AutolabModule.PGSTAT101:
                        AddRequiredSystat(module);
                        AddAdditionalPGSTAT101(module);
                        break;

                    case AutolabModule.PGSTAT204:
                        AddRequiredSystat(module);
                        AddAdditionalPGSTAT204(module);
                        break;

                    case AutolabModule.M204:
                        AddRequiredSystat(module);
                        AddAdditionalM204(module);
                        break;

                    case AutolabModule.µAutolab_III:
                        AddRequiredµAutolab(module);
                        AddAdditionalµAutolab(module);
                        break;

                    case AutolabModule.PGSTAT12:
                        AddRequiredStandard(module);
                        AddAdditionalStandardWithoutBoosters(module);
                        break;

                    case AutolabModule.µAutolab_II:
                        AddRequiredµAutolab(module);
                        AddAdditionalµAutolab(module);
                        // µAutolab_II shares the µAutolab_III set except that FRA2 is taken off
                        // the bus list.
                        RemoveFRA2(module);
                        break;

                    case AutolabModule.PGSTAT10:
                        AddRequiredStandard(module);
                        AddAdditionalStandardWithoutBoostersBuildinI20(module);
                        // Despite its name, RemoveFRA32M removes IA from the bus list.
                        RemoveFRA32M(module);
                        break;

                    case AutolabModule.PGSTAT30:
                    case AutolabModule.PGSTAT30_9:
                        AddRequiredStandard(module);
                        AddAdditionalStandard(module);
                        break;

                    case AutolabModule.PSTAT10:
                        AddRequiredStandard(module);
                        AddAdditionalStandardWithoutBoostersBuildinI20(module);
                        RemoveFRA32M(module);
                        break;

                    case AutolabModule.PGSTAT128N:
                        AddRequiredStandard(module);
                        AddAdditionalStandardBooster10Only(module);
                        AddAdditionalECI10M(module);
                        break;

                    case AutolabModule.PGSTAT100:
                    case AutolabModule.PGSTAT100N:
                    case AutolabModule.PGSTAT100_9:
                        AddRequiredStandard(module);
                        AddAdditionalPGSTAT100(module);
                        break;

                    case AutolabModule.PGSTAT20:
                        AddRequiredStandard(module);
                        AddAdditionalStandardBooster10Only(module);
                        RemoveFRA32M(module);
                        break;

                    case AutolabModule.PGSTAT302N:
                        AddRequiredStandard(module);
                        AddAdditionalStandard(module);
                        AddAdditionalECI10M(module);
                        break;

                    case AutolabModule.PGSTAT302F:
                        AddRequiredStandard(module);
                        AddAdditionalPG302F(module);
                        break;

                    case AutolabModule.PGSTAT302:
                        AddRequiredStandard(module);
                        AddAdditionalStandard(module);
                        break;

                    // Any new main module enum value must get a case here, or type initialization
                    // fails and every member of this class becomes unusable.
                    default:
                            throw new NotSupportedException(String.Format("MainModule {0} not supported (ModuleDataBase)", module));
                    // CBA gets empty lists: nothing required or allowed.
                    case AutolabModule.CBA:
                        break;
                }

                // Additional is the union of on-board, bus and external lists, so a module in two
                // lists appears twice here.
                _table[module][Additional].AddRange(_table[module][OnBoard]);
                _table[module][Additional].AddRange(_table[module][BusConnected]);
                _table[module][Additional].AddRange(_table[module][ExtConnected]);

                // Removing required modules keeps Additional to optional ones. List.Remove drops
                // only the first occurrence, so a required module added twice to a source list
                // (AUTOLAB_IMP adds ADC164 to OnBoard twice) still leaves one copy in Additional.
                foreach (AutolabModule additonal in _table[module][Required])
                {
                    _table[module][Additional].Remove(additonal);
                }
            }

            // Maps ATS module types back to hardware modules; types with no hardware counterpart
            // are skipped.
            foreach (ATSModuleType at in Enum.GetValues(typeof(ATSModuleType)))
            {
                switch (at)
                {
                    case ATSModuleType.Adc10M :
                        _atsModule.Add(AutolabModule.ADC10M, at);
                        break;
                    case ATSModuleType.Adc750r5:
                        _atsModule.Add(AutolabModule.ADC750, at);
                        break;
                    case ATSModuleType.BA:
                        _atsModule.Add(AutolabModule.BA, at);
                        break;
                    case ATSModuleType.EQCM:
                        _atsModule.Add(AutolabModule.EQCM, at);
                        break;
                    case ATSModuleType.IA:
                        _atsModule.Add(AutolabModule.IA, at);
                        break;
                    case ATSModuleType.PowerPStat:
                        _atsModule.Add(AutolabModule.PowerPStat, at);
                        break;
                    case ATSModuleType.pX1000:
                        _atsModule.Add(AutolabModule.pX1000, at);
                        break;
                    case ATSModuleType.Scan250:
                        _atsModule.Add(AutolabModule.SCAN250, at);
                        break;
                    case ATSModuleType.ECI10M_I:
                        // Both CBA and DacECI10M map to ECI10M_I, so the mapping is not one-to-one
                        // in reverse.
                        _atsModule.Add(AutolabModule.CBA, at);
                        _atsModule.Add(AutolabModule.DacECI10M, at);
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
        /// Standard instruments take the base ADC, DAC and DIO boards over the bus; µAutolab and
        /// Systat variants have them on board.
        /// </summary>
        private static void AddRequiredStandard(AutolabModule main)
        {
            _table[main][Required].Add(AutolabModule.ADC164);
            _table[main][BusConnected].Add(AutolabModule.ADC164);
            
            _table[main][Required].Add(AutolabModule.DAC164);
            _table[main][BusConnected].Add(AutolabModule.DAC164);
            
            _table[main][Required].Add(AutolabModule.DIO48);
            _table[main][BusConnected].Add(AutolabModule.DIO48);            
        }

        private static void AddRequiredµAutolab(AutolabModule main)
        {
            _table[main][Required].Add(AutolabModule.ADC164);
            _table[main][OnBoard].Add(AutolabModule.ADC164);
            
            _table[main][Required].Add(AutolabModule.DAC164);
            _table[main][OnBoard].Add(AutolabModule.DAC164);

            _table[main][Required].Add(AutolabModule.DIO48);
            _table[main][OnBoard].Add(AutolabModule.DIO48);
        }

        private static void AddRequiredSystat(AutolabModule main)
        {
            _table[main][Required].Add(AutolabModule.ADC164);
            _table[main][OnBoard].Add(AutolabModule.ADC164);
            
            _table[main][Required].Add(AutolabModule.DacSystat);
            _table[main][OnBoard].Add(AutolabModule.DacSystat);

            _table[main][Required].Add(AutolabModule.DioSystat);
            _table[main][OnBoard].Add(AutolabModule.DioSystat);        
        }

        /// <summary>
        /// ADC164 ends up twice in OnBoard: once from AddRequiredSystat and once here. IA becomes
        /// required without being added to any connection list.
        /// </summary>
        private static void AddRequiredPGSTATIMP(AutolabModule main)
        {
            AddRequiredSystat(main);
            _table[main][Required].Add(AutolabModule.IA);
            _table[main][OnBoard].Add(AutolabModule.ADC164);
        }        

        /// <summary>
        /// I20 is moved from the bus list to on board; calling this after the base helper is what
        /// makes the Remove find it.
        /// </summary>
        private static void AddAdditionalStandardWithoutBoostersBuildinI20(AutolabModule main)
        {
            AddAdditionalStandardWithoutBoosters(main);
            _table[main][BusConnected].Remove(AutolabModule.I20);
            _table[main][OnBoard].Add(AutolabModule.I20);

        }

        private static void AddAdditionalStandard(AutolabModule main)
        {
            AddAdditionalStandardWithoutBoosters(main);
            _table[main][ExtConnected].Add(AutolabModule.BOOSTER10A);
            _table[main][ExtConnected].Add(AutolabModule.BOOSTER20A);
        }

        private static void AddAdditionalStandardBooster10Only(AutolabModule main)
        {
            AddAdditionalStandardWithoutBoosters(main);
            _table[main][ExtConnected].Add(AutolabModule.BOOSTER10A);           
        }

        /// <summary>
        /// Shared base set for standard instruments; booster variants add BOOSTER10A and/or
        /// BOOSTER20A on top.
        /// </summary>
        private static void AddAdditionalStandardWithoutBoosters(AutolabModule main)
        {
            _table[main][BusConnected].Add(AutolabModule.ADC10M);
            _table[main][BusConnected].Add(AutolabModule.ADC750);
            _table[main][BusConnected].Add(AutolabModule.ADC750r4);
            _table[main][BusConnected].Add(AutolabModule.BA);
            _table[main][BusConnected].Add(AutolabModule.BIPOT_ARRAY);
            _table[main][BusConnected].Add(AutolabModule.ECD);
            _table[main][BusConnected].Add(AutolabModule.Ecn);
            _table[main][BusConnected].Add(AutolabModule.EQCM);
            _table[main][BusConnected].Add(AutolabModule.F20);
            _table[main][BusConnected].Add(AutolabModule.FRA2);
            _table[main][BusConnected].Add(AutolabModule.I20);
            _table[main][BusConnected].Add(AutolabModule.IA);
            _table[main][ExtConnected].Add(AutolabModule.IME303);
            _table[main][ExtConnected].Add(AutolabModule.IME663);
            _table[main][BusConnected].Add(AutolabModule.Mux);
            _table[main][ExtConnected].Add(AutolabModule.PowerPStat);
            _table[main][BusConnected].Add(AutolabModule.pX);
            _table[main][BusConnected].Add(AutolabModule.pX1000);
            _table[main][BusConnected].Add(AutolabModule.SCAN250);
            _table[main][BusConnected].Add(AutolabModule.SCANGEN);
            _table[main][ExtConnected].Add(AutolabModule.External);
            _table[main][ExtConnected].Add(AutolabModule.IASimulator);
        }

        private static void AddAdditionalPGSTAT101(AutolabModule main)
        {            
            _table[main][ExtConnected].Add(AutolabModule.IME303);
            _table[main][ExtConnected].Add(AutolabModule.IME663);
            _table[main][ExtConnected].Add(AutolabModule.External_ADC3_DAC3);
            _table[main][OnBoard].Add(AutolabModule.I20);
            _table[main][ExtConnected].Add(AutolabModule.IASimulator);
            _table[main][BusConnected].Add(AutolabModule.IA);
        }

        private static void AddAdditionalM101(AutolabModule main)
        {            
            _table[main][BusConnected].Add(AutolabModule.BA);
            _table[main][BusConnected].Add(AutolabModule.pX1000);
            _table[main][BusConnected].Add(AutolabModule.EQCM);
            _table[main][BusConnected].Add(AutolabModule.IA);
            _table[main][BusConnected].Add(AutolabModule.Mux);
            _table[main][ExtConnected].Add(AutolabModule.External_ADC3_DAC3);            
            _table[main][OnBoard].Add(AutolabModule.I20);
            _table[main][ExtConnected].Add(AutolabModule.IME303);
            _table[main][ExtConnected].Add(AutolabModule.IME663);
            _table[main][ExtConnected].Add(AutolabModule.IASimulator);
        }

        private static void AddAdditionalPGSTATIMP(AutolabModule main)
        {
            _table[main][ExtConnected].Add(AutolabModule.External_ADC3_DAC3);
            _table[main][OnBoard].Add(AutolabModule.I20);
            _table[main][ExtConnected].Add(AutolabModule.IME303);
            _table[main][ExtConnected].Add(AutolabModule.IME663);
            _table[main][ExtConnected].Add(AutolabModule.IASimulator);
        }

        /// <summary>
        /// PGSTAT204 and M204 equal M101 plus an external BOOSTER10A.
        /// </summary>
        private static void AddAdditionalPGSTAT204(AutolabModule main)
        {
            AddAdditionalM101(main);            
            _table[main][ExtConnected].Add(AutolabModule.BOOSTER10A);
        }

        private static void AddAdditionalM204(AutolabModule main)
        {
            AddAdditionalM101(main);
            _table[main][ExtConnected].Add(AutolabModule.BOOSTER10A);
        }

        private static void AddAdditionalµAutolab(AutolabModule main)
        {
            _table[main][ExtConnected].Add(AutolabModule.IME303);
            _table[main][ExtConnected].Add(AutolabModule.IME663);
            _table[main][BusConnected].Add(AutolabModule.FRA2);
            _table[main][ExtConnected].Add(AutolabModule.External_ADC3_DAC3);
            _table[main][OnBoard].Add(AutolabModule.I20);
            _table[main][ExtConnected].Add(AutolabModule.IASimulator);
        }

        

        private static void AddAdditionalPGSTAT100(AutolabModule main)
        {
            _table[main][BusConnected].Add(AutolabModule.ADC10M);
            _table[main][BusConnected].Add(AutolabModule.ADC750);
            _table[main][BusConnected].Add(AutolabModule.ADC750r4);
            _table[main][BusConnected].Add(AutolabModule.BA);
            _table[main][BusConnected].Add(AutolabModule.BIPOT_ARRAY);
            _table[main][BusConnected].Add(AutolabModule.ECD);
            _table[main][BusConnected].Add(AutolabModule.F20);
            _table[main][BusConnected].Add(AutolabModule.FRA2);
            _table[main][BusConnected].Add(AutolabModule.I20);
            _table[main][BusConnected].Add(AutolabModule.IA);
            _table[main][ExtConnected].Add(AutolabModule.IME303);
            _table[main][ExtConnected].Add(AutolabModule.IME663);
            _table[main][ExtConnected].Add(AutolabModule.PowerPStat);
            _table[main][BusConnected].Add(AutolabModule.SCAN250);
            _table[main][BusConnected].Add(AutolabModule.SCANGEN);
            _table[main][ExtConnected].Add(AutolabModule.BOOSTER10A);
            _table[main][ExtConnected].Add(AutolabModule.External);
            _table[main][ExtConnected].Add(AutolabModule.IASimulator);
        }

        private static void AddAdditionalPG302F(AutolabModule main)
        {
            _table[main][BusConnected].Add(AutolabModule.FRA2);
            _table[main][BusConnected].Add(AutolabModule.IA);
            _table[main][ExtConnected].Add(AutolabModule.IME303);
            _table[main][ExtConnected].Add(AutolabModule.IME663);
            _table[main][ExtConnected].Add(AutolabModule.External);
            _table[main][ExtConnected].Add(AutolabModule.IASimulator);
        }

        private static void AddAdditionalECI10M(AutolabModule mainModule)
        {
            _table[mainModule][BusConnected].Add(AutolabModule.CBA);
            _table[mainModule][BusConnected].Add(AutolabModule.DacECI10M);
        }

        private static void RemoveFRA32M(AutolabModule main)
        {
            _table[main][BusConnected].Remove(AutolabModule.IA);
        }        

        private static void RemoveFRA2(AutolabModule main)
        {
            _table[main][BusConnected].Remove(AutolabModule.FRA2);
        }

        /// <summary>
        /// Returns the live internal list; callers that modify it change the table for everyone.
        /// </summary>
        public static IList<AutolabModule> OnBoardModules(AutolabModule autolabModule)
        {
            return _table[autolabModule][OnBoard];
        }

        public static IList<AutolabModule> BusConnectedModules(AutolabModule autolabModule)
        {
            return _table[autolabModule][BusConnected];
        }

        public static IList<AutolabModule> ExtConnectedModules(AutolabModule autolabModule)
        {
            return _table[autolabModule][ExtConnected];
        }

        public static IList<AutolabModule> RequiredModules(AutolabModule autolabModule)
        {
            return _table[autolabModule][Required];
        }

        public static IList<AutolabModule> AdditionalModules(AutolabModule autolabModule)
        {
            return _table[autolabModule][Additional];
        }

        /// <summary>
        /// Built fresh on each call: every non-main, non-obsolete module that is neither additional
        /// nor required for this main module.
        /// </summary>
        public static IList<AutolabModule> NotAllowedModules(AutolabModule autolabModule)
        {
            return new List<AutolabModule>(AllButMainModules.Cast<AutolabModule>().Where(xx =>
                !AdditionalModules(autolabModule).Contains(xx)
                &&
                !RequiredModules(autolabModule).Contains(xx)));
        }

        /// <summary>
        /// Modules without an ATS mapping yield ATSModuleType.Error rather than throwing.
        /// </summary>
        public static ATSModuleType GetATSModuleType(AutolabModule module)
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

        public static ATSModuleType GetMainATSModuleType(AutolabModule mainModule)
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
        /// Models not listed fall back to CR11_100uA.
        /// </summary>
        public static CurrentRange HighestC1CurrentRange(AutolabModule module)
        {
            switch (module)
            {
                case AutolabModule.PGSTAT10:
                case AutolabModule.µAutolab_II:
                case AutolabModule.µAutolab_III:
                    return CurrentRange.CR09_10mA;

                case AutolabModule.PGSTAT101:
                case AutolabModule.PGSTAT204:
                case AutolabModule.M101:
                case AutolabModule.M204:
                case AutolabModule.AUTOLAB_IMP:
                    return CurrentRange.CR10_1mA;                    

                default:
                    return CurrentRange.CR11_100uA;
            }
        }

        public static System.Collections.IEnumerable MainModules
        {
            get
            {
                // Enumerates the enum at each call; the static constructor depends on this being
                // the exact set of main modules.
                foreach (AutolabModule module in Enum.GetValues(typeof(AutolabModule)).Cast<Enum>().Where(module => AutolabModuleConvert.IsMainModule((AutolabModule)module) && !_obsolete.Contains((AutolabModule)module)))
                {
                    yield return module;
                }
            }
        }
        public static System.Collections.IEnumerable AllButMainModules
        {
            get
            {
                foreach (AutolabModule module in Enum.GetValues(typeof(AutolabModule)).Cast<Enum>().Where(module => !AutolabModuleConvert.IsMainModule((AutolabModule)module) && !_obsolete.Contains((AutolabModule)module)))
                {
                    yield return module;
                }
            }
        }
        public static System.Collections.IEnumerable AllAtsModules
        {
            get
            {
                foreach (AutolabModule module in _atsModule.Keys.Cast<AutolabModule>().Where(module =>  !_obsolete.Contains(module)))
                {
                    yield return module;
                }
            }
        }
        public static System.Collections.IEnumerable AllNonAtsModules
        {
            get
            {
                foreach (AutolabModule module in AllButMainModules.Cast<AutolabModule>().Where(module => !_atsModule.ContainsKey(module)))
                {
                    yield return module;
                }
            }
        }
    }
}
