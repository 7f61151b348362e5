/*
 * Abstract base that fills a UI control with the modules of a RenteriaModules data source and
 * keeps their availability consistent as the user checks them. RefreshData filters the modules
 * through the ModuleProperties event and the hidden, forbidden, obligatory and disabled lists,
 * then hands the sorted result to the subclass to build items and check boxes. ChangeAvailability
 * applies a user change: without AllowMultiples it switches every other module off, and with it
 * only the modules that conflict with one being switched on. Each availability change it makes is
 * reported through ModuleChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Utils;
using LanvaVan.Renteria.AutolabHardware;

namespace LanvaVan.Renteria.RenteriaHardware
{
    public abstract class HardwareListController
    {
        private Control _control;

        private RenteriaModules _dataSource;

        /// <summary>
        /// Modules still listed but with Enabled false, so ChangeAvailability refuses to change
        /// them.
        /// </summary>
        private List<RenteriaModule> _disabledModules;

        /// <summary>
        /// Modules forced unavailable, with override cleared, on each refresh.
        /// </summary>
        private List<RenteriaModule> _forbiddenModules;

        /// <summary>
        /// Modules forced available and overridden on each refresh.
        /// </summary>
        private List<RenteriaModule> _obligatoryModules;

        /// <summary>
        /// Modules left out of the list unless EnableAllMoldules is set; their availability is not
        /// touched.
        /// </summary>
        private List<RenteriaModule> _hiddenModules;

        /// <summary>
        /// When true, the hidden list is ignored and a refresh makes no forced changes and leaves
        /// Enabled as it is.
        /// </summary>
        private bool _enableAllModules;

        private bool _alwaysSelection = true;

        /// <summary>
        /// Chooses between single selection, where every other module is switched off, and multiple
        /// selection with conflict rules.
        /// </summary>
        private bool _allowMultiples;

        /// <summary>
        /// Makes a call to RefreshData that arrives while a refresh is running return without doing
        /// anything.
        /// </summary>
        private bool _inUpdating = false;

        public abstract bool AutoCheck
        {
            get;
            set;
        }

        /// <summary>
        /// Raised once per module during a refresh; a handler sets Exclude on the args to drop that
        /// module from the list.
        /// </summary>
        public event ModuleEventHandler ModuleProperties;

        /// <summary>
        /// Raised whenever this class changes a module's availability, with the new value in the
        /// args.
        /// </summary>
        public event ModuleEventHandler ModuleChanged;

        public event EventHandler SelectedValueChanged;

        protected HardwareListController(Control control)
        {
            Control = control;
        }

        protected Control Control
        {
            get { return _control; }
            private set { _control = value; }
        }

        public RenteriaModules DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        public List<RenteriaModule> DisabledModules
        {
            protected get { return _disabledModules; }
            set { _disabledModules = value; }
        }

        public List<RenteriaModule> ForbiddenModules
        {
            protected get { return _forbiddenModules; }
            set { _forbiddenModules = value; }
        }

        public List<RenteriaModule> ObligatoryModules
        {
            protected get { return _obligatoryModules; }
            set { _obligatoryModules = value; }
        }

        public List<RenteriaModule> HiddenModules
        {
            get { return _hiddenModules; }
            set { _hiddenModules = value; }
        }

        public bool EnableAllMoldules
        {
            get { return _enableAllModules; }
            set { _enableAllModules = value; }
        }

        public bool AlwaysSelection
        {
            get { return _alwaysSelection; }
            set { _alwaysSelection = value; }
        }

        public bool AllowMultiples
        {
            get { return _allowMultiples; }
            set { _allowMultiples = value; }
        }

        protected void OnModulePropertiesChanged(RenteriaModuleProperties module, ModuleEventArgs args)
        {
            if (ModuleProperties != null)
            {
                ModuleProperties(module, args);
            }
        }

        protected void OnModuleChanged(RenteriaModuleProperties module, ModuleEventArgs args)
        {
            if (ModuleChanged != null)
            {
                ModuleChanged(module, args);
            }
        }

        protected void OnSelectedValueChanged(EventArgs args)
        {
            if (SelectedValueChanged != null)
            {
                SelectedValueChanged(this, args);
            }
        }

        /// <summary>
        /// Rebuilds the item list from DataSource and applies the forbidden, obligatory and
        /// disabled rules as it goes. Items are always cleared first, so a null DataSource leaves
        /// the control empty.
        /// </summary>
        internal void RefreshData()
        {
            if (!InUpdating)
            {
                InUpdating = true;
                ClearItems();

                // On a null DataSource the method returns early after clearing InUpdating, so
                // later refreshes still run.
                if (DataSource == null)
                {
                    InUpdating = false;
                    return;
                }

                List<RenteriaModuleProperties> fullList = new List<RenteriaModuleProperties>(DataSource.Modules);

                List<RenteriaModuleProperties> availableList = new List<RenteriaModuleProperties>();

                foreach (RenteriaModuleProperties prop in fullList)
                {
                    // A fresh args object for each module, so one module's Exclude does not carry
                    // over to the next.
                    ModuleEventArgs modArgs = new ModuleEventArgs();
                    OnModulePropertiesChanged(prop, modArgs);
                    if (!modArgs.Exclude)
                    {
                        // A hidden module is dropped from the list, and the forced changes and
                        // Enabled updates below apply only to modules that stay listed.
                        if (EnableAllMoldules || HiddenModules == null || !HiddenModules.Contains(prop.RenteriaModule))
                        {
                            availableList.Add(prop);
                            if (!EnableAllMoldules)
                            {
                                if (ForbiddenModules != null
                                    && ForbiddenModules.Contains(prop.RenteriaModule)
                                    && prop.Available.BoolValue)
                                {
                                    // Both the value and the override are cleared, and
                                    // ModuleChanged reports false.
                                    prop.Available.BoolValue = prop.Available.Override = false;
                                    OnModuleChanged(prop, new ModuleEventArgs(false));
                                }
                                if (ObligatoryModules != null
                                    && ObligatoryModules.Contains(prop.RenteriaModule)
                                    && !prop.Available.BoolValue)
                                {
                                    // Both the value and the override are set, and ModuleChanged
                                    // reports true.
                                    prop.Available.BoolValue = prop.Available.Override = true;
                                    OnModuleChanged(prop, new ModuleEventArgs(true));
                                }
                                if (DisabledModules != null
                                    && DisabledModules.Contains(prop.RenteriaModule))
                                {
                                    prop.Enabled = false;
                                }
                                else
                                {
                                    prop.Enabled = true;
                                }
                            }
                        }
                    }
                }
                // Sorted with RankModules before the subclass builds the UI, so item order follows
                // that ranking and not the data source order.
                availableList.Sort(RenteriaModuleProperties.RankModules);
                BuildUpUI(availableList);
                // Check states are synced after building, so they include the forced changes made
                // above.
                RefreshCheckBoxes();
                InUpdating = false;
            }
        }

        protected abstract List<RenteriaModuleProperties> GetAllRenteriaModuleProperties();

        public abstract RenteriaModuleProperties SelectedItem {get; set;}

        protected abstract void ClearItems();

        /// <summary>
        /// Returns false and changes nothing for a module whose Enabled is false. Otherwise it
        /// applies the change and returns true.
        /// </summary>
        protected bool ChangeAvailability(RenteriaModuleProperties module, Boolean newIsAvailable)
        {
            if (module != null
                && !module.Enabled)
            {
                return false;
            }
            DetermineAvailabilityOfAllModules(module, newIsAvailable);
            return true;
        }

        /// <summary>
        /// With AllowMultiples off, every other available module is switched off, whatever
        /// isAvailable is, and its Override is left as it was. With it on and isAvailable true,
        /// only the conflicting modules are cleared. For example, switching on ADC10M clears ADC750
        /// and ADC750r4, and switching off clears nothing.
        /// </summary>
        void DetermineAvailabilityOfAllModules(RenteriaModuleProperties module, Boolean isAvailable)
        {
            if (!AllowMultiples)
            {
                foreach (RenteriaModuleProperties mod in GetAllRenteriaModuleProperties())
                {
                    if (!mod.Equals(module)
                        && mod.Available.BoolValue)
                    {
                        mod.Available.BoolValue = false;
                        OnModuleChanged(mod, new ModuleEventArgs(mod.Available.BoolValue));
                    }
                }
            }
            //mutually exclusive check
            else if (isAvailable)
            {
                List<RenteriaModule> modulesToBeCleared = new List<RenteriaModule>();

                switch(module.RenteriaModule)
                {
                    case RenteriaModule.BIPOT_ARRAY:
                        modulesToBeCleared.Add(RenteriaModule.BA);
                        break;
                    case RenteriaModule.BA:
                        modulesToBeCleared.Add(RenteriaModule.BIPOT_ARRAY);
                        break;
                    case RenteriaModule.ADC750r4:
                        modulesToBeCleared.Add(RenteriaModule.ADC10M);
                        modulesToBeCleared.Add(RenteriaModule.ADC750);
                        break;
                    case RenteriaModule.ADC750:
                        modulesToBeCleared.Add(RenteriaModule.ADC10M);
                        modulesToBeCleared.Add(RenteriaModule.ADC750r4);
                        break;
                    case RenteriaModule.ADC10M:
                        modulesToBeCleared.Add(RenteriaModule.ADC750);
                        modulesToBeCleared.Add(RenteriaModule.ADC750r4);
                        break;
                    case RenteriaModule.SCAN250: 
                        modulesToBeCleared.Add(RenteriaModule.SCANGEN); 
                        break;
                    case RenteriaModule.SCANGEN: 
                        modulesToBeCleared.Add(RenteriaModule.SCAN250); 
                        break;
                    case RenteriaModule.BOOSTER10A:
                        modulesToBeCleared.Add(RenteriaModule.BOOSTER20A);
                        modulesToBeCleared.Add(RenteriaModule.PowerPStat);
                        break;
                    case RenteriaModule.BOOSTER20A: 
                        modulesToBeCleared.Add(RenteriaModule.BOOSTER10A);
                        modulesToBeCleared.Add(RenteriaModule.PowerPStat);
                        break;
                    case RenteriaModule.PowerPStat:
                        modulesToBeCleared.Add(RenteriaModule.BOOSTER10A);
                        modulesToBeCleared.Add(RenteriaModule.BOOSTER20A);
                        break;
                    case RenteriaModule.pX:
                        modulesToBeCleared.Add(RenteriaModule.pX1000);
                        break;
                    case RenteriaModule.pX1000:
                        modulesToBeCleared.Add(RenteriaModule.pX);
                        break;
                    case RenteriaModule.IME303:
                        modulesToBeCleared.Add(RenteriaModule.IME663);
                        break;
                    case RenteriaModule.IME663:
                        modulesToBeCleared.Add(RenteriaModule.IME303);
                        break;
                    //Impedance part of IME303, IME663 and F20 exclusive
                    case RenteriaModule.IA:
                        modulesToBeCleared.Add(RenteriaModule.FRA2);
                        modulesToBeCleared.Add(RenteriaModule.IASimulator);
                        break;
                    //Impedance part of IME303, IME663 and F20 exclusive
                    case RenteriaModule.FRA2:
                        modulesToBeCleared.Add(RenteriaModule.IA);
                        modulesToBeCleared.Add(RenteriaModule.IASimulator);
                        modulesToBeCleared.Add(RenteriaModule.CBA);
                        break;
                    // IASimulator is exclusive
                    case RenteriaModule.IASimulator:
                        modulesToBeCleared.Add(RenteriaModule.FRA2);
                        modulesToBeCleared.Add(RenteriaModule.IA);
                        break;
                    case RenteriaModule.CBA:
                        modulesToBeCleared.Add(RenteriaModule.FRA2);
                        break;
                }
                // When an M101 is among the available main modules and this module is one of its
                // bus-connected modules, all the other bus-connected modules are cleared too, so
                // only one of them stays on.
                if(DataSource.AvailableMainModules.Select(properties=>properties.RenteriaModule).Contains(RenteriaModule.M101))
                {
                    IList<RenteriaModule> submodules = ModuleDataBase.BusConnectedModules(RenteriaModule.M101);
                    if (submodules.Contains(module.RenteriaModule))
                    {
                        modulesToBeCleared.AddRange(submodules);
                        // Takes the module itself back out of the list added just above, so it is
                        // not cleared.
                        modulesToBeCleared.Remove(module.RenteriaModule);
                    }
                }

                foreach (RenteriaModule mod in modulesToBeCleared)
                {
                    foreach (RenteriaModuleProperties properties in GetAllRenteriaModuleProperties())
                    {
                        if (properties.RenteriaModule.Equals(mod)
                            && properties.Available.BoolValue)
                        {
                            properties.Available.BoolValue = false;
                            OnModuleChanged(properties, new ModuleEventArgs(properties.Available.BoolValue));
                        }
                    }
                }
            }

            // Only a real change is written and reported. Override follows the new value, so a
            // module switched off by the user loses its override.
            if (isAvailable != module.Available.BoolValue)
            {
                module.Available.BoolValue = isAvailable;
                module.Available.Override = isAvailable;
                OnModuleChanged(module, new ModuleEventArgs(module.Available.BoolValue));
            }
        }

        protected bool InUpdating
        {
            get { return _inUpdating; }
            set { _inUpdating = value; }
        }

        protected abstract void SetItemChecked(RenteriaModuleProperties module, bool check);

        protected abstract void BuildUpUI(List<RenteriaModuleProperties> list);

        /// <summary>
        /// Syncs every item's check state with its availability, including modules changed by
        /// conflict clearing, then repaints the control.
        /// </summary>
        protected virtual void RefreshCheckBoxes()
        {
            foreach (RenteriaModuleProperties p in GetAllRenteriaModuleProperties())
            {
                SetItemChecked(p, p.Available.BoolValue);
            }
            Control.Invalidate();
        }
    }
}
